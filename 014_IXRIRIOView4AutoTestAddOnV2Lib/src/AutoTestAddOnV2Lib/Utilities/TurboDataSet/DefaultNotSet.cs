namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;

public partial class CTurboDataSetColumn
{
    /// <summary>
    /// Marks a column without a default value.
    /// </summary>
    public readonly struct DefaultNotSet
    {
    }
}
