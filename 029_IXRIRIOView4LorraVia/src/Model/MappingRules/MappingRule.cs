namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
    /// <summary>
    /// Acts as a base for rules that on how to handle a given RENVIREX dump data record.
    /// </summary>
    public abstract class MappingRule
    {
        /// <summary>
        /// Applies the simple or custom export handling for the given <paramref name="a_exportDataRecord"/>.
        /// </summary>
        /// <param name="a_exportDataRecord">The <see cref="IRenvirexExportDataRecord"/> that needs special or custom document generation handling.</param>
        public abstract void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord);
    }
}
