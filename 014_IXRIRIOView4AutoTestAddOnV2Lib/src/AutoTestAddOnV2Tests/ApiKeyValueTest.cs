/*
 * Exercises the key-value queries of the shared CApi.Instance: one test fetches all entries, the
 * other filters on the text "Drucks" with an empty or "< 60" second argument and both values of
 * the flag.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api;


namespace AutoTestAddOnV2Tests
{
    [TestClass]
    public class ApiKeyValueTest
    {
        [TestMethod]
        public async Task ApiKeyValueTests_GetAll()
        {
            var values = await CApi.Instance.GetKeyValuesAllAsync();
            Assert.IsNotNull(values);
            Assert.IsTrue(values.Count > 0);
        }

        [TestMethod]
        public async Task ApiKeyValueTests_GetByFilters()
        {
            var api = CApi.Instance;
            var values = await api.GetKeyValuesFilterAsync("Drucks", "", false);
            Assert.IsNotNull(values);
            Assert.IsTrue(values.Count > 0);
            // Only the first filter call must return entries; the other three only need a non-null
            // list.
            values = await api.GetKeyValuesFilterAsync("Drucks", "", true);
            Assert.IsNotNull(values);
            values = await api.GetKeyValuesFilterAsync("Drucks", "< 60", false);
            Assert.IsNotNull(values);
            values = await api.GetKeyValuesFilterAsync("Drucks", "< 60", true);
            Assert.IsNotNull(values);
        }
    }
}
