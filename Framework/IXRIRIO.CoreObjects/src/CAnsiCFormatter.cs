namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Writes a value with an ANSI C printf format (see CAnsiCFormatProvider).
    /// </summary>
    public static class CAnsiCFormatter
    {
        private static readonly CAnsiCFormatProvider s_provider = new CAnsiCFormatProvider();

        /// <summary>
        /// The value written with the format's spec ("%.1f %%" gives "12.5 %"); a text without a
        /// spec stays as it is.
        /// </summary>
        public static string formatString(string a_strFormat, double a_dValue)
        {
            return CAnsiCFormatProvider.hasSpec(a_strFormat) ? s_provider.Format(a_strFormat, a_dValue, null) : a_strFormat;
        }
    }
}
