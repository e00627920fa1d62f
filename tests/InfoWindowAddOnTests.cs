using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.InfoWindowAddOn;
using IXRIRIO.TermResolver;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using Xunit;
using static IXRIRIO.Tests.CTestTables;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The info window lays out its panel from the info file that the module's configuration
    /// names: layout tables whose entries show texts with the values of linked parameters, under
    /// conditions, and link buttons to tree nodes. WPF does not run here, so the tests check the
    /// layout's data model, its texts and conditions as the window resolves them.
    /// </summary>
    [Collection(SettingsTests.COLLECTION)]
    public class InfoWindowAddOnTests
    {
        private const string MODULE_FULL_KEY = @"Positioner\Trovis3730";

        private readonly CTV4BaseDatabase m_database;

        public InfoWindowAddOnTests()
        {
            // The test configuration lets CSettingsManager find the 3730's directory and its
            // installed add-ons.
            SettingsTests.CTestConfiguration.ensure();
            m_database = new CTV4BaseDatabase(MODULE_FULL_KEY);
            m_database.loadDatabase(Path.Combine(CSettingsManager.getModuleDirectory(MODULE_FULL_KEY, false), "Trovis3730.xml"));
            m_database.setAdditionalValue("ApplicationRemoteControl", new CTV4ApplicationControlManager(m_database, null));
        }

        private static CTurboDataSet infoFile(params CTurboDataTable[] a_layoutTables)
        {
            CTurboDataSet ds = new CTurboDataSet();
            ds.addTable(table("_MAIN", new[] { "ID", "Value" }, new[] { "Order", "1" }));
            // The alias Travel names tree node 12. The conditions and texts below use it as
            // &Travel.
            ds.addTable(table("_LINKS", new[] { "ID", "Link" }, new[] { "Travel", "&T12" }));
            foreach (CTurboDataTable layoutTable in a_layoutTables)
            {
                ds.addTable(layoutTable);
            }
            return ds;
        }

        private static CInfoWindowDataModel load(CTurboDataSet a_dataset)
        {
            CInfoWindowDataModel dataModel = new CInfoWindowDataModel();
            dataModel.loadFromDataset(a_dataset);
            return dataModel;
        }

        private static string[][] rows(CTurboDataTable a_table)
        {
            // Rows as arrays, so two saved tables can be compared cell by cell.
            return Enumerable.Range(0, a_table.rowCount).Select(a_table.getRow).ToArray();
        }

        [Fact]
        public void TheShippedInfoFileLaysOutThePanelAndResolvesItsLinks()
        {
            CAddOnDesc desc = CSettingsManager.getInstalledAddOns(MODULE_FULL_KEY).Single(a => a.name == "InfoWindowAddOn");
            Assert.Equal(typeof(CInfoWindowAddOn), Assembly.Load(desc.assembly).GetType(desc.type));
            CTurboDataSet ds = new CTurboDataSet();
            ds.readXml(Path.Combine(CSettingsManager.getModuleDirectory(MODULE_FULL_KEY, false), desc.otherSettings["InfoFile"]));
            CInfoWindowDataModel dataModel = load(ds);
            // The language must be set before texts are resolved, or the title would not resolve
            // to "Info".
            dataModel.rm.setLanguage("eng");
            CLinkResolver linkResolver = new CLinkResolver(m_database, dataModel.linksTable, true);
            CBaseValueResolver valueResolver = new CBaseValueResolver(dataModel.rm, linkResolver);

            Assert.Equal("Show", dataModel.mainTable.commandName);
            Assert.Equal(TDockSituations.dockRight, dataModel.mainTable.defaultDock);
            Assert.Equal("Info", valueResolver.parseText(dataModel.mainTable.windowTitle, false));
            Assert.Equal(new CLayoutEntryType[] { CLayoutEntryType.ScrollViewer, CLayoutEntryType.StackPanel }, dataModel.windowTable.layoutEntries.Select(e => e.layoutEntryType));
            // The window's second entry, the StackPanel, holds the panel table as its value.
            CPanelTable panel = Assert.IsAssignableFrom<CPanelTable>(dataModel.windowTable.layoutEntries[1].Value.entryValue);
            CLayoutTableEntry travel = panel.layoutEntries.Single(e => e.id == 20);
            CLayoutTableEntry warning = panel.layoutEntries.Single(e => e.id == 30);
            CLayoutTableEntry button = panel.layoutEntries.Single(e => e.layoutEntryType == CInfoWindowLayoutEntryType.LinkButton);
            CConditionEvaluator condition = new CConditionEvaluator(warning.condition, valueResolver);

            Assert.Equal("Rated travel: 15 mm", valueResolver.parseText(((CLString)travel.Value.entryValue).rawValue));
            condition.updateResult();
            Assert.False(condition.currentValue);
            // Parameter 10 shows the rated travel. Setting it to 0 changes the resolved text and
            // makes the warning condition hold, so values are resolved anew on each call.
            m_database.getParameter(10).Value = "0";
            Assert.Equal("Rated travel: 0 mm", valueResolver.parseText(((CLString)travel.Value.entryValue).rawValue));
            condition.updateResult();
            Assert.True(condition.currentValue);

            CProperty link = Assert.IsType<CProperty>(Assert.Single(button.properties, p => p.propertyType == CInfoWindowPropertyType.link));
            // The link property keeps its leading "&", which is stripped before the lookup by
            // name.
            Assert.Same(m_database.currentTreeTable.nodeDictionary[12], linkResolver.getTreeNodeByName(link.Value.Substring(1)));
        }

        [Fact]
        public void RowsBecomeEntriesWithValueConditionAndPropertiesAndAreWrittenBackAlike()
        {
            // Rows may be shorter than the header. The lower-case "link" column is a property, and
            // TablePanel's value "2" is read as the number 2.
            CTurboDataTable window = table("_WINDOW", new[] { "ID", "Type", "Value", "Condition", "FontSize", "link" },
                new[] { "10", "StackPanel", "PANEL_Texts" },
                new[] { "20", "TablePanel", "2", "", "", "" },
                new[] { "30", "Text", "Travel {&Travel}", "{&Travel > 10}", "14" },
                new[] { "40", "LinkButton", "", "", "", "&Travel" },
                new[] { "50", "Text", "$$$strEdit" });
            CTurboDataTable texts = table("PANEL_Texts", new[] { "ID", "ElementType", "ElementValue" }, new[] { "1", "MarkdownText", "**A**" });
            CInfoWindowDataModel dataModel = load(infoFile(window, texts));

            CInfoWindowWindowTable windowTable = dataModel.windowTable;
            Assert.Equal(new[] { "StackPanel", "TablePanel", "Text", "LinkButton", "Text" }, windowTable.layoutEntries.Select(e => e.layoutEntryType.ToString()));
            Assert.Same(dataModel.layoutTables.Single(t => t.name == "PANEL_Texts"), windowTable.layoutEntries[0].Value.entryValue);
            Assert.Equal(2, windowTable.layoutEntries[1].Value.entryValue);
            CLayoutTableEntry text = windowTable.layoutEntries[2];
            Assert.Equal("{&Travel > 10}", text.condition);
            // Only cells with a value become properties, so row 30's empty link gives none.
            Assert.Equal(new[] { "FontSize=14" }, text.properties.Cast<CProperty>().Select(p => p.propertyType + "=" + p.Value));
            Assert.Same(CInfoWindowPropertyType.link, Assert.Single(windowTable.layoutEntries[3].properties).propertyType);

            // Saving, re-reading and saving again must give the same rows. Row 30 comes back with
            // an empty cell for every column, six in all.
            CTurboDataTable saved = new CTurboDataTable("_WINDOW");
            windowTable.saveToTable(saved);
            CInfoWindowWindowTable reread = new CInfoWindowWindowTable(saved, dataModel);
            CTurboDataTable savedAgain = new CTurboDataTable("_WINDOW");
            reread.saveToTable(savedAgain);
            Assert.Equal(rows(saved), rows(savedAgain));
            Assert.Equal(new[] { "30", "Text", "Travel {&Travel}", "{&Travel > 10}", "14", "" }, saved.getRow(2));
        }

        [Fact]
        public void AnUnknownKindAPropertyTheKindDoesNotTakeAndAMissingTableAreRefused()
        {
            // "Button" is no known kind; "link" is a property that Text does not take.
            Assert.Throws<InvalidDataException>(() => load(infoFile(table("_WINDOW", new[] { "ID", "Type", "Value" }, new[] { "1", "Button", "" }))));
            Assert.Throws<InvalidDataException>(() => load(infoFile(table("_WINDOW", new[] { "ID", "Type", "Value", "link" }, new[] { "1", "Text", "a", "&Travel" }))));
            // Without a _WINDOW table the load fails with this message.
            Assert.Equal("Missing _WINDOW Table!", Assert.ThrowsAny<Exception>(() => load(infoFile())).Message);
        }

        [Fact]
        public void AConditionHoldsOnTrueOrANumberOtherThanZeroAndNeverOnAFault()
        {
            // An empty _WINDOW table is enough to get the resource manager and links table.
            CInfoWindowDataModel dataModel = load(infoFile(table("_WINDOW", new[] { "ID", "Type", "Value" })));
            CBaseValueResolver valueResolver = new CBaseValueResolver(dataModel.rm, new CLinkResolver(m_database, dataModel.linksTable));
            Func<string, bool> holds = a_strCondition =>
            {
                CConditionEvaluator condition = new CConditionEvaluator(a_strCondition, valueResolver);
                condition.updateResult();
                return condition.currentValue;
            };

            // An empty condition always holds.
            Assert.True(holds(""));
            Assert.True(holds("{&Travel > 10 && &T21 == 0}"));
            Assert.True(holds("{&Travel}"));
            // Travel is 15, so 15 - 15 gives 0, which does not hold.
            Assert.False(holds("{&Travel - 15}"));
            // An unknown parameter, a name without "&" or text without braces makes the condition
            // fail rather than throw.
            Assert.False(holds("{&T9999 > 0}"));
            Assert.False(holds("{Travel > 0}"));
            Assert.False(holds("Travel"));
        }
    }
}
