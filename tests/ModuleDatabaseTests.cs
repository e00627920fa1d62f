using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using Xunit;
using static IXRIRIO.Tests.CTestTables;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The module database loads a module's tree and parameters from its file, calls the device
    /// hooks it names, and its values go to a parameter file and back.
    /// </summary>
    public class ModuleDatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own directory and
        /// module files.
        /// </summary>
        private readonly string m_strDirectory = Path.Combine(Path.GetTempPath(), "ModuleDatabaseTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Hook calls in the module file name their method as "assembly:type.method(arguments)".
        /// This prefix points them at the static hooks of this class.
        /// </summary>
        private readonly string m_strHookClass = typeof(ModuleDatabaseTests).Assembly.GetName().Name + ":" + typeof(ModuleDatabaseTests).FullName;

        public ModuleDatabaseTests()
        {
            Directory.CreateDirectory(m_strDirectory);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDirectory, true);
        }

        /// <summary>
        /// Convert hook: the raw value in tenths, shown with the unit text of the hook's argument.
        /// </summary>
        public static string tenthsToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // a_data[1] is the hook's text argument, " bar" with its leading space. Default 25
            // gives 25 / 10 = 2.5, then "2.5 bar". The invariant culture keeps the decimal point
            // on any machine.
            return (a_data[0].doubleValue / 10).ToString(System.Globalization.CultureInfo.InvariantCulture) + a_data[1].Value;
        }

        /// <summary>
        /// Range hook: the range column named by the selector parameter, "Small" or "Large".
        /// </summary>
        public static string selectorToRange(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Selector 1 gives "Small", where the Modes row of strRemote is 0. Any other value
            // gives "Large", where strRemote is allowed.
            return a_data[0].intValue == 1 ? "Small" : "Large";
        }

        /// <summary>
        /// Post-edit hook: copies the edited value into the parameter of the second item.
        /// </summary>
        public static CSimpleActionResult copyValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // With the arguments "$;#6", a_data[0] is the edited parameter and a_data[1] is
            // parameter 6.
            a_data[1].Value = a_data[0].Value;
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Writes the module file and a "&lt;key&gt;_Languages.xml" file beside it, then returns
        /// the module file path. Short rows leave their trailing columns empty.
        /// </summary>
        private string writeModule(string a_strModuleKey, string a_strConvertHook)
        {
            CTurboDataSet ds = new CTurboDataSet();
            ds.addTable(table("_Main", new[] { "ID", "Value" }, new[] { "ModuleKey", a_strModuleKey }, new[] { "ModuleName", "strModule" }));
            // The list expands to five items: the calling parameter ($), parameter 6, the text
            // "bar", an empty text and directory node 2 (@2).
            ds.addTable(table("_ArgumentLists", new[] { "Name", "Arguments" }, new[] { "Items", "$;#6;bar;;@2" }));
            // Version 2 is not released, yet a load without a version number still takes it as the
            // newest.
            ds.addTable(table("_Versions", new[] { "Nr", "Name", "Released" }, new[] { "1", "V1", "1" }, new[] { "2", "V2", "0" }));
            ds.addTable(table("_Levels", new[] { "ID", "Name", "Visible" }, new[] { "0", "strUser", "1" }, new[] { "1", "strService", "0" }));
            // Travel's Min 0, Max 200 and 1 decimal give "15.0" and "0.0 ... 200.0 mm". Pressure
            // needs write level 1. Mode's range comes from the selector (#4). Name allows 8
            // characters.
            ds.addTable(table("_Parameters",
                new[] { "ID", "Type", "Name", "Unit", "Default", "CommunicationItem", "WriteLevel", "Min", "Max", "Decimals", "Table", "ConvertToProcessed", "Range", "PostEdit", "MaxLength" },
                new[] { "1", "VALUE", "strTravel", "mm", "15", "Travel", "0", "0", "200", "1" },
                new[] { "2", "VALUE", "strPressure", "", "25", "Pressure", "1", "", "", "", "", a_strConvertHook },
                new[] { "3", "COMBO", "strMode", "", "0", "Mode", "0", "", "", "", "Modes", "", m_strHookClass + ".selectorToRange(#4)" },
                new[] { "4", "VALUE", "strSelector", "", "1", "Selector", "0", "", "", "", "", "", "", m_strHookClass + ".copyValue($;#6)" },
                new[] { "5", "STRING", "strName", "", "Valve", "Name", "0", "", "", "", "", "", "", "", "8" },
                new[] { "6", "VALUE", "strCopy", "", "0" }));
            // Node 5 is visible only from level 1 and node 6 exists only in version 2. Node 4 is a
            // separator.
            ds.addTable(table("_Tree", new[] { "ID", "Parent", "Type", "Parameter", "Name", "VisibleLevel", "Versions" },
                new[] { "1", "", "DIR", "", "strModule" },
                new[] { "2", "1", "DIR", "", "strSettings" },
                new[] { "3", "2", "PAR", "1" },
                new[] { "4", "2", "SEP", "", "strMore" },
                new[] { "5", "2", "PAR", "2", "", "1" },
                new[] { "6", "2", "PAR", "3", "", "", "2" },
                new[] { "7", "1", "PAR", "4" },
                new[] { "8", "1", "PAR", "5" }));
            ds.addTable(table("Modes", new[] { "Value", "Name", "Small", "Large" },
                new[] { "0", "strAuto", "1", "1" }, new[] { "1", "strManual", "1", "1" }, new[] { "2", "strRemote", "0", "1" }));
            string strFile = Path.Combine(m_strDirectory, a_strModuleKey + ".xml");
            ds.saveXml(strFile);

            CTurboDataSet languages = new CTurboDataSet();
            languages.addTable(table("Strings", new[] { "ID", "deu", "eng" },
                new[] { "strModule", "Modul", "Module" }, new[] { "strSettings", "Einstellungen", "Settings" },
                new[] { "strTravel", "Hub", "Travel" }, new[] { "strAuto", "Automatik", "Automatic" }, new[] { "strManual", "Hand", "Manual" }));
            languages.saveXml(Path.Combine(m_strDirectory, a_strModuleKey + "_Languages.xml"));
            return strFile;
        }

        /// <summary>
        /// The language is set before loading, so names come out in English.
        /// </summary>
        private CBaseDatabase loadModule(string a_strModuleKey = "Module", string a_strConvertHook = null)
        {
            CBaseDatabase database = new CBaseDatabase();
            database.language = "eng";
            // The space inside "( bar)" belongs to the argument and ends up between number and
            // unit.
            database.loadDatabase(writeModule(a_strModuleKey, a_strConvertHook ?? m_strHookClass + ".tenthsToProcessed( bar)"));
            return database;
        }

        [Fact]
        public void TheDatabaseLoadsItsTreeAndParametersInTheNewestVersion()
        {
            CBaseDatabase database = loadModule();

            IBaseDirectoryTreeNode root = database.currentTreeTable.rootNode;
            Assert.Equal("Module", root.treeItemDirectory.name);
            Assert.Equal(2, database.versionTable.currentVersionNr);
            IBaseTreeNode settings = root.childNodes[0];
            Assert.Equal("Settings", settings.treeItemDirectory.name);
            // At level 0, node 5 is still in the tree, only hidden.
            Assert.Equal(new[] { TTreeItemTypes.cParameter, TTreeItemTypes.Separator, TTreeItemTypes.cParameter, TTreeItemTypes.cParameter },
                settings.childNodes.Select(n => n.treeItemType).ToArray());
            Assert.Equal("strMore", settings.childNodes[1].treeItemSeparator.name);

            CValueParameter travel = (CValueParameter)settings.childNodes[0].treeItemParameter;
            Assert.Equal("Travel", travel.name);
            Assert.Equal("15.0", travel.getProcessed());
            Assert.Equal("0.0 ... 200.0 mm", travel.getProcessedRangeString(true));
            Assert.Equal("Automatic", database.getParameter(3).getProcessed());
            Assert.Equal("Valve", database.getParameter(5).Value);
            // Parameters are keyed by their ID, and both lookups return the same instance.
            Assert.Same(database.getParameter(1), database.currentParameterTable.parameters[1]);

            // Switching the language renames items without a reload.
            database.language = "deu";
            Assert.Equal("Hub", travel.name);
            Assert.True(database.isLanguageAvailable("deu"));
            Assert.False(database.isLanguageAvailable("fra"));
        }

        [Fact]
        public void NodesOfOtherVersionsAndHigherUserLevelsAreLeftOutOrHidden()
        {
            CBaseDatabase database = new CBaseDatabase();
            // Version 1 is loaded with no convert hook on pressure.
            database.loadDatabase(writeModule("Module", ""), 1);

            IBaseTreeNode settings = database.currentTreeTable.rootNode.childNodes[0];
            // Node 6 belongs to version 2 only, so it is left out entirely rather than hidden.
            Assert.Equal(3, settings.childNodes.Count);
            Assert.False(database.currentTreeTable.nodeDictionary.ContainsKey(6));
            IBaseTreeNode pressureNode = database.currentTreeTable.nodeDictionary[5];
            // VisibleLevel 1 of node 5 and WriteLevel 1 of parameter 2 are both above the default
            // level 0.
            Assert.False(pressureNode.isItemVisible);
            Assert.False(pressureNode.isItemWriteable);

            List<IBaseTreeNode> changed = new List<IBaseTreeNode>();
            pressureNode.treeFlagsChangedEvent += (sender, args) => changed.Add(sender);
            // Raising the level must fire the flags event for node 5 exactly once.
            database.userLevel = 1;
            Assert.True(pressureNode.isItemVisible);
            Assert.True(pressureNode.isItemWriteable);
            Assert.Equal(new[] { pressureNode }, changed);
        }

        [Fact]
        public void ConvertAndRangeHooksAreCalledByName()
        {
            CBaseDatabase database = loadModule();

            Assert.Equal("2.5 bar", database.getParameter(2).getProcessed());

            CComboParameter mode = (CComboParameter)database.getParameter(3);
            Assert.Equal("Small", mode.rangeString);
            // Remote has 0 in the Small column, so its name is null.
            Assert.Equal(new[] { "Automatic", "Manual", null }, mode.getLinkedTable().getCurrentNameColumn(mode.id, mode.getValueColumn(), mode.getNameColumn(), mode.rangeString));
            Assert.Throws<ArgumentException>(() => mode.setProcessed("strRemote"));

            // The range hook is called again on each use, so selector 2 switches the range to
            // "Large" and strRemote becomes valid.
            database.getParameter(4).intValue = 2;
            mode.setProcessed("strRemote");
            Assert.Equal("2", mode.Value);
        }

        [Fact]
        public void ThePostEditHookRunsAfterTheEditAndSeesTheParameters()
        {
            CBaseDatabase database = loadModule();
            CBaseParameter selector = database.getParameter(4);
            selector.Value = "7";

            // Edit alone does not run the post-edit hook: parameter 6 keeps its default.
            Assert.False(selector.edit(database.currentTreeTable.nodeDictionary[7], new List<IDelayedOperation>()).success);
            Assert.Equal("0", database.getParameter(6).Value);

            Assert.True(selector.postEdit(new List<IDelayedOperation>()));
            Assert.Equal("7", database.getParameter(6).Value);
        }

        [Fact]
        public void AReadOfADirectoryTakesItsReadableParametersAndWithFullThoseTheirHooksName()
        {
            CBaseDatabase database = loadModule();

            // Separators are skipped. WRITE drops parameter 2, whose write level is above the
            // current one. FULL adds 4, named by the range hook of 3.
            Assert.Equal(new[] { 1, 2, 3 }, database.currentTreeTable.getDependentParameters("READ", 2, TDependencyResolveFlags.NONE).Select(p => p.id).ToArray());
            Assert.Equal(new[] { 1, 3 }, database.currentTreeTable.getDependentParameters("WRITE", 2, TDependencyResolveFlags.NONE).Select(p => p.id).ToArray());
            Assert.Equal(new[] { 1, 2, 3, 4 }, database.currentTreeTable.getDependentParameters("READ", 2, TDependencyResolveFlags.FULL).Select(p => p.id).ToArray());
        }

        [Fact]
        public void AnArgumentNamingAnArgumentListHandsTheListsItemsInItsPlace()
        {
            CBaseDatabase database = loadModule();
            CHookCall hook = new CHookCall(m_strHookClass + ".copyValue(#1;Items;#2)");

            IList<ITreeItem> items = hook.buildArguments(database, database.getParameter(4));

            // One item for #1, five from the Items list, one for #2.
            Assert.Equal(7, items.Count);
            Assert.Equal(new ITreeItem[] { database.getParameter(1), database.getParameter(4), database.getParameter(6) }, items.Take(3));
            Assert.Equal(new[] { "bar", "" }, items.Skip(3).Take(2).Select(i => i.Value));
            Assert.Equal("Settings", Assert.IsType<CDirectoryTableItem>(items[5]).name);
            Assert.Same(database.getParameter(2), items[6]);
            // Only numbered parameters count, in argument order. The caller ($) is not among them.
            Assert.Equal(new[] { 1, 6, 2 }, hook.getParameterArguments(database).Select(p => p.id));
        }

        [Fact]
        public void AHookThatNamesNoMethodFailsWithItsName()
        {
            CBaseDatabase database = loadModule("Module", m_strHookClass + ".noSuchHook");

            // An unknown method fails only when the hook is first called, not at load.
            CHookException exception = Assert.Throws<CHookException>(() => database.getParameter(2).getProcessed());
            Assert.Equal(m_strHookClass + ".noSuchHook", exception.hook);
        }

        [Fact]
        public void ValuesOutsideTheRangeOrTooLongAreRefused()
        {
            CBaseDatabase database = loadModule();
            CBaseParameter travel = database.getParameter(1);
            CBaseParameter name = database.getParameter(5);

            // 200.1 is above Max 200, and "Valve 1234" is 10 characters against MaxLength 8.
            Assert.Throws<ArgumentException>(() => travel.setProcessed("200.1"));
            Assert.Throws<ArgumentException>(() => name.setProcessed("Valve 1234"));
            // 1 decimal rounds 12.34 to "12.3".
            travel.setProcessed("12.34");
            Assert.Equal("12.3", travel.Value);
        }

        [Fact]
        public void ASavedParameterFileLoadsBackWithTheSameValues()
        {
            CBaseDatabase database = loadModule();
            // Values differ from the defaults, so the reloaded ones must come from the file.
            database.getParameter(1).setProcessed("42.5");
            database.getParameter(3).Value = "1";
            database.getParameter(5).Value = "Plant A";
            CTroProjectData projectData = new CTroProjectData { projectName = "Plant", author = "Tester" };
            string strFile = Path.Combine(m_strDirectory, "plant.tro");
            CTroFile savedFile = new CTroFile(projectData, new CTroHeaderData(), new CTroParameterData());
            savedFile.readFromDatabase(database, database.currentTreeTable.rootNode);
            savedFile.writeToFile(strFile);

            // A fresh load starts again from the module defaults.
            CBaseDatabase reloaded = loadModule();
            CTroFile loadedFile = new CTroFile();
            loadedFile.readFromFile(strFile);
            loadedFile.writeToDatabase(reloaded);

            foreach (int nId in new[] { 1, 2, 3, 4, 5 })
            {
                Assert.Equal(database.getParameter(nId).Value, reloaded.getParameter(nId).Value);
            }
            Assert.Equal("Manual", reloaded.getParameter(3).getProcessed());
            Assert.Equal("Plant", loadedFile.projectData.projectName);
            Assert.Equal("Tester", loadedFile.projectData.author);
            // The header keeps the database's current version number.
            Assert.Equal("2", loadedFile.headerData.version);
        }

        [Fact]
        public void AParameterFileOfAnotherModuleIsRefused()
        {
            CBaseDatabase database = loadModule();
            string strFile = Path.Combine(m_strDirectory, "other.tro");
            CTroFile file = new CTroFile();
            file.readFromDatabase(database, database.currentTreeTable.rootNode);
            file.writeToFile(strFile);

            // The ModuleKey differs, so the file must be refused.
            CBaseDatabase other = loadModule("OtherModule");
            CTroFile loadedFile = new CTroFile();
            loadedFile.readFromFile(strFile);
            Assert.Throws<InvalidDataException>(() => loadedFile.writeToDatabase(other));
        }
    }
}
