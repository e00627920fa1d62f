using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using Xunit;
using static IXRIRIO.Tests.CTestTables;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The module's GlobalPostRead outside a device read: the start runs it as Start, a file load
    /// as LoadFile before the file's values are applied and again after.
    /// </summary>
    public class GlobalPostReadTests : IDisposable
    {
        /// <summary>
        /// Static because the module calls the static recordAction through its hook string. The
        /// list is never cleared, so only one test may load a module with this hook; that test
        /// expects exactly two entries.
        /// </summary>
        private static readonly List<string> s_recorded = new List<string>();

        private readonly string m_strDirectory = Path.Combine(Path.GetTempPath(), "GlobalPostReadTests_" + Guid.NewGuid().ToString("N"));
        private readonly CTV4BaseDatabase m_database = new CTV4BaseDatabase("Positioner\\Trovis3730");
        private readonly CTV4ApplicationControlManager m_manager;

        public GlobalPostReadTests()
        {
            Directory.CreateDirectory(m_strDirectory);
            m_database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3730", "Trovis3730.xml"));
            m_manager = new CTV4ApplicationControlManager(m_database, null);
            m_database.setAdditionalValue("ApplicationRemoteControl", m_manager);
            // recordAction reads "OperatingMode" from the application info to learn the current
            // action.
            m_database.setAdditionalValue("OperatingMode", m_manager.operatingMode);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDirectory, true);
        }

        /// <summary>
        /// GlobalPostRead of the made module: records the action and the value of its parameter,
        /// and answers false (a failure that changes nothing, as after a read).
        /// </summary>
        public static CSimpleActionResult recordAction(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            IOperatingMode operatingMode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            s_recorded.Add(operatingMode.getAction() + ":" + a_data[0].Value);
            return false;
        }

        private CBaseParameter parameter(int a_nId)
        {
            return m_database.getParameter(a_nId);
        }

        /// <summary>
        /// Saves the 3730's values with the Kv characteristic or bounds (#67) and the source of
        /// bounds (#68) given; the database keeps them too.
        /// </summary>
        private string save3730File(string a_strKvCharOrBounds, string a_strBoundsSource)
        {
            parameter(67).Value = a_strKvCharOrBounds;
            parameter(68).Value = a_strBoundsSource;
            // The file name carries #67's value, so each saved variant gets its own file in the
            // test directory.
            string strFile = Path.Combine(m_strDirectory, "3730_" + a_strKvCharOrBounds + ".tro");
            m_manager.saveFileAs(strFile, m_database.currentTreeTable.rootNode);
            return strFile;
        }

        [Fact]
        public void AFileWithBoundsFromTheCharacteristicShowsTheAccuracyReadOnly()
        {
            string strFile = save3730File("3", "0");
            // #67 is changed after saving, so only the load can bring back 3. The flags are
            // cleared, so only the post-read can make #69 and #70 read-only.
            parameter(67).Value = "0";
            parameter(69).parameterFlags = 0;
            parameter(70).parameterFlags = 0;

            Assert.True(m_manager.loadFile(strFile));

            Assert.Equal(3, parameter(67).intValue);
            Assert.Equal(TParameterFlags.FlagReadOnly, parameter(69).parameterFlags);
            Assert.Equal(TParameterFlags.FlagReadOnly, parameter(70).parameterFlags);
        }

        /// <summary>
        /// Before the file's values the hook sees the database's (bounds from the characteristic:
        /// read-only), after them the file's (no bounds: hidden).
        /// </summary>
        [Fact]
        public void AFileWithoutKvBoundsHidesTheAccuracyAfterTheDatabasesValuesShowedThem()
        {
            string strFile = save3730File("0", "0");
            parameter(67).Value = "3";
            parameter(69).parameterFlags = 0;
            List<string> flags = new List<string>();
            // Records the action under way at each flag change. The first change comes from the
            // run on the database's values, the last from the run on the file's.
            parameter(69).parameterFlagsChangedEvent += (sender, e) => flags.Add(m_database.tv4Action + ":" + parameter(69).parameterFlags);

            Assert.True(m_manager.loadFile(strFile));

            Assert.Equal("LoadFile:FlagReadOnly", flags[0]);
            Assert.Equal("LoadFile:FlagInvisible", flags[flags.Count - 1]);
            Assert.Equal(TParameterFlags.FlagInvisible, parameter(70).parameterFlags);
        }

        [Fact]
        public void TheStartRunsThePostReadAsStartAndHidesTheAccuracyOfTheDefaults()
        {
            List<TTV4Action> actions = new List<TTV4Action>();
            parameter(69).parameterFlagsChangedEvent += (sender, e) => actions.Add(m_database.tv4Action);

            // Afterwards tv4Action must be back at None, and no flag change may happen under None.
            m_manager.globalPostRead(TTV4Action.Start);

            Assert.Contains(TTV4Action.Start, actions);
            Assert.DoesNotContain(TTV4Action.None, actions);
            Assert.Equal(TParameterFlags.FlagInvisible, parameter(69).parameterFlags);
            Assert.Equal(TParameterFlags.FlagInvisible, parameter(70).parameterFlags);
            Assert.Equal(TTV4Action.None, m_database.tv4Action);
        }

        [Fact]
        public void AFailingPostReadRunsBeforeAndAfterTheFilesValuesAndTheFileIsLoaded()
        {
            // Hook given as "assembly:type.method(#1)". #1 names parameter 1, which reaches
            // recordAction as a_data[0].
            string strHook = typeof(GlobalPostReadTests).Assembly.GetName().Name + ":" + typeof(GlobalPostReadTests).FullName + ".recordAction(#1)";
            CTurboDataSet ds = new CTurboDataSet();
            ds.addTable(table("_Main", new[] { "ID", "Value" }, new[] { "ModuleKey", "Module" }, new[] { "ModuleName", "Module" }, new[] { "GlobalPostRead", strHook }));
            ds.addTable(table("_Versions", new[] { "Nr", "Name", "Released" }, new[] { "1", "V1", "1" }));
            ds.addTable(table("_Levels", new[] { "ID", "Name", "Visible" }, new[] { "0", "User", "1" }));
            ds.addTable(table("_Parameters", new[] { "ID", "Type", "Name", "Default" }, new[] { "1", "VALUE", "Travel", "15" }));
            ds.addTable(table("_Tree", new[] { "ID", "Parent", "Type", "Parameter", "Name" }, new[] { "1", "", "DIR", "", "Module" }, new[] { "2", "1", "PAR", "1" }));
            string strModule = Path.Combine(m_strDirectory, "Module.xml");
            ds.saveXml(strModule);
            CTV4BaseDatabase database = new CTV4BaseDatabase("Family\\Module");
            database.loadDatabase(strModule);
            CTV4ApplicationControlManager manager = new CTV4ApplicationControlManager(database, null);
            database.setAdditionalValue("OperatingMode", manager.operatingMode);
            // Saved as 30, then set back to 15. The run before the file's values must see 15 and
            // the run after must see 30, giving "LoadFile:15" then "LoadFile:30".
            database.getParameter(1).Value = "30";
            string strFile = Path.Combine(m_strDirectory, "module.tro");
            manager.saveFileAs(strFile, database.currentTreeTable.rootNode);
            database.getParameter(1).Value = "15";

            Assert.True(manager.loadFile(strFile));

            // recordAction answers false both times, yet the file is still applied and becomes the
            // manager's file.
            Assert.Equal(new[] { "LoadFile:15", "LoadFile:30" }, s_recorded);
            Assert.Equal("30", database.getParameter(1).Value);
            Assert.Equal(strFile, manager.fileName);
        }
    }
}
