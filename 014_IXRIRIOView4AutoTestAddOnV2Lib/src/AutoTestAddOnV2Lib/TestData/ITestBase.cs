/*
 * Exposes a test's file name, extended identifier and header data, all read-only.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;

public interface ITestBase
{
    string FileName { get; }
    string IdentTestExt { get; }
    IHeaderData HeaderInterface { get; }
}
