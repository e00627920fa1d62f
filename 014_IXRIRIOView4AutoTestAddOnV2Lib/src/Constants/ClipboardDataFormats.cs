namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Constants;

/// <summary>
/// Static class used for clipboard operations.
/// </summary>
public static class ClipboardDataFormats
{
    /// <summary>
    /// basetree nodes format.
    /// </summary>
    public const string BaseTreeNodesFormat = "BaseTreeNodes";
    /// <summary>
    /// check parameters format.
    /// </summary>
    public const string CheckParametersFormat = "CheckParameters";
    /// <summary>
    /// test steps format.
    /// </summary>
    public const string TestStepsFormat = "TestSteps";
}
