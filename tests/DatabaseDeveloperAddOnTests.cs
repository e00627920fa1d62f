using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.DatabaseDeveloperAddOn;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The database developer add-on: its developer window groups the trace that the
    /// communication writes for each group of parameters it sends to the device; its panels
    /// override the state of tree nodes and the ids of parameter files. The add-on's windows are
    /// WPF controls, so the tests run the WPF-free code the windows use.
    /// </summary>
    [Collection(SettingsTests.COLLECTION)]
    public class DatabaseDeveloperAddOnTests : IDisposable
    {
        /// <summary>
        /// Each test gets a fresh instance and so its own directory, which Dispose removes with
        /// everything saved into it.
        /// </summary>
        private readonly string m_strDirectory = Path.Combine(Path.GetTempPath(), "DatabaseDeveloperAddOnTests_" + Guid.NewGuid().ToString("N"));
        private readonly CTV4BaseDatabase m_database;
        private readonly CTV4ApplicationControlManager m_manager;

        public DatabaseDeveloperAddOnTests()
        {
            Directory.CreateDirectory(m_strDirectory);
            SettingsTests.CTestConfiguration.ensure();
            m_database = new CTV4BaseDatabase(@"Positioner\Trovis3730");
            m_database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3730", "Trovis3730.xml"));
            // No logic provider here. Only the read test loads a communication library, and it
            // builds its own manager for that.
            m_manager = new CTV4ApplicationControlManager(m_database, null);
            m_database.setAdditionalValue("ApplicationRemoteControl", m_manager);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDirectory, true);
        }

        /// <summary>
        /// The trace written while the action runs, as the developer window lists it.
        /// </summary>
        private static List<object> traceOf(Action a_action)
        {
            StringWriter writer = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(writer);
            // Trace.Listeners is process-wide. The listener is removed in the finally so that a
            // failing action cannot leave it catching the trace of later tests.
            Trace.Listeners.Add(listener);
            try
            {
                a_action();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            // Flushed before the text is taken, so that nothing the listener buffered is lost from
            // the parsed log.
            listener.Flush();
            return CLoggingGroup.readLog(new StringReader(writer.ToString()));
        }

        private ITV4TreeNode parameterNode(int a_nParameterId)
        {
            return (ITV4TreeNode)m_database.currentTreeTable.nodeList.First(n => n.treeItemParameter != null && n.treeItemParameter.id == a_nParameterId);
        }

        [Fact]
        public void AReadOfTheShippedModuleIsListedAsOneGroupOfItsCommunicationParameters()
        {
            CAddOnDesc desc = CSettingsManager.getInstalledAddOns(SettingsTests.CTestConfiguration.MODULE_FULL_KEY).Single(a => a.name == "DatabaseDeveloperAddOn");
            Type addOnType = Assembly.Load(desc.assembly).GetType(desc.type, true);
            Assert.True(typeof(ITV4AddOn).IsAssignableFrom(addOnType));
            // The add-on registered in the settings lives in the same assembly as CLoggingGroup,
            // so readLog here parses the trace the way the developer window does.
            Assert.Same(typeof(CLoggingGroup).Assembly, addOnType.Assembly);
            List<CBaseParameter> readable = m_database.currentParameterTable.parameters.Values.OfType<CBaseParameter>().Where(p => p.isReadable).ToList();
            // The same suffix names the emulator connection and the fake device's pipe. It ties
            // the two together and keeps them apart from other tests' pipes.
            string strSuffix = "_" + Guid.NewGuid().ToString("N");
            // The provider's constructor reads the machine registry, which exists on Windows only;
            // loading a communication library does not use what it reads.
            CTV4ApplicationControlManager manager = new CTV4ApplicationControlManager(m_database, (ITrovisView4LogicProvider)RuntimeHelpers.GetUninitializedObject(typeof(CWindowsTrovisView4LogicProvider)));
            manager.communicationManager.communicationInterface.setCommunicationParameters(new SortedList<string, string>() { { "Connection", "EMULATOR" + strSuffix } });

            AsyncCommResult result = AsyncCommResult.OK;
            List<object> log;
            // a device that knows none of the module's commands
            using (SSPTests.CFakeDevice device = new SSPTests.CFakeDevice("IXRIRIO.SSPEmulator" + strSuffix) { defaultAnswer = r => SSPTests.answer(r, 1, 0x00, 0x01) })
            {
                log = traceOf(() =>
                {
                    TaskCompletionSource<AsyncCommResult> done = new TaskCompletionSource<AsyncCommResult>();
                    manager.beginReadCompleteDevice((r, bVersionConverted, tag) => done.SetResult(r), null);
                    // Waits at most 30 s, so a read that never completes fails the test instead of
                    // hanging it.
                    Assert.True(done.Task.Wait(30000));
                    result = done.Task.Result;
                });
                manager.communicationManager.shutDownCommunication();
            }

            // Every command fails on this device, yet the read still runs to its end and reports
            // SuccessWithErrors.
            Assert.Equal(AsyncCommResult.SuccessWithErrors, result);
            CLoggingGroup group = Assert.Single(log.OfType<CLoggingGroup>());
            Assert.Equal("TV4Read: " + readable.Count + " parameters", group.mainText);
            // All readable parameters fall into the one group, in the order of the parameter
            // table.
            Assert.Equal(readable.Select(p => p.id + " " + p.communicationItem), group.subText);
            // The plain line right after the group is the one that closed it.
            Assert.Equal("TV4Read end", log[log.IndexOf(group) + 1]);
        }

        [Fact]
        public void MarkedLinesAfterPlainOnesOpenAGroupThatAPlainLineOrTheEndCloses()
        {
            // "a" stays plain, "$$@@x" opens a group with "y" under it, "b" closes it, "c" stays
            // plain, and "z" opens a group that the end closes: 5 entries.
            List<object> log = CLoggingGroup.readLog(new StringReader("a\n$$@@x\n$$@@y\nb\nc\n$$@@z\n"));

            Assert.Equal("a", log[0]);
            CLoggingGroup first = Assert.IsType<CLoggingGroup>(log[1]);
            Assert.Equal("x", first.mainText);
            Assert.Equal(new[] { "y" }, first.subText);
            Assert.Equal(new object[] { "b", "c" }, log.Skip(2).Take(2));
            CLoggingGroup last = Assert.IsType<CLoggingGroup>(log[4]);
            Assert.Equal("z", last.mainText);
            Assert.Empty(last.subText);
            Assert.Equal(5, log.Count);
        }

        [Fact]
        public void AWriteIsTracedWithTheValuesSent()
        {
            CBaseParameter parameter = m_database.currentParameterTable.parameters.Values.OfType<CBaseParameter>().First(p => p.isWriteable);
            parameter.Value = "7";

            List<object> log = traceOf(() => m_manager.communicationManager.runCommand("Write", () => m_manager.communicationManager.writeParameters(new[] { parameter }), null, null));

            CLoggingGroup group = Assert.Single(log.OfType<CLoggingGroup>());
            Assert.Equal("TV4Write: 1 parameters", group.mainText);
            // The value written is appended to the item as " = 7".
            Assert.Equal(new[] { parameter.id + " " + parameter.communicationItem + " = 7" }, group.subText);
        }

        [Fact]
        public void TheOverridesOfATreeNodeDecideItsStateAndWithoutThemItsOwnStateHolds()
        {
            ITV4TreeNode node = parameterNode(m_database.currentParameterTable.parameters.Values.OfType<CBaseParameter>().First(p => p.isWriteable).id);
            Assert.True(node.isItemWriteable);
            Assert.False(node.isItemLocked);

            // Writeable is forced to false. Locked gets the node's own state (false) in e.result
            // and inverts it. Readable's handler leaves e.result as it is, so the node's own true
            // holds.
            node.isItemWriteableOverrideEvent += (sender, e) => e.result = false;
            node.isItemLockedOverrideEvent += (sender, e) => e.result = !e.result;
            node.isItemReadableOverrideEvent += (sender, e) => { };

            Assert.False(node.isItemWriteable);
            Assert.True(node.isItemLocked);
            Assert.True(node.isItemReadable);
        }

        [Fact]
        public void IdsChangedOnSaveComeBackOnLoadAndTheValuesWithThem()
        {
            CBaseParameter parameter = m_database.getParameter(1);
            string strSaved = parameter.Value == "1" ? "0" : "1";
            parameter.Value = strSaved;
            // Every saved id is shifted by 1000, so parameter 1 is stored as "1001" and nothing is
            // stored as "1".
            m_manager.saveTroFileIDEvent += (sender, e) => e.id += 1000;
            string strFile = Path.Combine(m_strDirectory, "shifted.tro");
            m_manager.saveFileAs(strFile, m_database.currentTreeTable.rootNode);

            CTroFile file = new CTroFile();
            file.readFromFile(strFile);
            Assert.NotNull(file.parameterData.getByTroItem("1001"));
            Assert.Null(file.parameterData.getByTroItem("1"));

            parameter.Value = strSaved == "1" ? "0" : "1";
            // Without the shift back, item 1001 would not be found as parameter 1 and the value
            // would not be restored.
            m_manager.loadTroFileIDEvent += (sender, e) => e.id -= 1000;
            Assert.True(m_manager.loadFile(strFile, file, TTV4Action.Read));
            Assert.Equal(strSaved, parameter.Value);
        }

        [Fact]
        public void TheActionOfTheOperatingModeIsTheDatabasesWhileItRunsAndIsReportedOnEachChange()
        {
            List<TTV4Action> reported = new List<TTV4Action>();
            m_database.tv4ActionChangedEvent += (sender, e) => reported.Add(m_database.tv4Action);

            // The inner run asks for the action already running. Only the outer run's start
            // (Write) and end (None) are reported, two events rather than four.
            TTV4Action during = m_manager.operatingMode.run(TTV4Action.Write, () => m_manager.operatingMode.run(TTV4Action.Write, () => m_database.tv4Action));

            Assert.Equal(TTV4Action.Write, during);
            Assert.Equal(new[] { TTV4Action.Write, TTV4Action.None }, reported);
            Assert.Equal(TTV4Action.None, m_manager.operatingMode.getAction());
        }

        [Fact]
        public void ASelectionChangeIsReportedOnceAndARoundWithoutChangesRebuildsNothing()
        {
            int nSelectionChanges = 0;
            int nNothing = 0;
            m_manager.currentSelectedTreeNodesChangedEvent += (sender, e) => nSelectionChanges++;
            m_manager.rebuildNothingEvent += (sender, e) => nNothing++;

            m_manager.currentSelectedTreeNodes.Add(parameterNode(1));
            // Only this first round reports the selection. The two later rounds find no change and
            // each raise rebuildNothing, hence 1 and 2.
            m_manager.fireEvents();
            m_manager.fireEvents();
            m_manager.fireEvents(true);

            Assert.Equal(1, nSelectionChanges);
            Assert.Equal(2, nNothing);
        }
    }
}
