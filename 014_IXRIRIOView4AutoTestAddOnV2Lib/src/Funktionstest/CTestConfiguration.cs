namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest
{
    /// <summary>
    /// The bug tracker entries and requirements a test in the documentation refers to.
    /// </summary>
    public class CTestConfiguration
    {
        public string[] mantisEntries { get; set; } = Array.Empty<string>();
        public string[] requirements { get; set; } = Array.Empty<string>();
    }
}
