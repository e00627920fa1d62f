namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel
{
    /// <summary>
    /// The catalogue of the errors a test parameter may ignore: one entry per error type, saved
    /// under the type's name; the prefix of the name tells the parameter class it applies to.
    /// </summary>
    public static class CIgnoreErrors
    {
        public static IEnumerable<CIgnoreError> AllIgnoreErrors { get; } = create(t => !t.ToString().StartsWith("Display_"));

        /// <summary>The errors of the display checks of a watch parameter.</summary>
        public static IEnumerable<CIgnoreError> AllIgnoreDisplayErrors { get; } = create(t => t.ToString().StartsWith("Display_"));

        private static List<CIgnoreError> create(Func<CIgnoreError.EIgnoreErrorType, bool> a_filter)
        {
            return Enum.GetValues<CIgnoreError.EIgnoreErrorType>().Where(a_filter)
                .Select(t => new CIgnoreError(t.ToString(), belongsTo(t.ToString()), t)).ToList();
        }

        private static CIgnoreError.EBelongsTo belongsTo(string a_strName)
        {
            switch (a_strName.Substring(0, a_strName.IndexOf('_')))
            {
                case "Config": return CIgnoreError.EBelongsTo.CConfigurationParameterItem;
                case "Start": return CIgnoreError.EBelongsTo.CStartParameterItem;
                case "Watch":
                case "Display": return CIgnoreError.EBelongsTo.CWatchParameterItem;
                default: return CIgnoreError.EBelongsTo.CAutoTestBasisParameter;
            }
        }
    }
}
