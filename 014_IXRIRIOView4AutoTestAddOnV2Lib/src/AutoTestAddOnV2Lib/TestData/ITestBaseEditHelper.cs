/*
 * Receives a CTestBaseEditHelper through InjectEditHelper rather than a constructor, so the helper
 * is supplied after the object is created.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;

public interface ITestBaseEditHelper
{
    void InjectEditHelper(CTestBaseEditHelper a_helper);
}
