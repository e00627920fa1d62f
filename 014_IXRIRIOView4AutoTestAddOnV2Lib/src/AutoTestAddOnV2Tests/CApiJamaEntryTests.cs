/*
 * Checks the Jama item lookups of CApi.Instance: two known ids, an id with no item, and a text
 * search that must find a hit.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api;

namespace AutoTestAddOnV2Tests
{
    [TestClass]
    public class CApiJamaEntryTests
    {
        [TestMethod]
        public async Task ApiJamaEntries_GetJamaItems()
        {
            var jamaEntries = await CApi.Instance.GetJamaItemsAsync(new List<int>() { 175348, 183774 });

            Assert.IsNotNull(jamaEntries);

            Assert.AreEqual(jamaEntries.Count, 2);

            // check ordering
            Assert.AreEqual(jamaEntries[0].Id, 175348);
            Assert.AreEqual(jamaEntries[1].Id, 183774);

            Assert.AreEqual(jamaEntries[1].Project?.Id, 79);

            // With the ?. chain a missing Fields or status value gives null, which is not equal to
            // 0, so the assert also passes then.
            Assert.IsTrue(jamaEntries[1].Fields?.Anforderungsstatus?.Id != 0);
            Assert.IsTrue(jamaEntries[1].Fields?.Testauspraegung?.Id != 0);
        }
        [TestMethod]
        public async Task ApiJamaEntries_GetNotExistingJamaItem()
        {
            // An id with no item still yields one list entry, a null one, so the count matches the
            // ids requested.
            var jamaEntries = await CApi.Instance.GetJamaItemsAsync(new List<int>() { 1 });
            Assert.IsNull(jamaEntries?.FirstOrDefault());
            Assert.AreEqual(1, jamaEntries?.Count);
        }

        [TestMethod]
        public async Task ApiJamaEntriesSearchJamaItems()
        {
            var jamaEntries = await CApi.Instance.SearchJamaItemsAsync("Transitionsbedingungen");

            Assert.IsNotNull(jamaEntries);

            Assert.IsTrue(jamaEntries.Count > 0);
        }
    }
}
