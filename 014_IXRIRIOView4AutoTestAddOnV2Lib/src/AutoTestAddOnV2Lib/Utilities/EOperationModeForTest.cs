namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// What a test is edited for (option <see cref="Config.Mode"/>): a function test with start
/// parameters, pre-configuration and watch values, or an operation test with its parameter page
/// alone.
/// </summary>
public enum EOperationModeForTest
{
    FunctionTest,
    OnlyOperationTest
}
