/*
 * Checks that Mantis entries requested by id come back in request order with a non-zero status,
 * and that CMantisStatus.loadStatusXml yields at least one status.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api.DataModel;

namespace AutoTestAddOnV2Tests
{
    [TestClass]
    public class ApiMantisEntryTests
    {
        [TestMethod]
        public async Task ApiMantisEntryTests_GetMantisEntries()
        {
            // Ids 11891 and 15924 must come back at indexes 0 and 1, so the checks below rely on
            // request order.
            var mantisEntrys = await CApi.Instance.GetMantisEntriesAsync(new List<int>() { 11891, 15924 });
            Assert.IsNotNull(mantisEntrys);
            Assert.IsTrue(mantisEntrys.Count == 2);
            Assert.IsTrue(mantisEntrys[0].Id == 11891);
            Assert.IsTrue(mantisEntrys[1].Id == 15924);
            Assert.IsTrue(mantisEntrys[0].StatusId != 0);
            Assert.IsTrue(mantisEntrys[1].StatusId != 0);
        }

        [TestMethod]
        public void ApiMantisEntryTests_LoadMantisStatus()
        {
            Assert.IsTrue(CMantisStatus.loadStatusXml().Count > 0);
        }
    }
}
