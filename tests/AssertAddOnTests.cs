using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.AssertAddOn;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TermResolver;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using Xunit;
using static IXRIRIO.Tests.CTestTables;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The assert add-on evaluates the asserts of a rule file over the module database and flashes
    /// the nodes of failing asserts and their parents: red for errors, yellow for warnings.
    /// Reading the rule file reports its errors through a WPF dialog, so the tests build the
    /// asserts as the add-on reads them and hand them to it; the check itself is WPF-free.
    /// </summary>
    public class AssertAddOnTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own folder, and Dispose
        /// removes it again.
        /// </summary>
        private readonly string m_strDirectory = Path.Combine(Path.GetTempPath(), "AssertAddOnTests_" + Guid.NewGuid().ToString("N"));
        private readonly CTV4BaseDatabase m_database;
        private readonly CTV4ApplicationControlManager m_manager;

        public AssertAddOnTests()
        {
            Directory.CreateDirectory(m_strDirectory);
            CTurboDataSet ds = new CTurboDataSet();
            ds.addTable(table("_Main", new[] { "ID", "Value" }, new[] { "ModuleKey", "Module" }, new[] { "ModuleName", "Module" }));
            ds.addTable(table("_Versions", new[] { "Nr", "Name", "Released" }, new[] { "1", "V1", "1" }));
            ds.addTable(table("_Levels", new[] { "ID", "Name", "Visible" }, new[] { "0", "User", "1" }));
            ds.addTable(table("_Parameters", new[] { "ID", "Type", "Name", "Default" },
                new[] { "1", "VALUE", "Travel", "15" },
                new[] { "2", "VALUE", "Start", "0" },
                new[] { "3", "STRING", "State", "True" }));
            // Node 1 is the root, node 2 the Travel folder below it, nodes 3 and 4 hold parameters
            // 1 and 2 below node 2, and node 5 holds parameter 3 directly below the root. An
            // assert on "&1" therefore flashes node 3, then nodes 2 and 1.
            ds.addTable(table("_Tree", new[] { "ID", "Parent", "Type", "Parameter", "Name" },
                new[] { "1", "", "DIR", "", "Module" },
                new[] { "2", "1", "DIR", "", "Travel" },
                new[] { "3", "2", "PAR", "1" },
                new[] { "4", "2", "PAR", "2" },
                new[] { "5", "1", "PAR", "3" }));
            string strFile = Path.Combine(m_strDirectory, "Module.xml");
            ds.saveXml(strFile);

            m_database = new CTV4BaseDatabase("Family\\Module");
            m_database.loadDatabase(strFile);
            m_manager = new CTV4ApplicationControlManager(m_database, null);
            // addOn() reads the manager back from this additional value, so it must be set before
            // the add-on is built.
            m_database.setAdditionalValue("ApplicationRemoteControl", m_manager);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDirectory, true);
        }

        /// <summary>
        /// The add-on with the asserts of a rule file, built from its tables as the add-on does.
        /// </summary>
        private CAssertAddOn addOn(CTV4BaseDatabase a_database, CTurboDataSet a_ruleFile)
        {
            CLinkResolver linkResolver = new CLinkResolver(a_database, new CLinksTable(a_ruleFile.getTable("_LINKS")));
            CBaseLanguageResourceManager rm = new CBaseLanguageResourceManager(a_ruleFile.getTable("_LANGUAGE"));
            rm.setLanguage("eng");
            CBaseValueResolver valueResolver = new CBaseValueResolver(rm, linkResolver);
            CTurboDataTable asserts = a_ruleFile.getTable("_ASSERTS");
            List<CAssertTerm> terms = new List<CAssertTerm>();
            for (int i = 0; i < asserts.rowCount; i++)
            {
                terms.Add(new CAssertTerm(asserts, i, valueResolver));
            }
            CAssertAddOn addOn = new CAssertAddOn();
            // The add-on's private fields are set by reflection. Renaming one of them makes
            // GetField return null, and setField then throws.
            setField(addOn, "m_applicationRemoteControl", a_database.getAdditionalValue("ApplicationRemoteControl"));
            setField(addOn, "m_linkResolver", linkResolver);
            setField(addOn, "m_asserts", terms);
            return addOn;
        }

        private static void setField(CAssertAddOn a_addOn, string a_strField, object a_value)
        {
            typeof(CAssertAddOn).GetField(a_strField, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(a_addOn, a_value);
        }

        private static CTurboDataSet ruleFile(params string[][] a_asserts)
        {
            CTurboDataSet ds = new CTurboDataSet();
            ds.addTable(table("_ASSERTS", new[] { "Assert", "Type", "Message" }, a_asserts));
            // The link and language tables stay empty but must exist, because addOn() reads both.
            ds.addTable(table("_LINKS", new[] { "ID", "Link" }));
            ds.addTable(table("_LANGUAGE", new[] { "ID", "eng" }));
            return ds;
        }

        /// <summary>
        /// The flashed nodes by tree node id: colour and tooltip of each entry.
        /// </summary>
        private static ILookup<int, string> flashes(CTV4ApplicationControlManager a_manager)
        {
            // The key is the tree node id and each entry is "colour:tooltip"; a node flashed twice
            // gives two entries.
            return a_manager.flashInfos.ToLookup(fi => fi.treeNode.id, fi => fi.color + ":" + fi.toolTip);
        }

        [Fact]
        public void ShippedAssertsHoldForTheShippedModuleAndAZeroRatedTravelFlashesRed()
        {
            string strModuleDirectory = Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3730");
            CTV4BaseDatabase database = new CTV4BaseDatabase("Positioner\\Trovis3730");
            database.loadDatabase(Path.Combine(strModuleDirectory, "Trovis3730.xml"));
            CTV4ApplicationControlManager manager = new CTV4ApplicationControlManager(database, null);
            database.setAdditionalValue("ApplicationRemoteControl", manager);
            CTurboDataSet rules = new CTurboDataSet();
            rules.readXml(Path.Combine(strModuleDirectory, "Trovis3730_Asserts.xml"));
            CAssertAddOn assertAddOn = addOn(database, rules);

            assertAddOn.startAddOnsCompleted();
            // With the shipped values every shipped assert holds, so nothing flashes.
            Assert.Empty(manager.flashInfos);

            // A rated travel of 0 fails its assert on node 12. Its parents 10 and 1 flash too,
            // with the colour name as their tooltip.
            database.getParameter(10).Value = "0";
            assertAddOn.startAddOnsCompleted();
            ILookup<int, string> flashed = flashes(manager);
            Assert.Equal(new[] { 1, 10, 12 }, flashed.Select(g => g.Key).OrderBy(id => id));
            Assert.Equal(new[] { "Red:The rated travel must be greater than 0 mm." }, flashed[12]);
            Assert.Equal(new[] { "Red:Red" }, flashed[10]);
        }

        [Fact]
        public void AnErrorOutranksAWarningOnTheSameNodeAndOnSharedParents()
        {
            CAssertAddOn assertAddOn = addOn(m_database, ruleFile(
                new[] { "&1 > 100", "Error", "travel" },
                new[] { "&1 > 50", "warning", "travel high" },
                new[] { "&2 > 10", "Warning", "start" }));

            // Travel is 15, so both travel asserts fail on node 3 and only the error is kept.
            // Start is 0, so its warning fails on node 4. The shared parents 2 and 1 take the red
            // of the error, and node 5 has no assert.
            assertAddOn.startAddOnsCompleted();

            ILookup<int, string> flashed = flashes(m_manager);
            Assert.Equal(new[] { "Red:travel" }, flashed[3]);
            Assert.Equal(new[] { "Yellow:start" }, flashed[4]);
            Assert.Equal(new[] { "Red:Red" }, flashed[2]);
            Assert.Equal(new[] { "Red:Red" }, flashed[1]);
            Assert.Empty(flashed[5]);
        }

        [Fact]
        public void OnlyTheExactTextTruePasses()
        {
            CAssertAddOn assertAddOn = addOn(m_database, ruleFile(new[] { "&3", "Error", "state" }));
            // Each run replaces the previous flashes, so the check after "True" sees none left
            // over from the failing values.
            foreach (string strValue in new[] { "true", "TRUE", "1" })
            {
                m_database.getParameter(3).Value = strValue;
                assertAddOn.startAddOnsCompleted();
                Assert.Equal(new[] { "Red:state" }, flashes(m_manager)[5]);
            }

            m_database.getParameter(3).Value = "True";
            assertAddOn.startAddOnsCompleted();
            Assert.Empty(m_manager.flashInfos);
        }
    }
}
