using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TermResolver;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TWizard;
using IXRIRIO.TWizard.DataModel;
using Xunit;
using static IXRIRIO.Tests.CTestTables;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// A wizard file of the module (named by the add-on's settings WizardDir and WizardFile)
    /// holds the wizard's pages, the conditions under which each leads to the next (over the
    /// module's values and the user's choices) and its texts; the wizard's editor writes it back.
    /// WPF does not run here, so the tests check the wizard's data model and its conditions.
    /// </summary>
    [Collection(SettingsTests.COLLECTION)]
    public class TWizardTests
    {
        /// <summary>
        /// This is the shipped module whose configuration installs TWizardAddOn.
        /// </summary>
        private const string MODULE_FULL_KEY = @"Positioner\Trovis3730";

        private readonly CTV4BaseDatabase m_database;
        private readonly CAddOnDesc m_desc;

        public TWizardTests()
        {
            // The settings provider is static and shared with the other tests of the collection,
            // so it is connected again here.
            SettingsTests.CTestConfiguration.ensure();
            m_database = new CTV4BaseDatabase(MODULE_FULL_KEY);
            m_database.loadDatabase(Path.Combine(CSettingsManager.getModuleDirectory(MODULE_FULL_KEY, false), "Trovis3730.xml"));
            m_database.setAdditionalValue("ApplicationRemoteControl", new CTV4ApplicationControlManager(m_database, null));
            // Single fails if the add-on is missing or listed twice.
            m_desc = CSettingsManager.getInstalledAddOns(MODULE_FULL_KEY).Single(a => a.name == "TWizardAddOn");
        }

        private CTurboDataSet shippedWizard()
        {
            CTurboDataSet ds = new CTurboDataSet();
            // The path is the module directory, then the add-on's WizardDir setting, then its
            // WizardFile setting.
            ds.readXml(Path.Combine(CSettingsManager.getModuleDirectory(MODULE_FULL_KEY, false), m_desc.otherSettings["WizardDir"], m_desc.otherSettings["WizardFile"]));
            return ds;
        }

        private static CTWizardDataModel load(CTurboDataSet a_dataset)
        {
            CTWizardDataModel dataModel = new CTWizardDataModel();
            dataModel.loadFromDataset(a_dataset, "Positioner");
            // English is chosen so that the texts compared below resolve to their English form.
            dataModel.rm.setLanguage("eng");
            return dataModel;
        }

        /// <summary>
        /// The page that the first NextPage entry whose condition holds leads to, as the wizard
        /// page goes on.
        /// </summary>
        private static string nextPage(CPageTable a_page, IValueResolver a_valueResolver)
        {
            // NextPage entries are checked in the order of the page, and the first condition that
            // holds wins; null means no condition holds.
            foreach (CLayoutTableEntry entry in a_page.layoutEntries.Where(e => e.layoutEntryType == CTWizardLayoutEntryType.NextPage))
            {
                CConditionEvaluator condition = new CConditionEvaluator(entry.condition, a_valueResolver);
                condition.updateResult();
                if (condition.currentValue)
                {
                    // The value of a NextPage entry is a link to a page.
                    return ((CPageTableLink)entry.Value.entryValue).link.name;
                }
            }
            return null;
        }

        [Fact]
        public void TheShippedWizardGivesItsPagesAndTheChoiceAndTheTravelDecideTheWayOn()
        {
            // The assembly and type named in the add-on description must load the wizard's add-on
            // class.
            Assert.Equal(typeof(CTWizardAddOn), Assembly.Load(m_desc.assembly).GetType(m_desc.type));
            CTWizardDataModel dataModel = load(shippedWizard());
            CTWizardLinkResolver linkResolver = new CTWizardLinkResolver(m_database, dataModel.linksTable);
            CChoiceTable choice = dataModel.getChoiceFromName("CHOICE_Mode");
            // The choice is registered with the resolver so that conditions can read its current
            // value.
            linkResolver.choiseTableDict[choice.name] = choice;
            CBaseValueResolver valueResolver = new CBaseValueResolver(dataModel.rm, linkResolver);

            // Pages are listed in the order of the file, each with the class named in it.
            Assert.Equal(new[] { "PAGE_Welcome:CUserPage", "PAGE_Travel:CDirPage", "PAGE_Check:CUserPage", "PAGE_Online:COnlinePage", "PAGE_Done:CUserPage" },
                dataModel.layoutTables.OfType<CPageTable>().Select(p => p.name + ":" + p.getClass()));
            Assert.Equal("PAGE_Welcome", dataModel.mainTable.startPage.link.name);
            Assert.Equal("10", dataModel.mainTable.order);
            Assert.Equal("Open folder", valueResolver.parseText("$$$strDirPageTitle"));
            string strDirectory = (string)dataModel.getPageFromName("PAGE_Travel").getLayoutEntryByType(CTWizardLayoutEntryType.DirTreeID).Value.entryValue;
            // The first character of the DirTreeID value is dropped before the name is looked up
            // as a tree node.
            Assert.Same(m_database.currentTreeTable.nodeDictionary[10], linkResolver.getTreeNodeByName(strDirectory.Substring(1)));

            // A choice starts at its default value, here 0.
            Assert.Equal(0, choice.currentValue);
            Assert.Equal("PAGE_Travel", nextPage(dataModel.getPageFromName("PAGE_Welcome"), valueResolver));
            choice.currentValue = 1;
            Assert.Equal("PAGE_Online", nextPage(dataModel.getPageFromName("PAGE_Welcome"), valueResolver));

            CPageTable check = dataModel.getPageFromName("PAGE_Check");
            // The text of entry 30 takes in a value of the module database, so it depends on the
            // loaded defaults.
            Assert.Equal("Rated travel: 15 mm", valueResolver.parseText(((CLString)check.layoutEntries.Single(e => e.id == 30).Value.entryValue).rawValue));
            Assert.Equal("PAGE_Online", nextPage(check, valueResolver));
            // With parameter 10 at 0, no NextPage condition of the check page holds.
            m_database.getParameter(10).Value = "0";
            Assert.Null(nextPage(check, valueResolver));
        }

        [Fact]
        public void TheEditorWritesTheWizardBackWithItsChangedDefaultAndRenamedPage()
        {
            CTWizardDataModel dataModel = load(shippedWizard());
            dataModel.getChoiceFromName("CHOICE_Mode").defaultValue = 1;
            // The welcome page's link must follow this rename when the data set is saved.
            dataModel.getPageFromName("PAGE_Online").name = "PAGE_GoOnline";

            CTurboDataSet saved = new CTurboDataSet();
            dataModel.saveToDataset(saved);

            // The first row of a page's table names its class.
            Assert.Equal(new[] { "0", "Class", "COnlinePage" }, saved.getTable("PAGE_GoOnline").getRow(0));
            CTurboDataTable choice = saved.getTable("CHOICE_Mode");
            // The Default column has one row per option, and only the chosen default is True.
            Assert.Equal(new[] { "False", "True" }, Enumerable.Range(0, choice.rowCount).Select(i => choice.getItem("Default", i)));
            CTurboDataTable welcome = saved.getTable("PAGE_Welcome");
            int nRow = welcome.findRowIndex("ID", "70");
            Assert.Equal(new[] { "NextPage", "PAGE_GoOnline", "{CHOICE_Mode == 1}" }, new[] { "Type", "Value", "Condition" }.Select(c => welcome.getItem(c, nRow)));
            CTWizardDataModel reread = load(saved);
            // A saved default becomes the current value when the wizard is read again.
            Assert.Equal(1, reread.getChoiceFromName("CHOICE_Mode").currentValue);
            Assert.Equal(dataModel.layoutTables.Select(t => t.name), reread.layoutTables.Select(t => t.name));
            // Main entries the editor did not touch are written back unchanged.
            Assert.Equal("Setup", saved.getTable("_MAIN").getItem("Value", saved.getTable("_MAIN").findRowIndex("Type", "CommandName")));
        }

        [Fact]
        public void AnUnknownPageClassAnOrderOutOfRangeAndAMissingMainTableAreRefused()
        {
            CTurboDataSet unknownClass = shippedWizard();
            unknownClass.addTable(table("PAGE_X", new[] { "ID", "Type", "Value" }, new[] { "0", "Class", "CMissingPage" }));
            Assert.Throws<InvalidDataException>(() => load(unknownClass));

            CTurboDataSet order = shippedWizard();
            order.getTable("_MAIN").setItem("Value", order.getTable("_MAIN").findRowIndex("Type", "Order"), "500");
            // The exception type for an order out of range is not fixed here, so any exception is
            // accepted.
            Assert.ThrowsAny<Exception>(() => load(order));

            CTurboDataSet noMain = new CTurboDataSet();
            noMain.addTable(table("_LINKS", new[] { "ID", "Link" }));
            // Without a _MAIN table the wizard cannot be loaded.
            Assert.Throws<InvalidDataException>(() => load(noMain));
        }
    }
}
