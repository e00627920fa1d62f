/*
 * Edits and saves a tree of test-control and test-instruction files, and feeds the same tests to a
 * test-execution view model. Loading registers each file in a dictionary of loaded files keyed by
 * path. BuildTestTree and BuildTree then turn the loader's hierarchy into TreeItem nodes whose
 * Data is a TestControlDataObject or TestInstructionDataObject. Adding, deleting and drag-and-drop
 * keep each control's ListTests in the same order as its tree children, and repeat the edit in
 * every other occurrence of a control loaded from a file used more than once. Saving runs on a
 * background task behind a splash window: the root is saved first, then the other items, and the
 * change flags are refreshed afterwards. Global and execution events are subscribed in the
 * constructor and must be released by calling Dispose.
 */
using Microsoft.Extensions.DependencyInjection;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Events;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Dialog;
using Path = System.IO.Path;
using RelayCommand = IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM.RelayCommand;
using static IXRIRIO.View4.AutoTestAddOnV2Lib.TestData.CTestControl;
using System.Collections.ObjectModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeView_MVVM_DragDrop.Models
{
    /// <summary>
    /// Central view model behind the tree view. It owns the invisible root item, the loaded-files
    /// dictionary, the commands and the search state. Most tree walks cast every node's Data
    /// straight to DataObjectBase, so every node below the root must carry such an object.
    /// </summary>
    public class MainViewModel : NotificationObject, IMainViewModel, IMainViewModelInitialize, IMainViewEditHelper, IDisposable
    {
        #region member variables

        /// <summary>
        /// Splash window created anew by each SaveTestProject call and shown on the UI thread. The
        /// background save task writes progress and errors to it through this field, and
        /// Zip_OnUpdate forwards zip messages to it while it is set.
        /// </summary>
        private Utilities.CSplashWnd m_dlg;
        /// <summary>
        /// Resource manager behind every localized string and control translation; GetString falls
        /// back to the key wrapped in question marks when it is null.
        /// </summary>
        private CWPFLanguageResourceManager m_rm;
        /// <summary>
        /// Database used by the loader in GetTestDataFromFile, by the static parameter cache and by
        /// both tree-ID lookups that decide whether instructions are invalid.
        /// </summary>
        private IBaseDatabase m_instDatabase;
        /// <summary>
        /// Execution side of the add-on. The constructor subscribes to its control unit's
        /// running-status event, and SyncRootTestsToTestExecution pushes freshly built execution
        /// containers into its view model.
        /// </summary>
        private IInstanceTestExecution m_instTestExecution;
        private IInstanceTestCreation m_instTestCreation;

        /// <summary>
        /// Loaded files keyed by full file path. Each value lists the test instances created from
        /// that file, so an entry with CountUsedFiles above 1 is a file that occurs several times
        /// in the tree (multi-use). Entries are added by AddFilesToDictionaryLoadedFiles, dropped
        /// by DeleteFilesFromDictionaryLoadedFiles once unused, and re-keyed by RenameFile.
        /// </summary>
        private Dictionary<string, TestData.CTestLoader.ItemLoadedFiles> m_dicLoadedTestFiles = new Dictionary<string, TestData.CTestLoader.ItemLoadedFiles>();

        /// <summary>
        /// Invisible root item; its Items are the top-level tests exposed as Tree, and it is the
        /// starting point of every whole-tree search.
        /// </summary>
        private RootTreeItem m_rootTreeItem = new RootTreeItem();
        /// <summary>
        /// Reader for the special-parameter configuration. The constructor creates it once, and
        /// HandleSpecialParameterName uses it to translate parameter names.
        /// </summary>
        private CDragDropFolderManager m_dragDropFolderManager;
        /// <summary>
        /// Current search result set. DoSearch replaces it under m_oLock, and
        /// ExecuteDoSearchCommand steps through it under the same lock.
        /// </summary>
        private SearchInstance m_SearchInstance;
        /// <summary>
        /// Static, so every view model instance shares one snapshot. UpdateInvalidTreeNodeState
        /// rebuilds it before any cached searchForTreeID lookup is made.
        /// </summary>
        private static DatabaseParameterCache m_paraCache = new DatabaseParameterCache();
        /// <summary>
        /// Holds the matches for one search text and a cursor that cycles through them on each
        /// press of the search command.
        /// </summary>
        public class SearchInstance
        {
            public string SearchText { get; internal set; }
            public int Position { get; internal set; }
            public bool m_bReachedEnd { get; internal set; }
            public List<TreeItem> ListSearchResult { get; internal set; }
            /// <summary>
            /// Returns the match at Position, then advances. With 3 matches the calls return items
            /// 0, 1, 2, then item 2 again (the first time only sets m_bReachedEnd), then wrap to 0.
            /// So the last match is shown twice before the cycle restarts.
            /// </summary>
            public (TreeItem, string) GetItem()
            {
                TreeItem ti = null;
                // DoSearch sets Position to -1 when nothing matched; then no item is returned,
                // only the search text.
                if (Position >= 0)
                {
                    ti = ListSearchResult[Position];
                    // At the last match the first visit only marks the end, and the next visit
                    // resets Position to 0 and clears the mark.
                    if (Position == ListSearchResult.Count - 1)
                    {
                        if (m_bReachedEnd)
                        {
                            Position = 0;
                            m_bReachedEnd = false;
                        }
                        else
                        {
                            m_bReachedEnd = true;
                        }
                    }
                    else if (Position + 1 < ListSearchResult.Count)
                    {
                        Position++;
                    }
                }
                return (ti, SearchText);
            }
        }

        /// <summary>
        /// Snapshot of the parameter nodes in the database's current tree table, stored as two
        /// read-only dictionaries so that later snapshots can be compared against it.
        /// </summary>
        public class DatabaseParameterCache
        {
            /// <summary>
            /// Maps a node's treeItemParameter id to the ids of all parameter nodes that carry it;
            /// one parameter id can belong to several nodes.
            /// </summary>
            ReadOnlyDictionary<int, List<int>> m_roDicParameter;
            /// <summary>
            /// Set of ids taken from the nodes' treeItemParameters collections, stored as id mapped
            /// to itself.
            /// </summary>
            ReadOnlyDictionary<int, int> m_roDicParameters;

            /// <summary>
            /// Builds both dictionaries from scratch. A null database leaves the previous snapshot
            /// in place; before the first successful call, both properties return null.
            /// </summary>
            public void Init(IBaseDatabase a_dataBase)
            {
                if (a_dataBase != null)
                {
                    Dictionary<int, List<int>> dic1 = new Dictionary<int, List<int>>();
                    Dictionary<int, int> dic2 = new Dictionary<int, int>();
                    // Only nodes of type cParameter contribute; all other tree nodes are ignored.
                    foreach (var node in a_dataBase.currentTreeTable.nodeList)
                    {
                        if (node.treeItemType == TTreeItemTypes.cParameter)
                        {
                            // A node id is stored once per parameter id, so each list holds
                            // distinct node ids in table order.
                            if (!dic1.ContainsKey(node.treeItemParameter.id))
                            {
                                dic1.Add(node.treeItemParameter.id, new List<int>() { node.id });
                            }
                            else if (!dic1[node.treeItemParameter.id].Contains(node.id))
                            {
                                dic1[node.treeItemParameter.id].Add(node.id);
                            }
                            // Ids from the treeItemParameters collection are collected the same
                            // way; a repeated id is stored once.
                            if (node.treeItemParameters != null)
                            {
                                foreach (var para in node.treeItemParameters)
                                {
                                    if (!dic2.ContainsKey(para.id))
                                    {
                                        dic2.Add(para.id, para.id);
                                    }
                                }
                            }
                        }
                    }
                    // New dictionary objects are created on each call, so the references that
                    // InitAndCheck captured beforehand still hold the old snapshot.
                    m_roDicParameter = new ReadOnlyDictionary<int, List<int>>(dic1);
                    m_roDicParameters = new ReadOnlyDictionary<int, int>(dic2);
                }
            }

            /// <summary>
            /// Rebuilds the cache and reports whether anything changed. It returns 1 when the new
            /// snapshot matches the previous one, or when there was no previous one. Otherwise a
            /// negative code names the first failed comparison: -1 counts differ, -2 parameter id
            /// missing, -3 node-list length differs, -4 node id missing, -6 id missing in the
            /// second set. The only caller traces the code.
            /// </summary>
            public int InitAndCheck(IBaseDatabase a_dataBase)
            {
                // The previous snapshot is captured before Init replaces the fields.
                var roDic1 = m_roDicParameter;
                var roDic2 = m_roDicParameters;

                Init(a_dataBase);

                // On the first call nothing exists to compare against, so the result is 1.
                if (roDic1 != null && roDic2 != null)
                {
                    // Example: 10 parameter ids before and 11 now returns -1 before any key is
                    // inspected.
                    if (roDic1.Count != m_roDicParameter.Count || roDic2.Count != m_roDicParameters.Count)
                    {
                        return -1;
                    }
                    foreach (KeyValuePair<int, List<int>> kv in m_roDicParameter)
                    {
                        if (!roDic1.ContainsKey(kv.Key))
                        {
                            return -2;
                        }
                        var l1 = roDic1[kv.Key];
                        var l2 = m_roDicParameter[kv.Key];
                        if (l2.Count != l1.Count)
                        {
                            return -3;
                        }
                        // Only membership is checked, so a list whose node ids merely changed
                        // order still counts as equal.
                        foreach (var i in l2)
                        {
                            if (!l1.Contains(i))
                            {
                                return -4;
                            }
                        }
                    }
                    if (roDic2.Count != m_roDicParameters.Count)
                    {
                        return -5;
                    }
                    foreach (KeyValuePair<int, int> kv in m_roDicParameters)
                    {
                        if (!roDic2.ContainsKey(kv.Key))
                        {
                            return -6;
                        }
                        if (roDic2[kv.Key] != kv.Value)
                        {
                            return -7;
                        }
                    }
                }
                return 1;
            }

            /// <summary>
            /// Lookup used by searchForTreeID with the cache: parameter id to node ids.
            /// </summary>
            public ReadOnlyDictionary<int, List<int>> Parameter { get { return m_roDicParameter; } }
            public ReadOnlyDictionary<int, int> Parameters { get { return m_roDicParameters; } }
        }
        /// <summary>
        /// Read-only view over one execution running status. NotRunning, Finished and Cancelled
        /// count as idle; every other status counts as running.
        /// </summary>
        public class CExecutionStatus
        {
            private EControlUnitRunningStatus m_RS;
            public CExecutionStatus(EControlUnitRunningStatus a_value)
            {
                m_RS = a_value;
            }

            public bool NoTestRunning
            {
                get
                {
                    switch (m_RS)
                    {
                        case EControlUnitRunningStatus.NotRunning:      { return true; }
                        case EControlUnitRunningStatus.Finished:        { return true; }
                        case EControlUnitRunningStatus.Cancelled:       { return true; }
                        default:                                        { return false; }
                    }
                }
            }
            /// <summary>
            /// Negation of NoTestRunning, so any status outside the three idle ones reports true.
            /// </summary>
            public bool TestRunning { get { return !NoTestRunning; } }

            public EControlUnitRunningStatus Value { get { return m_RS; } }
        }

        private class FileAccessResult
        {
            public bool CanWrite { get; set; }
            public string FilePath { get; set; }
            public string ErrorMessage { get; set; }

            public FileAccessResult(bool canWrite, string filePath, string errorMessage = null)
            {
                CanWrite = canWrite;
                FilePath = filePath;
                ErrorMessage = errorMessage;
            }
        }

        /// <summary>
        /// Bit flags that are combined with | and tested with &amp; in DoUpdate and UpdateTreeNode.
        /// InvalidFlag | ChangeFlag is 3; All is 255, so it contains every defined bit.
        /// </summary>
        public enum UpdateFlags : int
        {
            None = 0,
            InvalidFlag = 1,
            ChangeFlag = 2,
            Caption = 4,
            All = 255,
        }

        /// <summary>
        /// Last search text. Setting SearchText stores it here and schedules DoSearch.
        /// </summary>
        private string m_strSearchText = "";
        /// <summary>
        /// Counter for debounced updates, kept as a decimal string. DoUpdate increments it and
        /// hands the new string to the debouncer as its key.
        /// </summary>
        private string m_strChanges = "0";
        /// <summary>
        /// Guards m_SearchInstance, which DoSearch writes and ExecuteDoSearchCommand reads.
        /// </summary>
        private object m_oLock = new object();

        /// <summary>
        /// Data object of the first top-level item, or null when the tree is empty.
        /// </summary>
        public DataObjectBase GetRoot { get { return m_rootTreeItem != null && m_rootTreeItem.Items.Count > 0 ? m_rootTreeItem.Items[0].Data as DataObjectBase : null; } }
        /// <summary>
        /// Forwards to the control unit of the execution instance passed to the constructor.
        /// </summary>
        public CTestExecutionControlUnit TestExecutionControlUnit { get { return m_instTestExecution.ExecutionControlUnit; } }
        public DragDropController DragDropControllerTV1 { get; set; }
        /// <summary>
        /// Children of the invisible root. The list object is never replaced, so UpdateTree only
        /// raises a change notification for it.
        /// </summary>
        public TreeItemList Tree
        {
            get
            {
                return m_rootTreeItem != null ? m_rootTreeItem.Items : null;
            }
        }
        /// <summary>
        /// Raises PropertyChanged for Tree so bindings re-read it; SyncRootTestsToTestExecution
        /// calls it when the set of root tests has changed.
        /// </summary>
        public void UpdateTree()
        {
            OnPropertyChanged("Tree");
        }

        /// <summary>
        /// Working copies of the top-level tests in tree order. They are not cloned, unlike
        /// GetWorkingCopyTree.
        /// </summary>
        public List<CTestBase> RootTests { get { return Tree.Select(t=>((DataObjectBase)t.Data).WorkingCopy).ToList(); } }
        public CWPFLanguageResourceManager RM { get { return m_rm; } }

        /// <summary>
        /// Layout state chosen in OnSelectedTreeNode from the type of the selected test.
        /// </summary>
        AutoTestAddOnV2Window.StateLayout m_State = AutoTestAddOnV2Window.StateLayout.Undef;
        /// <summary>
        /// Latest execution status. It starts as NotRunning and is replaced, not modified, whenever
        /// the control unit reports a change.
        /// </summary>
        private CExecutionStatus m_RunningStatus = new CExecutionStatus(EControlUnitRunningStatus.NotRunning);
        #endregion

        #region Construction

        /// <summary>
        /// Stores the dependencies and subscribes three events that Dispose later releases. It then
        /// builds the relay commands, whose can-execute checks read the Can* flags, loads the
        /// special-parameter config and wires the drag-and-drop callbacks.
        /// </summary>
        public MainViewModel(IBaseDatabase a_instDatabase, IInstanceTestExecution a_instTestExecution, IInstanceTestCreation a_instTestCreation, CWPFLanguageResourceManager a_rm, string a_title)
        {
            m_instDatabase = a_instDatabase;
            m_instTestExecution = a_instTestExecution;
            m_instTestCreation = a_instTestCreation;
            m_rm = a_rm;
            WindowTitle = a_title;

            CGlobalEventsProvider.Instance.SelectEditTest += GlobalEventsProvider_SelectEditTest;
            // The execution instance and its control unit must exist here; the subscription
            // dereferences both.
            m_instTestExecution.ExecutionControlUnit.FlagRunningStatusChanged += OnFlagRunningStatusChanged;
            CGlobalEventsProvider.Instance.MessageBoxDataChanged += Instance_MessageBoxDataChanged;

            DoSaveCommand = new RelayCommand(ExecuteDoSaveCommand, CanExecuteDoSaveCommand);
            DoRemoveAllCommand = new RelayCommand(ExecuteRemoveAllCommand, CanExecuteRemoveAllCommand);
            DoOptionCommand = new RelayCommand(ExecuteDoOptionCommand, CanExecuteDoOptionCommand);
            DoHelpCommand = new RelayCommand(ExecuteDoHelpCommand, CanExecuteDoHelpCommand);
            DoSearchCommand = new RelayCommand(ExecuteDoSearchCommand, CanExecuteDoSearchCommand);

            // Save stays disabled until UpdateTreeNode finds a changed data object.
            CanSaveCommand = false;
            // CanExecuteRemoveAllCommand reads this flag negated, so false enables remove-all
            // whenever the tree has items.
            CanRemoveAllCommand = false;
            CanOptionCommand = true;
            CanHelpCommand = true;

            // Loads the special-parameter configuration before HandleSpecialParameterName can be
            // called.
            InitDragDropFolderManagerForSpecialParameters();

            // Drag-and-drop controller for the first tree view. CanDragTV1 decides which nodes may
            // start a drag, CanDropTV1 returns the effect while hovering, and DropTV1 changes the
            // tree and the data.
            DragDropControllerTV1 = new DragDropController()
            {
                CanDrag = CanDragTV1,
                CanDrop = CanDropTV1,
                Drop = DropTV1
            };
        }

        /// <summary>
        /// Appends message-box data to the matching parameter of the edited test. The sender must
        /// be a CWritingParameter. Its test is found by the instruction header's IdentTest guid,
        /// and its parameter by id in the start or configuration list. Any step that finds nothing
        /// ends the handler silently.
        /// </summary>
        private void Instance_MessageBoxDataChanged(object sender, CMessageBoxModelData e)
        {
            CWritingParameter parameter = sender as CWritingParameter;
            if (parameter == null)
            {
                return;
            }
            // FindTestByGuid returns the working copy, so the data is added to the working copy,
            // not to the original.
            CTestInstruction testInstruction = FindTestByGuid(parameter.TestInstruction.Header.IdentTest) as CTestInstruction;
            if (testInstruction == null)
            {
                return;
            }
            // Start parameters are checked first; a sender of any other parameter type reaches
            // only the configuration branch, and otherwise nothing happens.
            if (parameter is TestCreation.DataModel.CStartParameterItem)
            {
                var editParameter = testInstruction.OListStartParam.FirstOrDefault(p => p.id == parameter.id) as TestCreation.DataModel.CStartParameterItem;
                if (editParameter == null)
                {
                    return;
                }
                // Dispatcher.Invoke runs the addition on the UI thread and blocks the raising
                // thread until it is done.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    editParameter.MessageBoxLanguageData.Add(e);
                }));
                return;
            }
            if (parameter is TestCreation.DataModel.CConfigurationParameterItem)
            {
                var editParameter = testInstruction.OListConfigureParam.FirstOrDefault(p => p.id == parameter.id) as TestCreation.DataModel.CConfigurationParameterItem;
                if (editParameter == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    editParameter.MessageBoxLanguageData.Add(e);
                }));
            }
        }

        /// <summary>
        /// Releases the three handlers from the constructor. Until this runs, the global provider
        /// and the control unit hold references to this view model through their events.
        /// </summary>
        public void Dispose()
        {
            m_instTestExecution.ExecutionControlUnit.FlagRunningStatusChanged -= OnFlagRunningStatusChanged;
            CGlobalEventsProvider.Instance.SelectEditTest -= GlobalEventsProvider_SelectEditTest;
            CGlobalEventsProvider.Instance.MessageBoxDataChanged -= Instance_MessageBoxDataChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns deep clones of all top-level tests, detached from the tree. Each root's working
        /// copy is cloned, then UpdateListTests walks its tree children. Each child clone replaces
        /// the child of the matching ListTests entry, gets the cloned parent as its new root, and
        /// is processed recursively.
        /// </summary>
        public List<CTestBase> GetWorkingCopyTree()
        {
            var list = new List<CTestBase>(Tree.Count);
            foreach (var treeItem in m_rootTreeItem.Items)
            {
                var workingCopy = (CTestBase)((DataObjectBase)treeItem.Data).WorkingCopy.Clone();
                UpdateListTests(treeItem, workingCopy);
                list.Add(workingCopy);
            }
            return list;

            void UpdateListTests(TreeItem treeItem, CTestBase workingCopy)
            {
                // Only controls have child lists, so recursion stops at instructions.
                if (workingCopy is not CTestControl wc)
                {
                    return;
                }

                foreach (var child in treeItem.Items)
                {
                    CTestBase clonedTestBase = (CTestBase)((DataObjectBase)child.Data).WorkingCopy.Clone();
                    // The entry is matched by the child's Identification; a tree child with no
                    // matching entry is left out of the cloned structure.
                    var counterpart = wc.ListTests.FirstOrDefault(t => t.Child.Identification == clonedTestBase.Identification);
                    if (counterpart != null)
                    {
                        counterpart.SetChildTest(clonedTestBase);
                        counterpart.SetNewRoot(wc);
                        UpdateListTests(child, clonedTestBase);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the whole project (null list) or only the given items. A full save first collects
        /// outdated files for a zip backup. The work runs on a background task that signals mre
        /// when finished, while this method awaits mre with a timeout. The finally block always
        /// restores the GC mode, closes the splash window, traces the timings and sends SetFocus.
        /// </summary>
        public async Task SaveTestProject(List<TreeItem>? a_listSavedTests = null)
        {
            // Collects named time spans: SetTimer starts a span and BuildTimeSpan closes it.
            // Single and Average spans are traced separately in the finally block.
            IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.Statistics timeStat = new AutoTestAddOnV2Lib.Utilities.CTimeHelper.Statistics("SaveTestProject", true);
            timeStat.SetTimer("_OverAll");
            // Set by the background task as its last step. The await below and the check in the
            // finally block both rely on it.
            System.Threading.ManualResetEvent mre = new System.Threading.ManualResetEvent(false);
            Trace.WriteLine($"= Start SaveTestProject ====");

            timeStat.SetTimer("_Outdated");
            Dictionary<string, List<string>> tabOutdatedFiles = new Dictionary<string, List<string>>();
            // Only a full save backs up outdated files; for a partial save the dictionary stays
            // empty, so no zip is written.
            if (a_listSavedTests == null)
            {
                tabOutdatedFiles = EnumerateAllTestOutdatedTestFiles();
            }
            timeStat.BuildTimeSpan(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_Outdated", "");

            // Created and shown on the calling UI thread; the background task then writes text and
            // progress to it.
            m_dlg = new Utilities.CSplashWnd($"{m_rm.getString("strSplashWnd_TitleSave")}", true, true);
            m_rm.translateControl(m_dlg);
            m_dlg.Show();
            // Captured before the try block so the finally block can restore it in every case.
            GCLatencyMode oldMode = GCSettings.LatencyMode;

            try
            {
                // LowLatency asks the runtime to avoid blocking full collections while the save
                // runs.
                GCSettings.LatencyMode = GCLatencyMode.LowLatency;

                List<TreeItem>? listTI = null;
                timeStat.SetTimer("_Find_DataObjectBase");
                listTI = null;
                if (a_listSavedTests == null)
                {
                    // All items whose Data is a DataObjectBase. The first element is treated as
                    // the root below, so the order this search returns matters.
                    listTI = m_rootTreeItem.FindAllTreeItemTypOf(typeof(DataObjectBase));
                }
                else
                {
                    listTI = a_listSavedTests;
                }
                timeStat.BuildTimeSpan(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_Find_DataObjectBase", "");
                // Allows 200 ms per item with a 60 s floor: 100 items give 20000 ms, raised to
                // 60000; 500 items give 100000 ms.
                int iTimeOutMs = listTI.Count * 200;
                if (iTimeOutMs < 60000)
                {
                    iTimeOutMs = 60000;
                }
                System.Diagnostics.Trace.WriteLine($"SaveTestProject(): Timeout for {listTI.Count} files to save is {iTimeOutMs} ms");
                // Not awaited directly; completion is reported only by setting mre.
                _ = Task.Run(() =>
                {
                    List<string> listErrorMessages = new List<string>();
                    m_dlg.WriteText(m_rm.getString("strSplashWnd_Msg1"));
                    timeStat.SetTimer("_Prep");
                    // Do a consistency check to justify whether or not the database will try to create a new tcr with an already existing name.
                    // If that would be the case, an exception will occur and the whole save process will abort before any file is saved or a single tcr is created.
                    try
                    {
                        // Checks every control before anything is written. Its working ListTests
                        // must have as many entries as the underlying Ref.ListTests, and every
                        // child's KeyNameTestFile must be a key of Ref.DicTestFiles. Each mismatch
                        // adds one message.
                        foreach (var kv in listTI)
                        {
                            TestControlDataObject? parentTCDO = kv.Data as TestControlDataObject;
                            if (parentTCDO != null)
                            {
                                //Consistency check: CTestControlDataObject.ListTests <==> Citem<TestControllData>.ListTests
                                if (parentTCDO.Data.ListTests.Value.Count == parentTCDO.Data.Ref.ListTests.Count)
                                {
                                    //Consistency check: CTestControlDataObject.ListTests <==> CTestControl<\Testfiles_Child>
                                    foreach (CTestControl.CWrapperItemTest childWIT in parentTCDO.Data.ListTests.Value)
                                    {
                                        if (!parentTCDO.Data.Ref.DicTestFiles.ContainsKey(childWIT.Ref.KeyNameTestFile))
                                        {
                                            listErrorMessages.Add($"{parentTCDO.Caption}: {childWIT.Ref.KeyNameTestFile} fails");
                                        }
                                    }
                                }
                                else
                                {
                                    listErrorMessages.Add($"{parentTCDO.Caption}: {parentTCDO.Data.ToString()} => ListTests != ListTestOrig");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception during the check is only reported; the messages gathered so
                        // far still decide whether saving starts.
                        m_dlg.WriteText(m_rm.getString("strSplashWnd_SaveDataFails") + ex.Message);
                    }
                    timeStat.BuildTimeSpan(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_Prep", "");
                    // A single consistency message blocks the whole save; the else branch writes
                    // all messages to the splash window.
                    if (listTI != null && listErrorMessages.Count == 0)
                    {
                        try
                        {
                            //Backup outdated files
                            timeStat.SetTimer("_Zip");
                            // The outdated-file list is null when its enumeration failed, and then
                            // no backup is made.
                            if (tabOutdatedFiles != null && tabOutdatedFiles.Count > 0)
                            {
                                ZipAddOnV2 zip = new ZipAddOnV2();
                                // Zip progress messages are forwarded to the splash window through
                                // Zip_OnUpdate.
                                zip.OnUpdate += Zip_OnUpdate;
                                zip.SaveOutdatedFiles(tabOutdatedFiles, "AutotestAddOnV2");
                            }
                            timeStat.BuildTimeSpan(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_Zip", "");
                            if (listTI.Count > 0)
                            {
                                timeStat.SetTimer("_Enumerate");
                                Dictionary<string, bool> dicIsEqual = new Dictionary<string, bool>();
                                foreach (KeyValuePair<string, TestData.CTestLoader.ItemLoadedFiles> loadedFiles in m_dicLoadedTestFiles)
                                {
                                    int iIsEqual = loadedFiles.Value.IsOriginalAndWorkingEqual();
                                    if (iIsEqual >= 0)
                                    {
                                        if (iIsEqual > 0)
                                        {
                                            dicIsEqual.Add(loadedFiles.Key, false);

                                        }
                                    }
                                }
                                timeStat.BuildTimeSpan(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_Enumerate", "");
                                Dictionary<string, int> dicFileIds = new Dictionary<string, int>();
                                m_dlg.WriteText(m_rm.getString("strSplashWnd_SaveData"));
                                timeStat.SetTimer("_Root");
                                // The first item is handled as the root. In a partial save it is
                                // saved and removed only if its IsRoot flag is set; otherwise it
                                // remains in the list and is saved like any other item below.
                                var root = listTI[0].Data as DataObjectBase;
                                if (a_listSavedTests != null)
                                {
                                    if (root.IsRoot)
                                    {
                                        // The last argument marks the root save. The fourth tells
                                        // whether content must be written (changed or outdated).
                                        // dicFileIds is shared by all calls of one save, so later
                                        // saves see the ids recorded by earlier ones. ConfirmData
                                        // runs only when the call reports that it wrote.
                                        if (root.DataBase.SaveDataInstance(dicFileIds, root.IdentTestExt, null, root.IsChanged || root.DataRoot.Header.IsOutdated, true))
                                        {
                                            root.ConfirmData();
                                        }
                                        listTI.RemoveAt(0);
                                    }
                                }
                                else
                                {
                                    if (root.DataBase.SaveDataInstance(dicFileIds, root.IdentTestExt, null, root.IsChanged || root.DataRoot.Header.IsOutdated, true))
                                    {
                                        root.ConfirmData();
                                    }
                                    listTI.RemoveAt(0);
                                }
                                timeStat.BuildTimeSpan(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_Root", "");
                                uint iSaved = 0;
                                // Items are saved in the order returned by the tree search, after
                                // the root.
                                foreach (TreeItem ti in listTI)
                                {
                                    // Once the user terminates the splash window, the remaining
                                    // items are skipped, although the loop still iterates to the
                                    // end.
                                    if (!m_dlg.isTerminated)
                                    {
                                        iSaved++;
                                        // Progress fraction: with 40 remaining items, the 10th
                                        // item shows 0.25.
                                        m_dlg.SetProgress((double)iSaved / (double)listTI.Count);
                                        DateTime dt;
                                        DataObjectBase childDOB = ti.Data as DataObjectBase;

                                        dt = DateTime.Now;
                                        CTestControl.CWrapperTestControl? parentWTC = null;
                                        // The parent control's wrapper is passed to the save; it
                                        // stays null for an item whose parent holds no control
                                        // data.
                                        if (ti.Parent != null)
                                        {
                                            var tcdo = ti.Parent.Data as TestControlDataObject;
                                            if (tcdo != null && tcdo.Data != null)
                                            {
                                                parentWTC = tcdo.Data;
                                            }
                                        }
                                        timeStat.BuildTimeSpan(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Average, childDOB.IdentTestExt, "GetRefParent", DateTime.Now - dt);
                                        dt = DateTime.Now;
                                        // An outdated root forces every child to be written as
                                        // well, even children that are unchanged and not outdated
                                        // themselves.
                                        bool bWritten = childDOB.DataBase.SaveDataInstance(dicFileIds, childDOB.IdentTestExt, parentWTC, childDOB.IsChanged || childDOB.DataRoot.Header.IsOutdated || root.DataRoot.Header.IsOutdated, false);
                                        timeStat.BuildTimeSpan(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Average, childDOB.IdentTestExt, "Save", DateTime.Now - dt);
                                        dt = DateTime.Now;
                                        // A failing ConfirmData skips only that item; the message
                                        // goes to the splash window and the loop continues.
                                        try
                                        {
                                            if (bWritten)
                                            {
                                                childDOB.ConfirmData();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            m_dlg.WriteText(m_rm.getString("strSplashWnd_SaveDataFailsSkipping") + ex.Message);
                                        }
                                        timeStat.BuildTimeSpan(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Average, childDOB.IdentTestExt, "Confirm", DateTime.Now - dt);
                                    }
                                }
                                timeStat.SetTimer("_Update");
                                // Schedules a debounced refresh of the change flags on the UI
                                // thread.
                                Update(UpdateFlags.ChangeFlag);
                                timeStat.BuildTimeSpan(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_Update", "");
                            }
                        }
                        catch (Exception ex)
                        {
                            m_dlg.WriteText("Save data fails: " + ex.Message);
                        }
                    }
                    else
                    {
                        foreach (var str in listErrorMessages)
                        {
                            m_dlg.WriteText(str);
                        }
                        m_dlg.WriteText(m_rm.getString("strSplashWnd_SaveDataFailed"));
                    }
                    timeStat.SetTimer("_UpdateTreeNode");
                    // Synchronous Invoke: the task waits until the UI thread has refreshed all
                    // flags before signalling mre. The UI side awaits asynchronously, so the UI
                    // thread is free to run this.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        UpdateTreeNode(UpdateFlags.All);
                    });
                    timeStat.BuildTimeSpan(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_UpdateTreeNode", "");
                    timeStat.BuildTimeSpan(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_OverAll", "");
                    mre.Set();
                });
                try
                {
                    // The token cancels the wait after iTimeOutMs. Any exception from the wait,
                    // including one caused by cancellation, is swallowed so the remaining steps
                    // still run.
                    var cts = new System.Threading.CancellationTokenSource();
                    cts.CancelAfter(iTimeOutMs);
                    await IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.AsyncWait.WaitOneAsync(mre, -1, cts.Token);
                }
                catch
                {
                }
                Trace.WriteLine($"= End SaveTestProject ====");
                // wait some wall clock time before terminating the window
                await Task.Delay(100);
            }
            finally
            {
                // The GC mode is restored before the delays and the closing of the splash window.
                GCSettings.LatencyMode = oldMode;
                await Task.Delay(200);
                m_dlg.Terminate();
                // m_dlg is cleared only if the task has finished. A task that is still running
                // reads the field for each WriteText call, and clearing it early would make those
                // calls fail.
                if (mre.WaitOne(0))
                {
                    m_dlg = null;
                }
                await Task.Delay(300);
                Trace.WriteLine(timeStat.GetAllSpanInMS(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single));
                Trace.WriteLine(timeStat.GetAllSpanInMS(IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Average));
                // Sends SetFocus through OnSendCommand after every save, whether it succeeded or
                // not.
                DoSendCommand(IProcessCommand.tagCommand.SetFocus);
            }
        }

        /// <summary>
        /// Synchronous save without a splash window, backup, progress or flag refresh. It runs the
        /// same consistency check, saves the first item as root and then the rest, and returns the
        /// error messages. An empty list means the save succeeded.
        /// </summary>
        public List<string> SaveTestProjectV2()
        {
            List<string> listSaveError = new List<string>();
            List<TreeItem>? listTI = null;
            try
            {
                // Unlike SaveTestProject, this always saves the full tree, and the first found
                // item is always handled as the root.
                listTI = m_rootTreeItem.FindAllTreeItemTypOf(typeof(DataObjectBase));
                foreach (var kv in listTI)
                {
                    TestControlDataObject? parentTCDO = kv.Data as TestControlDataObject;
                    if (parentTCDO != null)
                    {
                        //Consistency check: CTestControlDataObject.ListTests <==> Citem<TestControllData>.ListTests
                        if (parentTCDO.Data.ListTests.Value.Count == parentTCDO.Data.Ref.ListTests.Count)
                        {
                            //Consistency check: CTestControlDataObject.ListTests <==> CTestControl<\Testfiles_Child>
                            foreach (CTestControl.CWrapperItemTest childWIT in parentTCDO.Data.ListTests.Value)
                            {
                                if (!parentTCDO.Data.Ref.DicTestFiles.ContainsKey(childWIT.Ref.KeyNameTestFile))
                                {
                                    listSaveError.Add($"{parentTCDO.Caption}: {childWIT.Ref.KeyNameTestFile} fails");
                                }
                            }
                        }
                        else
                        {
                            listSaveError.Add($"{parentTCDO.Caption}: {parentTCDO.Data.ToString()} => ListTests != ListTestOrig");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            if (listTI != null && listSaveError.Count == 0)
            {
                try
                {
                    if (listTI.Count > 0)
                    {
                        Dictionary<string, bool> dicIsEqual = new Dictionary<string, bool>();
                        foreach (KeyValuePair<string, TestData.CTestLoader.ItemLoadedFiles> loadedFiles in m_dicLoadedTestFiles)
                        {
                            var equal = loadedFiles.Value.IsOriginalAndWorkingEqual();
                            if (equal >= 0)
                            {
                                if (equal > 0)
                                {
                                    dicIsEqual.Add(loadedFiles.Key, false);

                                }
                            }
                        }
                        Dictionary<string, int> dicFileIds = new Dictionary<string, int>();
                        var root = listTI[0].Data as DataObjectBase;
                        if (root.DataBase.SaveDataInstance(dicFileIds, root.IdentTestExt, null, root.IsChanged || root.DataRoot.Header.IsOutdated, true))
                        {
                            root.ConfirmData();
                        }
                        listTI.RemoveAt(0);
                        uint iSaved = 0;
                        foreach (TreeItem ti in listTI)
                        {
                            iSaved++;
                            DataObjectBase childDOB = ti.Data as DataObjectBase;
                            CTestControl.CWrapperTestControl? parentWTC = null;
                            if (ti.Parent != null)
                            {
                                var tcdo = ti.Parent.Data as TestControlDataObject;
                                if (tcdo != null && tcdo.Data != null)
                                {
                                    parentWTC = tcdo.Data;
                                }
                            }
                            // The same rewrite rule as in SaveTestProject applies: changed,
                            // outdated, or root outdated.
                            bool bWritten = childDOB.DataBase.SaveDataInstance(dicFileIds, childDOB.IdentTestExt, parentWTC, childDOB.IsChanged || childDOB.DataRoot.Header.IsOutdated || root.DataRoot.Header.IsOutdated, false);
                            try
                            {
                                if (bWritten)
                                {
                                    childDOB.ConfirmData();
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception during saving ends the loop; its message is the only entry
                    // returned for that failure.
                    listSaveError.Add(ex.Message);
                }
            }
            // Blocks the calling thread for a fixed 250 ms after the save.
            Thread.Sleep(250); //force saving
            return listSaveError;
        }

        /// <summary>
        /// Depth-first search that stops at the first data object whose CheckChanged returns true.
        /// A null list means the whole tree; an empty or missing tree returns false.
        /// </summary>
        public bool AnyTestHasChanges(TreeItemList a_list = null)
        {
            if (Tree != null)
            {
                if (a_list == null)
                {
                    a_list = Tree;
                }
                foreach (var child in a_list)
                {
                    if (((DataObjectBase)child.Data).CheckChanged())
                    {
                        return true;
                    }
                    if (AnyTestHasChanges(child.Items))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion Events

        #region ICommandd

        public ActionCommand ExpandAllCommand
        {
            get; set;
        }

        public ActionCommand CollapseAllCommand
        {
            get; set;
        }

        public ActionCommand OpenAppXamlCommand
        {
            get; set;
        }
        public ActionCommand DoIt1Command
        {
            get; set;
        }

        #endregion commands

        #region ICommand_Savedata

        /// <summary>
        /// Built in the constructor; each one's can-execute check reads a Can* flag.
        /// </summary>
        public ICommand DoSaveCommand { get; set; }
        public ICommand DoRemoveAllCommand { get; set; }
        public ICommand DoOptionCommand { get; set; }
        public ICommand DoSearchCommand { get; set; }
        public ICommand DoHelpCommand { get; set; }

        #endregion

        /// <summary>
        /// Setting the text schedules DoSearch on the dispatcher. The callback reads the field when
        /// it runs, so several quick sets each run a search, all with the latest text. No
        /// PropertyChanged is raised.
        /// </summary>
        public string SearchText
        {
            get
            {
                return m_strSearchText;
            }
            set
            {
                m_strSearchText = value;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DoSearch(m_strSearchText);
                }));
            }
        }

        /// <summary>
        /// Convenience wrapper so callers can trigger a search through a method.
        /// </summary>
        public void SetSearchText(string str)
        {
            SearchText = str;
        }

        /// <summary>
        /// Works only on top-level items; an item that is not a direct child of the root changes
        /// nothing. With a_WriteExpandProperty false, the current expansion state is kept.
        /// </summary>
        public void SelectRootTreeNodeFrom(TreeItem a_ti, bool a_Expanded, bool a_WriteExpandProperty = true)
        {
            if (m_rootTreeItem.Items.Count > 0)
            {
                var iPos = m_rootTreeItem.Items.IndexOf(a_ti);
                if (iPos >= 0)
                {
                    if (a_WriteExpandProperty)
                    {
                        m_rootTreeItem.Items[iPos].IsExpanded = a_Expanded;
                    }
                    m_rootTreeItem.Items[iPos].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Replaces the global options and raises OnChangeOptions; nothing is written to disk here.
        /// </summary>
        public void SetOptions(Config a_options)
        {
            AppHelper.SETTINGS.DATA.Option = a_options;

            OnChangeOptions?.Invoke();
        }

        /// <summary>
        /// Only raises OnChangeLanguage; translating is left to the subscribers.
        /// </summary>
        public void SetLanguage(string a_strLanguage)
        {
            OnChangeLanguage?.Invoke(a_strLanguage);
        }

        /// <summary>
        /// The object must be in the tree. A top-level object's parent is the invisible root, whose
        /// data is not a DataObjectBase, so the result is null.
        /// </summary>
        public DataObjectBase GetParentFrom(DataObjectBase a_dob)
        {
            var ti = FindKeyObject(a_dob, Tree, false);
            return ti.Parent == null ? null : ti.Parent.Data as DataObjectBase;
        }

        /// <summary>
        /// Index of a_dob among the tree children of the given control. It is -1 when the parent is
        /// not a control, is not in the tree, or has no such child, because IndexOf(null) returns
        /// -1.
        /// </summary>
        public int GetIndexDataObjectInParent(DataObjectBase a_dobParent, DataObjectBase a_dob)
        {
            TestControlDataObject? parent = a_dobParent as TestControlDataObject;
            if (parent != null)
            {
                var ti1 = FindKeyObject(parent, Tree, false);
                if (ti1 != null)
                {
                    var ti2 = ti1.Items.FirstOrDefault(x => x.Data == a_dob);
                    return ti1.Items.IndexOf(ti2);
                }
            }
            return -1;
        }

        /// <summary>
        /// Resets the working copy from the original for either wrapper type. An instruction also
        /// rebuilds its parameter items and registers its new working copy for change events. It
        /// returns the wrapper, or null for null or any other type.
        /// </summary>
        public CWrapperTestBase CreateAndPrepareWorkingCopyFromOriginal(object a_Data)
        {
            if (a_Data != null)
            {
                if (a_Data is CWrapperTestControl)
                {
                    ((CWrapperTestControl)a_Data).CreateWorkingCopyFromOriginal();
                    return ((CWrapperTestControl)a_Data);
                }
                if (a_Data is CWrapperTestInstruction)
                {
                    CWrapperTestInstruction ti = (CWrapperTestInstruction)a_Data;
                    ti.CreateWorkingCopyFromOriginal();
                    (ti.RefBase as CTestInstruction).BuildParameterItems();
                    ti.RefWorking.AddToChangeEvents();
                    return ti;
                }
            }
            return null;
        }

        #region working with data->load

        /// <summary>
        /// Creates a loader bound to this database and loads one file; the loader holds the result
        /// for the caller to inspect.
        /// </summary>
        public TestData.CTestLoader GetTestDataFromFile(string a_strFileName)
        {
            TestData.CTestLoader instLoader = new TestData.CTestLoader() { Database = m_instDatabase };
            instLoader.LoadTest(a_strFileName);
            return instLoader;
        }

        /// <summary>
        /// Iterator, so the file dialog opens only when enumeration starts. Files of another type
        /// yield a loader carrying an error text with the path put in for $TEXT$. A null is always
        /// yielded last, also after a cancelled dialog, so consumers must skip null.
        /// </summary>
        public IEnumerable<TestData.CTestLoader> SelectTestDataFromPath(string a_strInitialDirectory, Type a_typDesired, bool a_multiple)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = a_strInitialDirectory;
            openFileDialog.DefaultExt = ".xml";
            openFileDialog.Filter = "XML documents (.xml,.tc) | *.xml;*.tc";
            openFileDialog.Multiselect = a_multiple;
            openFileDialog.CheckPathExists = true;

            if (openFileDialog.ShowDialog() == true)
            {
                // Single-select mode uses FileName and wraps it in a one-element array.
                string[] multiFilenames = (a_multiple) ? openFileDialog.FileNames : new string[] { openFileDialog.FileName };
                foreach (string openFilename in multiFilenames)
                {
                    // The type is read from the file contents, not from its extension.
                    Type typRet = DetermineTypTestFile(openFilename);
                    if (typRet != null && typRet == a_typDesired)
                    {
                        yield return GetTestDataFromFile(openFilename);
                    }
                    else
                    {
                        yield return new TestData.CTestLoader(new TestData.CTestLoader.LoadError() { State = TestData.CTestLoader.LoadError.States.Exception, Text = m_rm.getString("strCantLoadTestFile_TypNotValid").Replace("$TEXT$", openFilename) });
                    }
                }
            }
            yield return null;
        }
        #endregion

        /// <summary>
        /// Adds a loaded file as the child of the control whose IdentTestExt is a_Ident. It checks
        /// that the insert is allowed, registers the files, builds the subtree, inserts it into
        /// ListTests and into the tree at the same index, and refreshes invalid flags. Failures are
        /// shown in a message box and return null; inputs other than a loader return null silently.
        /// </summary>
        public DataObjectBase AddTest(string a_Ident, object a_testData)
        {
            SetWaitCursor(true);
            try
            {
                if (a_testData is TestData.CTestLoader)
                {
                    #region add single test file
                    var searchTarget = FindKeyObject(a_Ident, Tree, true);
                    if (searchTarget != null && searchTarget.Data != null && searchTarget.Data is TestControlDataObject)
                    {
                        TestControlDataObject dataTarget = (TestControlDataObject)searchTarget.Data;

                        //is it allowed to insert a test ctr (or sub contains test ctrs) in the selected tree item target
                        CanInsertLoadedTestFiles(searchTarget, ((TestData.CTestLoader)a_testData).LoadedFiles);
                        // Registration must come before BuildTestTree, which looks up every
                        // wrapper in this dictionary through GetReferenceTestFile.
                        AddFilesToDictionaryLoadedFiles(m_dicLoadedTestFiles, ((TestData.CTestLoader)a_testData).LoadedFiles);
                        var tupleRet = BuildTestTree(m_dicLoadedTestFiles, (TestData.CTestLoader)a_testData);
                        // BuildTestTree returns a temporary root; exactly one child is expected,
                        // and anything else is treated as failure below.
                        TreeItem tiAdd = tupleRet.Item1 != null && tupleRet.Item1.Items.Count == 1 ? tupleRet.Item1.Items[0] : null;
                        if (tiAdd != null && tiAdd.Data != null && tiAdd.Data is DataObjectBase)
                        {
                            DataObjectBase addDob = (DataObjectBase)tiAdd.Data;
                            // The added subtree becomes a child, so its top node is no longer a
                            // root.
                            addDob.IsRoot = false;

                            // iTargetPos: insert at the end or at the beginning
                            int iTargetPos = (Config.eInsertPosition)AppHelper.SETTINGS.DATA.Option.InsertPosition == Config.eInsertPosition.atEnd ? dataTarget.Data.ListTests.Count : 0;
                            // Inserts at the position with the file name without extension as key,
                            // the parent control's directory for the relative path, and repetition
                            // 1. The returned index is negative on failure.
                            int iInsertedItem = dataTarget.Data.ListTests.Insert(
                                                iTargetPos,
                                                iTargetPos,
                                                addDob.IdentTestExt,
                                                Path.GetFileNameWithoutExtension(addDob.DataRoot.FileName),
                                                addDob.DataRoot.FileName,
                                                Path.GetDirectoryName(dataTarget.DataRoot.FileName),
                                                1);
                            if (iInsertedItem >= 0)
                            {
                                dataTarget.IsChanged = true;
                                // The tree child goes to the same index as the list entry, so tree
                                // and ListTests stay aligned; an index past the last child
                                // appends.
                                if (iInsertedItem >= 0 && iInsertedItem < searchTarget.Items.Count)
                                {
                                    searchTarget.Items.Insert(iInsertedItem, tiAdd);
                                }
                                else
                                {
                                    searchTarget.Items.Add(tiAdd);
                                }
                            }
                            else
                            {
                                throw new Exception(m_rm.getString("strAddTestFiles_fails").Replace("$TEXT$", "insert return -1"));
                            }
                            // A new instruction may reference parameters missing in the database,
                            // so invalid flags are recomputed for the whole tree.
                            UpdateInvalidTreeNodeState();
                            return addDob;
                        }
                        else
                        {
                            throw new Exception(m_rm.getString("strAddTestFiles_fails").Replace("$TEXT$", "unkown"));
                        }
                    }
                    else
                    {
                        throw new Exception(m_rm.getString("strAddTestFiles_fails").Replace("$TEXT$", "unkown"));
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                CMessageBox.Show(ex.Message, GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                SetWaitCursor(false);
            }
            return null;
        }

        /// <summary>
        /// Removes a test from its parent control's list and from the tree. The ListTests entry at
        /// the item's tree index must carry the same IdentTestExt, so tree and list must be
        /// aligned. All file/ident pairs in the subtree are released from the loaded-files
        /// dictionary. Any exception, including a missing control parent, returns false.
        /// </summary>
        public bool DeleteTest(DataObjectBase a_dobDelete)
        {
            SetWaitCursor(true);
            try
            {
                var tiDelete = FindKeyObject(a_dobDelete, Tree, false);
                if (tiDelete != null)
                {
                    // The object leaves change tracking before its data is removed.
                    a_dobDelete.RemoveFromChangeHandler();
                    var tgtParent = tiDelete.Parent;
                    if (tgtParent != null && tgtParent.Data != null && tgtParent.Data is TestControlDataObject)
                    {
                        TestControlDataObject dataParent = (TestControlDataObject)tgtParent.Data;
                        int pos = tgtParent.Items.IndexOf(tiDelete);
                        var tc = dataParent.Data.ListTests[pos];
                        if (tc != null && tc.IdentTestExt == a_dobDelete.IdentTestExt)
                        {
                            dataParent.Data.ListTests.RemoveAt(pos, false);
                            // Pairs of file path and IdentTestExt, the form
                            // DeleteFilesFromDictionaryLoadedFiles expects.
                            List<KeyValuePair<string, string>> listToRemove = new List<KeyValuePair<string, string>>();
                            if (tiDelete.Items.Count > 0)
                            {
                                foreach (var ti in tiDelete.FindAllTreeItemTypOf(typeof(DataObjectBase)))
                                {
                                    DataObjectBase? dob = ti.Data as DataObjectBase;
                                    if (dob != null)
                                    {
                                        dob.RemoveFromChangeHandler();
                                        listToRemove.Add(new KeyValuePair<string, string>(dob.DataRoot.FileName, dob.IdentTestExt));
                                    }
                                }
                            }
                            else
                            {
                                // A leaf item releases only its own instance.
                                listToRemove.Add(new KeyValuePair<string, string>(a_dobDelete.DataRoot.FileName, a_dobDelete.IdentTestExt));
                            }
                            DeleteFilesFromDictionaryLoadedFiles(m_dicLoadedTestFiles, listToRemove);
                            tgtParent.Items.Remove(tiDelete);
                            // The parent re-evaluates its changed state after its list shrank.
                            dataParent.CheckChanged();
                            UpdateInvalidTreeNodeState();
                            return true;
                        }
                        throw new Exception("Error: DeleteTest fails");
                    }
                    throw new Exception("Error: DeleteTest fails (Item has no test control parent)");
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                SetWaitCursor(false);
            }
            return false;
        }

        /// <summary>
        /// Schedules an asynchronous save of one item and returns true as soon as the item is
        /// found, without waiting for the save. False means the item is not in the tree or the
        /// search threw.
        /// </summary>
        public bool SaveTest(DataObjectBase a_dobSave)
        {
            try
            {
                var tiSave = FindKeyObject(a_dobSave, Tree, false);
                if (tiSave != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                    {
                        await DoSaveTest(new List<TreeItem> { tiSave });
                    }));
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Wraps SaveTestProject with the wait cursor; exceptions are swallowed and the result is
        /// false in every case.
        /// </summary>
        public async Task<bool> DoSaveTest(List<TreeItem> a_listTreeItem)
        {
            SetWaitCursor(true);
            try
            {
                await SaveTestProject(a_listTreeItem);
            }
            catch (Exception)
            {
            }
            finally
            {
                SetWaitCursor(false);
            }
            return false;
        }

        /// <summary>
        /// Top-level data objects in tree order; items without a DataObjectBase are skipped.
        /// </summary>
        public List<DataObjectBase> EnumRootTests()
        {
            List<DataObjectBase> listEX = new();
            foreach (TreeItem ti in Tree)
            {
                DataObjectBase dob = ti.Data as DataObjectBase;
                if (dob != null)
                {
                    listEX.Add(dob);
                }
            }
            return listEX;
        }

        /// <summary>
        /// Loads a new top-level test. It registers the loader's files, builds the subtree, appends
        /// its single item to the root, clears ident-changed flags, schedules a refresh, clears the
        /// search and selects the new item. Exceptions propagate to the caller; only the wait
        /// cursor is reset.
        /// </summary>
        public DataObjectBase AddRootTest(TestData.CTestLoader a_Loader)
        {
            SetWaitCursor(true);
            try
            {
                AddFilesToDictionaryLoadedFiles(m_dicLoadedTestFiles, a_Loader.LoadedFiles);
                var TupleRet = BuildTestTree(m_dicLoadedTestFiles, a_Loader);
                // BuildTestTree returns a null item when it failed, and then this line throws to
                // the caller.
                m_rootTreeItem.Items.Add(TupleRet.Item1.Items[0]);//One tree item
                Trace.WriteLine($"MainViewModel | FillTestTree(): {TupleRet.Item2.ToString("F3")} [ms]");
                // Example: two objects carrying the flag return 2, so the refresh includes
                // ChangeFlag (InvalidFlag | ChangeFlag = 3).
                var count = CheckAndHandleTheIdentTestChangedFlag();
                Update(count > 0? UpdateFlags.InvalidFlag | UpdateFlags.ChangeFlag : UpdateFlags.InvalidFlag);
                // Clearing the text drops a result list that refers to the tree before the load.
                SetSearchText("");
                SelectRootTreeNodeFrom(TupleRet.Item1.Items[0], true);
                return TupleRet.Item1.Items[0].Data as DataObjectBase;
            }
            finally
            {
                SetWaitCursor(false);
            }
        }

        /// <summary>
        /// Removes all top-level tests (null argument) or the one given by reference. Matches are
        /// collected first and removed afterwards, because removing while iterating Tree would
        /// change the collection during enumeration. It releases their files, moves the selection,
        /// resynchronizes the execution side, and returns the removed objects or an empty list on
        /// error.
        /// </summary>
        public List<DataObjectBase> RemoveRootTest(DataObjectBase a_dobDelete = null)
        {
            SetWaitCursor(true);
            List<DataObjectBase> listRet = new List<DataObjectBase>();

            try
            {
                List<TreeItem> listSearch = new List<TreeItem>();
                foreach (var ti in Tree)
                {
                    if (ti != null && ti.Data != null && ti.Data is DataObjectBase)
                    {
                        if (a_dobDelete == null || a_dobDelete == (DataObjectBase)ti.Data)
                        {
                            listSearch.Add(ti);
                        }
                    }
                }
                foreach (var ti in listSearch)
                {
                    if (ti != null && ti.Data != null && ti.Data is DataObjectBase)
                    {
                        listRet.Add((DataObjectBase)ti.Data);
                        ((DataObjectBase)ti.Data).RemoveFromChangeHandler();
                        List<KeyValuePair<string, string>> listToRemove = new List<KeyValuePair<string, string>>();
                        if (ti.Items.Count > 0)
                        {
                            foreach (var tiSub in ti.FindAllTreeItemTypOf(typeof(DataObjectBase)))
                            {
                                DataObjectBase? dob = tiSub.Data as DataObjectBase;
                                if (dob != null)
                                {
                                    dob.RemoveFromChangeHandler();
                                    listToRemove.Add(new KeyValuePair<string, string>(dob.DataRoot.FileName, dob.IdentTestExt));
                                }
                            }
                        }
                        else
                        {
                            listToRemove.Add(new KeyValuePair<string, string>(((DataObjectBase)ti.Data).DataRoot.FileName, ((DataObjectBase)ti.Data).IdentTestExt));
                        }
                        DeleteFilesFromDictionaryLoadedFiles(m_dicLoadedTestFiles, listToRemove);
                        var tgtParent = ti.Parent;

                        if (tgtParent != null)
                        {
                            tgtParent.Items.Remove(ti);
                            UpdateInvalidTreeNodeState();
                            // After a removal the first remaining root is selected without
                            // changing its expansion; when no root is left, the host gets
                            // RemoveRootTestDocument with the removed test's base object.
                            if (tgtParent.Items.Count > 0)
                            {
                                SelectRootTreeNodeFrom(tgtParent.Items[0], true, false);
                            }
                            else
                            {
                                OnCallFunc?.Invoke("RemoveRootTestDocument", new object[] { ((DataObjectBase)ti.Data).DataBase.RefBase });
                            }
                        }
                    }
                }
                // The snapshot is taken after the removal, and with a false flag no execution-only
                // tests are kept, so execution ends up with exactly the remaining roots.
                if(listRet.Count > 0)
                {
                    List<DataObjectBase> listRootTestsBeforeModification = EnumRootTests();
                    SyncRootTestsToTestExecution(false, listRootTestsBeforeModification);
                }

                return listRet;

            }
            catch (Exception)
            {
            }
            finally
            {
                SetWaitCursor(false);
            }
            return new List<DataObjectBase>();
        }

        /// <summary>
        /// Rebuilds the execution test list. With a_FlagAddTestToList set, it keeps clones of
        /// execution tests whose UsedTestName is not among the roots before the change. It then
        /// adds clones of every current root's original and the optional extra loader's test,
        /// builds containers from them and hands them to the execution view model. It returns false
        /// only when no control unit exists.
        /// </summary>
        public bool SyncRootTestsToTestExecution(bool a_FlagAddTestToList, List<DataObjectBase> a_listRootTestsBeforeModification, TestData.CTestLoader? a_LoaderViaTestExecution = null, AutoTestAddOnV2Lib.Utilities.CTimeHelper.Statistics a_timeStat = null)
        {
            SetWaitCursor(true);
            try
            {
                if (m_instTestExecution.ExecutionControlUnit != null)
                {
                    List<DataObjectBase> listEX = EnumRootTests();
                    List<CExecutionContainerBase> instOrigTestList = m_instTestExecution.ExecutionViewModel.Tests;

                    a_timeStat?.SetTimer("_TestExecutionMainModel");
                    bool bIsEqual;

                    List<TestData.CTestBase> listTest = new List<TestData.CTestBase>();

                    foreach (CExecutionContainerBase item in instOrigTestList)
                    {
                        // The non-short-circuit & evaluates both sides; with the flag false
                        // nothing from the old execution list is kept.
                        if (a_listRootTestsBeforeModification.Find(x => x.DataRoot.UsedTestName == item.TestData.UsedTestName) == null & a_FlagAddTestToList)
                        {
                            listTest.Add((TestData.CTestBase)item.TestData.Clone());
                        }
                    }

                    foreach (DataObjectBase dob in listEX)
                    {
                        // Originals are cloned, not working copies, so unsaved edits are not sent
                        // to execution.
                        listTest.Add((TestData.CTestBase)dob.DataBase.RefOriginalBase.Clone());
                    }

                    if (a_LoaderViaTestExecution != null)
                    {
                        listTest.Add((TestData.CTestBase)a_LoaderViaTestExecution.TestHierarchie.Test.RefOriginalBase.Clone());
                    }

                    a_timeStat?.SetTimer("_TestExecutionMainModel_createExecutionContainers");
                    // The instruction tree-ID cache is emptied before the containers are built.
                    CTestInstruction.TreeItemIdCache.Clear();
                    // in order to use the UI thread friendly method of TestExecutionExecutionViewModel
                    // we have to do the whole process separately
                    List<CExecutionContainerBase> typTestList = m_instTestExecution.ExecutionControlUnit.createExecutionContainersFromTests(listTest);
                    a_timeStat?.BuildTimeSpan(AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_TestExecutionMainModel_createExecutionContainers", "", null, "Tests=" + listTest.Count.ToString());

                    a_timeStat?.SetTimer("_TestExecutionMainModel_SetTests");
                    // The second argument is passed as false, the same value
                    // ExecuteRemoveAllCommand uses when it empties the list.
                    m_instTestExecution.ExecutionViewModel.SetTests(typTestList, false);
                    a_timeStat?.BuildTimeSpan(AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_TestExecutionMainModel_SetTests", "", null, "Container=" + typTestList.Count.ToString());

                    a_timeStat?.BuildTimeSpan(AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_TestExecutionMainModel", "");

                    bIsEqual = false;
                    a_timeStat?.SetTimer("_FlagsTestExecutionMainModel");
                    if (bIsEqual)
                    {
                        m_instTestExecution.ExecutionViewModel.TestExecutionAndDesignAreEqual = true;
                    }
                    else
                    {
                        m_instTestExecution.ExecutionViewModel.TestExecutionAndDesignAreEqual = false;
                    }
                    a_timeStat?.BuildTimeSpan(AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_FlagsTestExecutionMainModel", "");
                    bool bNewTestLoaded = false;
                    // A different count, or a current root whose UsedTestName was missing before,
                    // counts as a new load. Example: 3 roots before, 3 now, one with a new name,
                    // gives true.
                    if (listEX.Count != a_listRootTestsBeforeModification.Count)
                    {
                        bNewTestLoaded = true;
                    }
                    else
                    {
                        foreach (DataObjectBase dob in listEX)
                        {
                            if (a_listRootTestsBeforeModification.Find(x => x.DataRoot.UsedTestName == dob.DataRoot.UsedTestName) == null)
                            {
                                bNewTestLoaded = true;
                                break;
                            }
                        }
                    }
                    // Only a changed set of roots raises the Tree notification.
                    if (bNewTestLoaded)
                    {
                        UpdateTree();
                    }
                    return true;
                }
            }
            finally
            {
                SetWaitCursor(false);
            }
            return false;
        }

        public CExecutionStatus GetRunningStatus { get { return m_RunningStatus; } }

        #region sync multiuse test data

        /// <summary>
        /// Repeats an add or a delete at a_iIndex in every other occurrence of a multi-use parent
        /// control: add when a_loader is set, delete otherwise. Roots are never synced. It returns
        /// true only when the parent is not a control, and false otherwise, also after syncing;
        /// exceptions are rethrown.
        /// </summary>
        public bool SyncTestDataIfMultiuse(DataObjectBase a_dobParentOrig, int a_iIndex, DataObjectBase a_dobOrig, TestData.CTestLoader a_loader)
        {
            try
            {
                if (a_dobOrig != null && !a_dobOrig.IsRoot) //do not sync a TC with a TC on multiuse
                {
                    TestControlDataObject tcdoParent = a_dobParentOrig as TestControlDataObject;
                    if (tcdoParent != null)
                    {
                        // Groups the control wrappers of multi-use files by Identification.
                        var dicMulti = CreateListOfMultiUseTestsInProjectExt(typeof(CTestControl.CWrapperTestControl));
                        if (dicMulti.ContainsKey(tcdoParent.DataRoot.Identification))
                        {
                            foreach (var kv in dicMulti[tcdoParent.DataRoot.Identification])
                            {
                                // The occurrence that was edited directly is skipped.
                                if (kv.IdentTestExt != tcdoParent.Data.IdentTestExt)
                                {
                                    if (a_loader != null)
                                    {
                                        DoSyncAddTests(kv.IdentTestExt, a_iIndex, a_dobOrig);
                                    }
                                    else
                                    {
                                        DoSyncDelTests(kv.IdentTestExt, a_iIndex);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return false;
        }



        #endregion sync multiuse test data

        /// <summary>
        /// Renames a test file everywhere it is used. For each instance loaded from the old file,
        /// it renames the working copy, updates the parent's list entry key and child, and re-keys
        /// the parent's DicTestFiles. Then the loaded-files dictionary is re-keyed, a full refresh
        /// is scheduled, and the file is moved on disk last. Any exception is rethrown with a
        /// "RenameFile() fails" prefix.
        /// </summary>
        public bool RenameFile(Guid a_guidIdentTest, string a_strIdentTestExt, string a_OldFileName, string a_NewFileName)
        {
            try
            {
                if (m_dicLoadedTestFiles.ContainsKey(a_OldFileName))
                {
                    string strOldFileName = Path.GetFileNameWithoutExtension(a_OldFileName);
                    string strNewFileName = Path.GetFileNameWithoutExtension(a_NewFileName);
                    // A copy of the idents is taken, so the loop does not depend on the dictionary
                    // entry while it changes.
                    foreach (var strKey in m_dicLoadedTestFiles[a_OldFileName].List.Select(x => x.Test.IdentTestExt).ToList())
                    {
                        var tiSearchObj = FindKeyObject(strKey, Tree, true);
                        var dob = tiSearchObj.Data as DataObjectBase;
                        if (dob.IdentTestExt != strKey)
                        {
                            throw new Exception("DataObjectBase - key are not identical");
                        }
                        var b1 = dob.IsWorkingAndOriginalEqual();
                        var b2 = ((TestControlDataObject)tiSearchObj.Parent.Data).IsWorkingAndOriginalEqual();
                        dob.DataBase.RefWorkingBase.RenameFile(a_NewFileName);
                        TestControlDataObject tcdoParent = tiSearchObj.Parent.Data as TestControlDataObject;
                        if (tcdoParent != null && tcdoParent.Data != null)
                        {
                            List<CTestControl.CWrapperItemTest> listFound = tcdoParent.Data.ListTests.Value.Where(x => x.IdentTestExt == strKey).ToList();
                            if (listFound.Count != 1)
                            {
                                throw new Exception("DataObjectBase - parent an invalid test list");
                            }
                            // An entry already carrying the new key is accepted as it is; any
                            // other key throws.
                            if (listFound[0].Ref.KeyNameTestFile == strOldFileName)
                            {
                                listFound[0].Ref.KeyNameTestFile = strNewFileName;
                                listFound[0].Ref.Child.RenameFile(a_NewFileName);
                            }
                            else if (listFound[0].Ref.KeyNameTestFile != strNewFileName)
                            {
                                throw new Exception("DataObjectBase - parent test list don't contains the right key name");
                            }
                            if (tcdoParent.Data.RefWorking.DicTestFiles.ContainsKey(strOldFileName))
                            {
                                var strContent = tcdoParent.Data.RefWorking.DicTestFiles[strOldFileName];
                                var strDir = Path.GetDirectoryName(strContent);
                                var strFile = Path.GetFileName(strContent);
                                var strExt = Path.GetExtension(strContent);
                                // Keeps directory and extension of the stored relative path: an
                                // entry "..\sub\A.xml" renamed to B becomes "..\sub\B.xml".
                                string strResult = Path.Combine(strDir, strNewFileName) + strExt;
                                if (tcdoParent.Data.RefWorking.DicTestFiles.ContainsKey(strNewFileName))
                                {
                                    throw new Exception("DataObjectBase - new key exits in the test list");
                                }
                                // The new key is added before the old one is removed; an existing
                                // new key throws first, so no entry is overwritten.
                                tcdoParent.Data.RefWorking.DicTestFiles.Add(strNewFileName, strResult);
                                tcdoParent.Data.RefWorking.DicTestFiles.Remove(strOldFileName);
                            }
                            else if (!tcdoParent.Data.RefWorking.DicTestFiles.ContainsKey(strNewFileName))
                            {
                                 throw new Exception("DataObjectBase - new key exits not in the test list");
                            }
                        }
                        else
                        {
                            throw new Exception("DataObjectBase - parent not valid");
                        }
                        b2 = dob.IsWorkingAndOriginalEqual();
                        b2 = ((TestControlDataObject)tiSearchObj.Parent.Data).IsWorkingAndOriginalEqual();
                    }
                    var item = m_dicLoadedTestFiles[a_OldFileName];
                    if (m_dicLoadedTestFiles.ContainsKey(a_NewFileName))
                    {
                        throw new Exception("DataObjectBase - new file name exists in the dicLoadedTestFiles");
                    }
                    m_dicLoadedTestFiles.Add(a_NewFileName, item);
                    m_dicLoadedTestFiles.Remove(a_OldFileName);
                    Update(UpdateFlags.All);
                    // The move runs after all in-memory changes, so if it fails, memory already
                    // holds the new name while the error is rethrown.
                    File.Move(a_OldFileName, a_NewFileName);
                }
                else
                {
                    throw new Exception("File to rename is not in the loaded files dictionary");
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception($"RenameFile() fails: {ex.Message}");
            }
        }

        /// <summary>
        /// Counts the data objects whose original and working headers both have IsIdentTestChanged
        /// set, and clears the working copy's flag for each one.
        /// </summary>
        public int CheckAndHandleTheIdentTestChangedFlag()
        {
            int iRet = 0;
            if (m_rootTreeItem != null)
            {
                DateTime rstart = DateTime.Now;
                foreach (var ti in m_rootTreeItem.FindAllTreeItemTypOf(typeof(DataObjectBase)))
                {
                    DataObjectBase? dob = ti.Data as DataObjectBase;
                    if (dob != null)
                    {
                        if ((dob.DataBase.RefOriginalBase.Header.IsIdentTestChanged) && (dob.DataBase.RefWorkingBase.Header.IsIdentTestChanged))
                        {
                            dob.DataBase.RefWorkingBase.Header.IsIdentTestChanged = false;
                            iRet++;
                        }
                    }
                }
                double dms = (DateTime.Now - rstart).TotalMilliseconds;
            }
            return iRet;
        }

        public string WindowTitle { get; internal set; }

        /// <summary>
        /// Posts DoUpdate to the dispatcher, so it can be called from any thread, including the
        /// background save task.
        /// </summary>
        public void Update(UpdateFlags a_flagWhatToDo)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                DoUpdate(a_flagWhatToDo);
            }));
        }

        /// <summary>
        /// Debounced refresh: each call takes the next counter value as key and asks the debouncer
        /// to delay for 200 ms. The flags are applied only when the callback set strResult.
        /// </summary>
        public async void DoUpdate(UpdateFlags a_flagWhatToDo)
        {
            uint ui1 = uint.Parse(m_strChanges);
            m_strChanges = (++ui1).ToString(); //this must kept here - otherweise we get a race condition
            string strResult = null;
            await Debouncer.DelayProcessing(m_strChanges, (x) =>
            {
                strResult = x;
            }, 200);
            if (strResult != null)
            {
                // Invalid states are recomputed before change flags and captions.
                if ((a_flagWhatToDo & UpdateFlags.InvalidFlag) != 0)
                {
                    UpdateInvalidTreeNodeState();
                }
                UpdateTreeNode(a_flagWhatToDo);
            }
        }

        #region Data Helper Functions

        /// <summary>
        /// Finds the loaded wrapper with the given IdentTestExt. With a file name only that file's
        /// entry is searched; without one, all entries are searched and the first match wins. A
        /// match of the wrong type throws "not expected type"; no match, or an unknown file name,
        /// throws "not found".
        /// </summary>
        private CWrapperTestBase GetReferenceTestFile(Dictionary<string, TestData.CTestLoader.ItemLoadedFiles> dicLoadedFiles, Type expectedTyp, string a_strIdentTestExt, string a_strFileName = null)
        {
            if (!string.IsNullOrEmpty(a_strFileName))
            {
                if (dicLoadedFiles.ContainsKey(a_strFileName))
                {
                    var loadedFiles = dicLoadedFiles[a_strFileName];
                    if (loadedFiles != null)
                    {
                        var loadedFile = loadedFiles.List.FirstOrDefault(x => x.Test.IdentTestExt == a_strIdentTestExt);
                        if (loadedFile != null)
                        {
                            if (loadedFile.Test.GetType() == expectedTyp)
                            {
                                return loadedFile.Test;
                            }
                            throw new Exception($"GetReferenceTestFile(): <{a_strIdentTestExt} | {(a_strFileName != null ? a_strFileName : "null")}> not expected type");
                        }
                    }
                }
            }
            else
            {
                foreach (var loadedFiles in dicLoadedFiles.Values)
                {
                    if (loadedFiles != null)
                    {
                        var loadedFile = loadedFiles.List.FirstOrDefault(x => x.Test.IdentTestExt == a_strIdentTestExt);
                        if (loadedFile != null)
                        {
                            if (loadedFile.Test.GetType() == expectedTyp)
                            {
                                return loadedFile.Test;
                            }
                            throw new Exception($"GetReferenceTestFile(): <{a_strIdentTestExt} | {(a_strFileName != null ? a_strFileName : "null")}> not expected type");
                        }
                    }
                }
            }
            throw new Exception($"GetReferenceTestFile(): <{a_strIdentTestExt} | {(a_strFileName != null ? a_strFileName : "null")}> not found");
        }

        /// <summary>
        /// Merges a loader's files into the dictionary, creating an empty entry for each new path.
        /// The test reference is set only while the entry reports no used files, so an existing
        /// entry keeps its first reference. Every loaded test then gets a new instance in its
        /// entry.
        /// </summary>
        protected void AddFilesToDictionaryLoadedFiles(Dictionary<string, TestData.CTestLoader.ItemLoadedFiles> dicLoadedFiles, Dictionary<string, TestData.CTestLoader.ItemLoadedFiles> a_tabLoadedFiles)
        {
            List<TestData.CTestLoader.ItemLoadedFile> listAdded = new List<TestData.CTestLoader.ItemLoadedFile>();
            foreach (var kv in a_tabLoadedFiles)
            {
                if (!dicLoadedFiles.ContainsKey(kv.Key))
                {
                    dicLoadedFiles.Add(kv.Key, new TestData.CTestLoader.ItemLoadedFiles());
                }
                foreach (var loadedFile in kv.Value.List)
                {
                    var itemLoadedFiles = dicLoadedFiles[kv.Key];
                    if (itemLoadedFiles.CountUsedFiles <= 0)
                    {
                        (TestData.CTestBase, TestData.CTestLoader.LoadError) testReference = (loadedFile.Test.RefOriginalBase, null);
                        itemLoadedFiles.SetTestReference(testReference);
                    }
                    listAdded.Add(itemLoadedFiles.CreateAndAddNewInstance(loadedFile.Test));
                }
            }
        }

        /// <summary>
        /// Each pair is file path and IdentTestExt: the instance is deleted and the entry dropped
        /// once it reports no used files; unknown paths are ignored.
        /// </summary>
        protected void DeleteFilesFromDictionaryLoadedFiles(Dictionary<string, TestData.CTestLoader.ItemLoadedFiles> dicLoadedFiles, List<KeyValuePair<string, string>> a_listFileName)
        {
            foreach (var kv in a_listFileName)
            {
                if (dicLoadedFiles.ContainsKey(kv.Key))
                {
                    var itemLoadedFiles = dicLoadedFiles[kv.Key];
                    itemLoadedFiles.Delete(kv.Value);
                    if (itemLoadedFiles.CountUsedFiles <= 0)
                    {
                        dicLoadedFiles.Remove(kv.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Zero-padded timestamp in the form yyyy_MM_dd_HHmmss; for example 7 seconds becomes "07".
        /// </summary>
        private string CreateTimeString(DateTime dt)
        {
            return dt.Year.ToString("D4") + "_" + dt.Month.ToString("D2") + "_" + dt.Day.ToString("D2") + "_" + dt.Hour.ToString("D2") + dt.Minute.ToString("D2") + dt.Second.ToString("D2");
        }

        /// <summary>
        /// With the cache, a parameter id returns the first node id that carries it; otherwise an
        /// id from the parameter sets returns itself. Without the cache the table is scanned in the
        /// same way. -1 means not found or no database. The cache must already be initialized,
        /// which UpdateInvalidTreeNodeState does first.
        /// </summary>
        private int searchForTreeID(int a_iItemId, bool bUseCache = false)
        {
            if (m_instDatabase != null)
            {
                if (bUseCache)
                {
                    if (m_paraCache.Parameter.ContainsKey(a_iItemId))
                    {
                        return m_paraCache.Parameter[a_iItemId][0];
                    }
                    if (m_paraCache.Parameters.ContainsKey(a_iItemId))
                    {
                        return m_paraCache.Parameters[a_iItemId];
                    }
                }
                else
                {
                    foreach (IBaseTreeNode node in m_instDatabase.currentTreeTable.nodeList)
                    {
                        if (node.treeItemType == TTreeItemTypes.cParameter)
                        {
                            if (a_iItemId == node.treeItemParameter.id)
                            {
                                return node.id;
                            }
                            if (node.treeItemParameters != null)
                            {
                                foreach (IBaseParameter para in node.treeItemParameters)
                                {
                                    if (para.id == a_iItemId)
                                    {
                                        return para.id;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Direct lookup in the tree table's node dictionary; -1 when the id is absent or there is
        /// no database.
        /// </summary>
        private int searchForTreeID_V2(int a_iItemId)
        {
            if (m_instDatabase != null && m_instDatabase.currentTreeTable.nodeDictionary.ContainsKey(a_iItemId))
            {
                return m_instDatabase.currentTreeTable.nodeDictionary[a_iItemId].id;
            }
            return -1;
        }

        /// <summary>
        /// Marks instructions invalid when their parameters are missing from the database, then
        /// marks every control that contains such an instruction at any depth. Each ParaIDs entry
        /// can add two misses: its key not found by the cached lookup and its TreeID not in the
        /// node dictionary. Controls without an invalid descendant are cleared.
        /// </summary>
        protected void UpdateInvalidTreeNodeState()
        {
            if (m_rootTreeItem != null)
            {
                AutoTestAddOnV2Lib.Utilities.CTimeHelper.Statistics timeStat = new AutoTestAddOnV2Lib.Utilities.CTimeHelper.Statistics("UpdateInvalidTreeNodeState", true);
                // The cache is rebuilt first so that the cached lookups below see the current
                // database.
                int iRes = m_paraCache.InitAndCheck(m_instDatabase);
                Trace.WriteLine($"UpdateInvalidTreeNodeState(): {(iRes < 0 ? $"ERR({iRes.ToString()})" : $"OK")}");
                List<TreeItem> list = new List<TreeItem>();
                timeStat.SetTimer("_Find_TestInstructionDataObject");
                foreach (var ti in m_rootTreeItem.FindAllTreeItemTypOf(typeof(TestInstructionDataObject)))
                {
                    TestInstructionDataObject tcdo = ti.Data as TestInstructionDataObject;
                    if (tcdo != null)
                    {
                        int iMissCnt = 0;
                        foreach (var kv in tcdo.Data.Ref.ParaIDs)
                        {
                            if (searchForTreeID(kv.Key, true) < 0)
                            {
                                iMissCnt++;
                            }
                            if (searchForTreeID_V2(kv.Value.TreeID) < 0)
                            {
                                iMissCnt++;
                            }
                        }
                        // A header mismatch only sets the tooltip; the invalid flag still depends
                        // only on the miss count. Example: 5 parameters with 1 absent give a count
                        // of 1 or 2, so the instruction is invalid.
                        if (!tcdo.Data.Ref.MatchesCurrentDatabase())
                        {
                            ti.ToolTip = $"Header Versions do not match";
                            tcdo.IsInvalid = iMissCnt > 0;
                        }
                        else
                        {
                            tcdo.IsInvalid = iMissCnt > 0;
                        }
                        if (tcdo.IsInvalid)
                        {
                            list.Add(ti);
                        }
                    }
                }
                timeStat.BuildTimeSpan(AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_Find_TestInstructionDataObject", "");
                // Used as a set of ancestors of invalid instructions, giving constant-time checks
                // in the control loop below.
                Dictionary<TreeItem, object> dicForFaster = new Dictionary<TreeItem, object>();
                timeStat.SetTimer("_Find_BuildListAncestors");
                foreach (var ti in list)
                {
                    List<TreeItem> listAncestors = new List<TreeItem>();
                    ti.BuildListAncestors(listAncestors);
                    foreach (var ti2 in listAncestors)
                    {
                        if (!dicForFaster.ContainsKey(ti2))
                        {
                            dicForFaster.Add(ti2, null);
                        }
                    }
                }
                timeStat.BuildTimeSpan(AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_Find_BuildListAncestors", "");
                timeStat.SetTimer("_Set_InvalidFlag");
                foreach (var ti in m_rootTreeItem.FindAllTreeItemTypOf(typeof(TestControlDataObject)))
                {
                    TestControlDataObject tcdo = ti.Data as TestControlDataObject;
                    if (tcdo != null)
                    {
                        tcdo.IsInvalid = dicForFaster.ContainsKey(ti);
                    }
                }
                timeStat.BuildTimeSpan(AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single, "_Set_InvalidFlag", "");
                Trace.WriteLine($"{timeStat.GetAllSpanInMS(AutoTestAddOnV2Lib.Utilities.CTimeHelper.TypeStatisticItem.Single)}");
            }
        }

        /// <summary>
        /// For every data object, ChangeFlag recomputes IsChanged from a working-versus-original
        /// comparison and counts changed objects, and Caption re-raises the caption notification.
        /// Save is then enabled exactly when the count is above 0. With only Caption set, the count
        /// stays 0 and Save is disabled.
        /// </summary>
        protected void UpdateTreeNode(UpdateFlags a_flagWhatToDo)
        {
            if (m_rootTreeItem != null)
            {
                DateTime startTime = DateTime.Now;
                List<TreeItem> listChanged = new List<TreeItem>();
                int iCountChanged = 0;

                foreach (var ti in m_rootTreeItem.FindAllTreeItemTypOf(typeof(DataObjectBase)))
                {
                    DataObjectBase dob = ti.Data as DataObjectBase;

                    if (dob != null)
                    {
                        //update flag IsChanged
                        if ((a_flagWhatToDo & UpdateFlags.ChangeFlag) != 0)
                        {
                            dob.IsChanged = !dob.IsWorkingAndOriginalEqual();
                            if (dob.IsChanged)
                            {
                                iCountChanged++;
                            }
                        }
                        //update caption - for the TestControlDataObjects (show repetition etc.)
                        if ((a_flagWhatToDo & UpdateFlags.Caption) != 0)
                        {
                            dob.DoPropertyChanged("Caption");
                        }
                    }
                }
                // Invoke also works when already on the UI thread; requery makes the buttons
                // re-evaluate their can-execute checks.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    CanSaveCommand = iCountChanged > 0;
                    CommandManager.InvalidateRequerySuggested();
                }));
                Trace.WriteLine($"UpdateChangeTreeNodeState(): {(DateTime.Now - startTime).TotalMilliseconds.ToString("F3")} [ms]");
            }
        }

        /// <summary>
        /// File paths of all outdated tests grouped by drive key (see AddFileNameToTable); null
        /// when the walk throws.
        /// </summary>
        private Dictionary<string, List<string>>? EnumerateAllTestOutdatedTestFiles()
        {
            try
            {
                Dictionary<string, List<string>> tabOutdatedFiles = new Dictionary<string, List<string>>();
                FindAllTests(tabOutdatedFiles, Tree, true);
                return tabOutdatedFiles;
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// An empty text clears the search and disables the command. Otherwise all captions or
        /// descriptions containing the text, ignoring case, are collected, and Position starts at
        /// 0, or at -1 when nothing matched.
        /// </summary>
        protected void DoSearch(string a_strSearchText)
        {
            SearchInstance searchInstance = null;
            if (!string.IsNullOrEmpty(a_strSearchText))
            {
                List<TreeItem> list = new List<TreeItem>();
                FindAllText(list, a_strSearchText, Tree);
                searchInstance = new SearchInstance() { SearchText = a_strSearchText, Position = list.Count > 0 ? 0 : -1, ListSearchResult = list };
            }
            lock (m_oLock)
            {
                m_SearchInstance = searchInstance;
                // The command is enabled even with zero matches; GetItem then returns no item, so
                // nothing gets selected.
                CanSearchCommand = m_SearchInstance != null;
            }
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }
        #endregion

        #region DragnDrop
        #region TreeView 1

        #region Helper
        /// <summary>
        /// Roots, the second root kind, dummies and items whose caption starts with "." cannot be
        /// dragged.
        /// </summary>
        private bool CanDragTV1(TreeItem a_itemToDrag)
        {
            DataObjectBase dob = a_itemToDrag.Data as DataObjectBase;

            if (dob == null
                || dob.IsRoot
                || dob.IsRootV2
                || dob.IsDummy
                || dob.Caption.StartsWith(".")
                
                || CheckCanStartDragAndDrop(a_itemToDrag) == false
                )
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Rejects an insert that would place a control inside a copy of itself: a control being
        /// inserted must match no control in the insert point's ancestor list, neither by
        /// Identification nor by file name. Example: dropping control X into a subtree that already
        /// lies under X returns false.
        /// </summary>
        private bool CanPerformTreeNodeOperationOnThisInsertPoint(TreeItem a_insertPoint, List<KeyValuePair<Guid, string>> a_identList)
        {
            List<TreeItem> list = new List<TreeItem>();
            a_insertPoint.BuildListAncestors(list);
            // A deferred query, evaluated again for each identity being checked.
            var result = list.Where(x => x.Data != null && x.Data.GetType() == typeof(TestControlDataObject)).Select(ancestor => new IdentFilePair<Guid, string>(((TestControlDataObject)ancestor.Data).Data.Identification, ((TestControlDataObject)ancestor.Data).Data.FileName));
            foreach (var item in a_identList)
            {
                var fItemIdent = result.FirstOrDefault(x => x.Identification == item.Key);
                if (fItemIdent != null)
                {
                    return false;
                }
                var fItemFilename = result.FirstOrDefault(x => x.FileName == item.Value);
                if (fItemFilename != null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Throws instead of returning false. It rejects circular inserts, and also a single loaded
        /// test whose key already exists in the target's DicTestFiles but points to another file.
        /// Paths are compared after trimming leading '.' and '\' characters, so ".\Tests\A.xml" and
        /// "Tests\A.xml" count as equal.
        /// </summary>
        private bool CanInsertLoadedTestFiles(TreeItem a_insertPoint, Dictionary<string, TestData.CTestLoader.ItemLoadedFiles> a_loadedFiles)
        {
            List<KeyValuePair<Guid, string>> listIdent = new List<KeyValuePair<Guid, string>>();
            foreach (var val in a_loadedFiles.Values)
            {
                foreach (var item in val.List)
                {
                    if (item.Test != null && item.Test.GetType() == typeof(CTestControl.CWrapperTestControl))
                    {
                        listIdent.Add(new KeyValuePair<Guid, string>(((CTestControl.CWrapperTestControl)item.Test).Identification, ((CTestControl.CWrapperTestControl)item.Test).FileName));
                    } 
                }
            }
            if (CanPerformTreeNodeOperationOnThisInsertPoint(a_insertPoint, listIdent) == false)
            {
                throw new Exception(m_rm.getString("strCanInsertLoadedTestFiles_circular"));
            }
            if (a_loadedFiles.Values.Count >= 1)
            {
                if (a_insertPoint != null
                    && a_insertPoint.Data != null
                    && a_insertPoint.Data is TestControlDataObject)
                {
                    TestControlDataObject tcdo = (TestControlDataObject)a_insertPoint.Data;
                    var itemLoaded = a_loadedFiles.Values.First();
                    if(itemLoaded.List.Count == 1)
                    {
                        var itemLoadedSingle = itemLoaded.List[0];
                        string strPath = Path.GetDirectoryName(tcdo.DataRoot.FileName);
                        string strKey = Path.GetFileNameWithoutExtension(itemLoadedSingle.Test.FileName);
                        string strFile = itemLoadedSingle.Test.FileName;
                        if (tcdo.Data.Ref.DicTestFiles.ContainsKey(strKey))
                        {
                            var strTgtContent = TestData.CTestLoader.ConvertToRelativePathToParent(strPath, strFile);
                            var strSrcContent = tcdo.Data.Ref.DicTestFiles[strKey];
                            if (strSrcContent.TrimStart(new char[] { '.', '\\' }) != strTgtContent.TrimStart(new char[] { '.', '\\' }))
                            {
                                throw new Exception(m_rm.getString("strCanInsertLoadedTestFiles_notAllowed"));
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Renumbers IDs to match list order: 0, 1, 2, and so on.
        /// </summary>
        protected void ReArrange(List<CItemTest> a_list)
        {
            int i = 0;
            foreach (var item in a_list)
            {
                item.ID = i;
                i++;
            }
        }
        /// <summary>
        /// Groups a path under a key built from its drive. A network path "\\srv\share\t.xml" gives
        /// "L_srv"; a local "C:\x\t.xml" gives "L_C" once ':' and '\' are removed. The untrimmed
        /// full path is stored.
        /// </summary>
        private void AddFileNameToTable(Dictionary<string, List<string>> a_tabFiles, string a_strFileName)
        {
            string strFileName = a_strFileName;
            string drive;
            //prep drive string
            if (strFileName.TrimStart().StartsWith("\\\\"))
            {
                //<NetworkDrive>://<Server-Name>/<File-Name>...
                var after = strFileName.TrimStart().Substring(2);
                var index = after.IndexOf(Path.DirectorySeparatorChar);
                if (index > 0)
                {
                    after = after.Substring(0, index); //Server-Name
                }
                drive = "L_" + after;
            }
            else
            {
                //<Drive-Letter>:<File-Name>...
                drive = "L_" + Path.GetPathRoot(strFileName);
            }
            //remove chars
            drive = drive.Replace(":", "").Replace("\\", "").Replace("/", "");
            //check key
            if (!a_tabFiles.ContainsKey(drive))
            {
                a_tabFiles.Add(drive, new List<string>());
            }
            a_tabFiles[drive].Add(strFileName);
        }

        /// <summary>
        /// Recursive walk; with a_bIsOutdated only outdated files are collected, but the recursion
        /// still descends into every child.
        /// </summary>
        private void FindAllTests(Dictionary<string, List<string>> a_tabFiles, TreeItemList a_list, bool a_bIsOutdated = false)
        {
            foreach (var ti in a_list)
            {
                if (!a_bIsOutdated || ((DataObjectBase)ti.Data).DataRoot.Header.IsOutdated == true)
                {
                    AddFileNameToTable(a_tabFiles, ((DataObjectBase)ti.Data).DataRoot.FileName);
                }
                FindAllTests(a_tabFiles, ti.Items, a_bIsOutdated);
            }
        }

        /// <summary>
        /// Clears IsChanged on every data object in the subtree, depth-first.
        /// </summary>
        private TreeItem ResetFlagIsChanged(TreeItemList a_list)
        {
            foreach (var treeitem in a_list)
            {
                ((DataObjectBase)treeitem.Data).IsChanged = false;
                TreeItem tiRet = ResetFlagIsChanged(treeitem.Items);
                if (tiRet != null) return tiRet;
            }
            return null;
        }

        /// <summary>
        /// Data roots of the item's ancestors that carry a DataObjectBase, in the order
        /// BuildListAncestors yields them.
        /// </summary>
        protected List<CTestBase> CreateAncestorsFrom(TreeItem a_ti)
        {
            List<TreeItem> listAncestors = new List<TreeItem>();
            a_ti.BuildListAncestors(listAncestors);
            List<CTestBase> listRet = new List<CTestBase>();
            foreach (var ti in listAncestors)
            {
                if (ti.Data != null && ti.Data is DataObjectBase)
                {
                    listRet.Add(((DataObjectBase)ti.Data).DataRoot);
                }
            }
            return listRet;
        }

        /// <summary>
        /// Returns true in every case, so dragging is decided by the other checks in CanDragTV1.
        /// </summary>
        protected bool CheckCanStartDragAndDrop(TreeItem a_draggedObject)
        {
            return true;
        }

        /// <summary>
        /// Returns true in every case, so CanDropTV1's other checks decide.
        /// </summary>
        private bool CanDropThisObject(TreeItem a_dropTarget, TreeItem a_draggedObject)
        {
            return true;
        }

        #endregion

        #region

        /// <summary>
        /// Accepts only tree items and file drops. It rejects roots, targets that are the dragged
        /// item or among its descendants, captions starting with ".", and the middle band of an
        /// instruction row, since instructions have no children; the result is Move.
        /// </summary>
        private DragDropEffects CanDropTV1(DragEventArgs e, TreeItem dropTarget, double verticalPercentage)
        {
            var a_itemToDragAsTreeItem = e.Data.GetData(typeof(TreeItem));

            DataObjectBase targetDOB = dropTarget.Data as DataObjectBase;

            if (targetDOB == null)
                return DragDropEffects.None;

            bool isFile = false;

            //dragevent received from TreeView
            if (a_itemToDragAsTreeItem is TreeItem)
            {
                isFile = true;
            }

            if((a_itemToDragAsTreeItem as TreeItem)?.Data is DataObjectBase)
            {
                isFile = true;
            }


            //dragevent received from Filebrowser
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                isFile = true;
            }

            // Data from other sources, such as remote-control tools, is refused.
            if (!isFile) //from team viewer or alike
            {
                return DragDropEffects.None;
            }

            if (dropTarget == null)
            {
                return DragDropEffects.None;
            }

            if (dropTarget == null) { return DragDropEffects.None; }

            if (!(dropTarget.Data is DataObjectBase)) { return DragDropEffects.None; } //this must kept here

            // Nothing may be dropped directly onto a root.
            if (((DataObjectBase)dropTarget.Data).IsRoot) { return DragDropEffects.None; }

            if (dropTarget.IsAncestorOfOrEqualTo(a_itemToDragAsTreeItem)) { return DragDropEffects.None; }

            if (targetDOB is TestInstructionDataObject)
            {
                // Only the outer bands of an instruction row accept a drop: at 50% the result is
                // None, at 10% or 90% it is Move, matching DropTV1's before and after zones.
                if(verticalPercentage <= 82 && verticalPercentage >= 18)
                {
                    return DragDropEffects.None;
                }
            }

            bool allClear = CanDropThisObject(dropTarget, a_itemToDragAsTreeItem as TreeItem);
            if (allClear == true)
            {
                if (targetDOB.Caption.StartsWith(".")) { return DragDropEffects.None; }
                return DragDropEffects.Move;
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// Handles a drop. Files from the file explorer become loaders (or error loaders) that are
        /// passed to the target control, or to the parent control when the target is an
        /// instruction. A tree item is moved before (&lt;20%), after (&gt;80%) or into (middle) the
        /// target, and UpdateTestControlData mirrors the move into the ListTests lists. Errors are
        /// shown in a message box and return false.
        /// </summary>
        private bool DropTV1(DragEventArgs e, TreeItem dropTarget, double verticalPercentage)
        {
            try
            {
                var a_itemToDrop = e.Data.GetData(typeof(TreeItem));

                TreeItem draggedTreeItem = a_itemToDrop as TreeItem;

                if (draggedTreeItem == null) //try from File-Explorer
                {
                    string[]? strFiles = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];
                    if (strFiles == null)
                    {
                        return false;
                    }
                    List<TestData.CTestLoader> list = new List<TestData.CTestLoader>();
                    foreach (var item in strFiles)
                    {
                        Type typRet = DetermineTypTestFile(item);
                        // Only files whose detected type derives from CTestBase are loaded; the
                        // rest become error loaders so that InsertTests can report them.
                        if (typRet != null && typRet.IsSubclassOf(typeof(CTestBase)))
                        {
                            list.Add(GetTestDataFromFile(item));
                        }
                        else
                        {
                            list.Add(new TestData.CTestLoader(new TestData.CTestLoader.LoadError() { State = TestData.CTestLoader.LoadError.States.Exception, Text = m_rm.getString("strCantLoadTestFile_TypNotValid").Replace("$TEXT$",item) }));
                        }
                    }
                    TestControlDataObject ctrDataTgt = dropTarget.Data as TestControlDataObject;
                    if (ctrDataTgt == null)
                    {
                        ctrDataTgt = dropTarget.Parent.Data as TestControlDataObject;
                    }
                    if (ctrDataTgt != null && list.Count > 0)
                    {
                        ctrDataTgt.InsertTests(list);
                        return true;
                    }
                }
                else
                {
                    if (dropTarget.IsAncestorOfOrEqualTo(a_itemToDrop)) { return false; }
                    // The same cycle rule as for loaded files applies to the dragged subtree.
                    if (!CanMoveDraggedObject(dropTarget, a_itemToDrop as TreeItem))
                    {
                        throw new Exception($"DropTV1 fails: circular dependencies detected");
                    }
                    var tgtRemoveParentTreeItem = draggedTreeItem.Parent;
                    // The old index is taken before removal; UpdateTestControlData removes the
                    // list entry at that same index.
                    var iIndexItemRemove = draggedTreeItem.Parent.Items.IndexOf(draggedTreeItem);
                    draggedTreeItem.Parent.Items.Remove(draggedTreeItem);
                    // Example: at 10% the item takes the target's index and pushes the target
                    // down; at 90% it goes directly after the target.
                    if(verticalPercentage < 20)
                    {
                        var items = dropTarget.Parent.Items;
                        var i = items.IndexOf(dropTarget);
                        items.Insert(i, draggedTreeItem);
                        var iIndexItemInsert = dropTarget.Parent.Items.IndexOf(draggedTreeItem);
                        UpdateTestControlData(tgtRemoveParentTreeItem, iIndexItemRemove, dropTarget.Parent, iIndexItemInsert, draggedTreeItem);
                    }
                    else if (verticalPercentage > 80)
                    {
                        var items = dropTarget.Parent.Items;
                        var i = items.IndexOf(dropTarget);
                        items.Insert(i + 1, draggedTreeItem);
                        var iIndexItemInsert = dropTarget.Parent.Items.IndexOf(draggedTreeItem);
                        UpdateTestControlData(tgtRemoveParentTreeItem, iIndexItemRemove, dropTarget.Parent, iIndexItemInsert, draggedTreeItem);
                    }
                    else
                    {
                        dropTarget.Items.Add(draggedTreeItem);
                        var iIndexItemInsert = dropTarget.Parent.Items.IndexOf(draggedTreeItem);
                        UpdateTestControlData(tgtRemoveParentTreeItem, iIndexItemRemove, dropTarget, iIndexItemInsert, draggedTreeItem);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "TROVIS 4 - AutoTestAddOnV2");
            }
            return false;
        }

        /// <summary>
        /// Collects Identification and file name of every control in the dragged subtree and checks
        /// them against the target's ancestors.
        /// </summary>
        private bool CanMoveDraggedObject(TreeItem a_dropTarget, TreeItem a_drag)
        {
            List<KeyValuePair<Guid, string>> listGuidIdTest = new List<KeyValuePair<Guid, string>>();
            foreach (var subitem in a_drag.FindAllTreeItemTypOf(typeof(DataObjectBase)))
            {
                var tcdo = subitem.Data as TestControlDataObject;
                if (tcdo != null)
                {
                    listGuidIdTest.Add(new KeyValuePair<Guid, string>(tcdo.Data.Identification, tcdo.Data.FileName));
                }
            }
            return CanPerformTreeNodeOperationOnThisInsertPoint(a_dropTarget, listGuidIdTest);
        }

        #endregion

        #region TreeView 2

        /// <summary>
        /// Groups all instances of multi-use files (more than one use) whose first test has type
        /// a_typ by Identification; an exception returns what was collected up to that point.
        /// </summary>
        protected Dictionary<Guid, List<CWrapperTestBase>> CreateListOfMultiUseTestsInProjectExt(Type a_typ)
        {
            var dicRet = new Dictionary<Guid, List<CWrapperTestBase>>();
            try
            {
                foreach (var dic in m_dicLoadedTestFiles.Values)
                {
                    if (dic.CountUsedFiles > 1)
                    {
                        if (dic.List[0].Test.GetType() == a_typ)
                        {
                            foreach (var lf in dic.List)
                            {
                                if (!dicRet.ContainsKey(lf.Test.Identification))
                                {
                                    dicRet.Add(lf.Test.Identification, new List<CWrapperTestBase>());
                                }
                                dicRet[lf.Test.Identification].Add(lf.Test);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return dicRet;
        }
        /// <summary>
        /// One wrapper per multi-use file; a second file with the same Identification throws inside
        /// the try, leaving the result partial.
        /// </summary>
        protected Dictionary<Guid, CWrapperTestBase> CreateListOfMultiUseTestsInProject(Type a_typ)
        {
            var dicRet = new Dictionary<Guid, CWrapperTestBase>();
            try
            {
                foreach (var dic in m_dicLoadedTestFiles.Values)
                {
                    if (dic.CountUsedFiles > 1 && dic.List[0].Test.GetType() == a_typ)
                    {
                        dicRet.Add(dic.List[0].Test.Identification, dic.List[0].Test);
                    }
                }
            }
            catch (Exception)
            {
            }
            return dicRet;
        }
        /// <summary>
        /// With a negative index the control's ListTests is cleared and rebuilt from the tree
        /// children in order. Otherwise only the child at a_iIndex is inserted and the list is
        /// renumbered.
        /// </summary>
        protected void UpdateListTreeItemAdd(TreeItem ti, int a_iIndex = -1)
        {
            TestControlDataObject? tcdoParent = ti.Data as TestControlDataObject;
            if (tcdoParent != null)
            {
                if (a_iIndex < 0)
                {
                    if (tcdoParent.Data.ListTests.Value.Count > 0)
                    {
                        tcdoParent.Data.ListTests.ClearList(true);
                    }
                    int iIndex = 0;
                    foreach (var tiChild in ti.Items)
                    {
                        DataObjectBase? child = tiChild.Data as DataObjectBase;
                        tcdoParent.Data.ListTests.Insert(-1, iIndex++, child.IdentTestExt);
                    }
                }
                else
                {
                    var child = ti.Items[a_iIndex].Data as DataObjectBase;
                    tcdoParent.Data.ListTests.Insert(a_iIndex, 0, child.IdentTestExt);
                    tcdoParent.Data.ListTests.ReArrange(false);
                }
            }
        }
        /// <summary>
        /// Removes the entry at a_iIndex from the control's list; the tree item itself is removed
        /// by the caller.
        /// </summary>
        protected void UpdateListTreeItemDel(TreeItem ti, int a_iIndex)
        {
            TestControlDataObject? tcdoParent = ti.Data as TestControlDataObject;
            if (tcdoParent != null)
            {
                tcdoParent.Data.ListTests.RemoveAt(a_iIndex, true);
            }
        }
        /// <summary>
        /// Creates another tree node for an already loaded file by adding a new instance to its
        /// entry, which is how multi-use copies are made. Null when the file is not registered or
        /// the wrapper is of another type.
        /// </summary>
        protected TreeItem CreateTreeItemFrom(DataObjectBase a_dob)
        {
            if (m_dicLoadedTestFiles.ContainsKey(a_dob.DataRoot.FileName))
            {
                var lf = m_dicLoadedTestFiles[a_dob.DataRoot.FileName].CreateAndAddNewInstance(null);
                if (lf.Test is CWrapperTestControl)
                {
                    TreeItem t = new TreeItem
                    {
                        Data = new TestControlDataObject(this)
                                       {
                                           Data = (CWrapperTestControl)lf.Test,
                                           Caption = ((CWrapperTestControl)lf.Test).Ref.Header.Name,
                                           IsInvalid = false,
                                           IsChanged = !lf.Test.IsWorkingAndOriginalEqual(),
                                           IsRoot = false
                                       },
                        ToolTip = ((CWrapperTestControl)lf.Test).ToString()
                    };
                    t.IsSelectedChanged += OnSelectedTreeNode;
                    return t;
                }
                if (lf.Test is CWrapperTestInstruction)
                {
                    TreeItem t = new TreeItem
                    {
                        Data = new TestInstructionDataObject(this)
                        {
                            Data = (CWrapperTestInstruction)lf.Test,
                            Caption = ((CWrapperTestInstruction)lf.Test).Ref.Header.Name,
                            IsInvalid = false,
                            IsChanged = !lf.Test.IsWorkingAndOriginalEqual(),
                            IsRoot = false
                        },
                        ToolTip = ((CWrapperTestInstruction)lf.Test).ToString()
                    };
                    t.IsSelectedChanged += OnSelectedTreeNode;
                    return t;
                }
            }
            return null;
        }
        /// <summary>
        /// Detaches change handling and deletes the instance; the file must be registered, since
        /// the dictionary indexer throws for a missing key.
        /// </summary>
        protected bool DeleteTreeItemFrom(DataObjectBase a_dob)
        {
            a_dob.RemoveFromChangeHandler();
            return m_dicLoadedTestFiles[a_dob.DataRoot.FileName].Delete(a_dob.IdentTestExt);
        }
        /// <summary>
        /// Deep-copies a subtree with new instances. Children are added before
        /// UpdateListTreeItemAdd rebuilds each new control's list, so the list follows the copied
        /// children.
        /// </summary>
        protected void IterateAllChildrenAdd(TreeItem tiRoot, TreeItem ti)
        {
            TreeItem tiNew = CreateTreeItemFrom(ti.Data as DataObjectBase);
            tiRoot.Items.Add(tiNew);
            foreach (var tiChild in ti.Items)
            {
                IterateAllChildrenAdd(tiNew, tiChild);
            }
            UpdateListTreeItemAdd(tiNew);
        }
        /// <summary>
        /// Unsubscribes and releases the instances of the whole subtree; removing the tree items is
        /// left to the caller.
        /// </summary>
        protected void IterateAllChildrenDel(TreeItem tiDel)
        {
            tiDel.IsSelectedChanged -= OnSelectedTreeNode;

            DeleteTreeItemFrom(tiDel.Data as DataObjectBase);
            foreach (var tiChild in tiDel.Items)
            {
                IterateAllChildrenDel(tiChild);
            }
        }
        /// <summary>
        /// Copies the subtree of a_dobAddObj into the control with the given IdentTestExt at
        /// a_iIndex; an index out of range appends. Failures are shown in a message box.
        /// </summary>
        protected void DoSyncAddTests(string a_IdentTestExt_TargetObj, int a_iIndex, DataObjectBase a_dobAddObj)
        {
            try
            {
                TreeItem tiTargetTCDO = (TreeItem)FindKeyObject(a_IdentTestExt_TargetObj, Tree, true);
                TreeItem tiNew = new TreeItem();
                IterateAllChildrenAdd(tiNew, (TreeItem)FindKeyObject(a_dobAddObj, Tree, false));
                if (a_iIndex >= 0 && a_iIndex < tiTargetTCDO.Items.Count)
                {
                    tiTargetTCDO.Items.Insert(a_iIndex, tiNew.Items[0]);
                }
                else
                {
                    tiTargetTCDO.Items.Add(tiNew.Items[0]);
                }
                UpdateListTreeItemAdd(tiTargetTCDO, a_iIndex);
                (tiTargetTCDO.Data as DataObjectBase).CheckChanged();
            }
            catch (Exception ex)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show($"DoSyncAddTests() fails - {ex.Message}");
            }
        }
        /// <summary>
        /// Releases the subtree at a_iIndex of the given control, then removes its list entry and
        /// tree item; exceptions are ignored.
        /// </summary>
        protected void DoSyncDelTests(string a_IdentTestExt_TargetObj, int a_iIndex)
        {
            try
            {
                TreeItem tiTargetTCDO = (TreeItem)FindKeyObject(a_IdentTestExt_TargetObj, Tree, true);
                TreeItem tiRemove = tiTargetTCDO.Items[a_iIndex];
                IterateAllChildrenDel(tiRemove);
                UpdateListTreeItemDel(tiTargetTCDO, a_iIndex);
                tiTargetTCDO.Items.Remove(tiRemove);
                (tiTargetTCDO.Data as DataObjectBase).CheckChanged();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Tuple fields: moved item, source control, source index, target control, target index. A
        /// null target means the move stayed inside the source. Across controls, the item is
        /// deleted in the other occurrences of the source and added in the other occurrences of the
        /// target. Within one control, each other occurrence moves its item from the old index to
        /// the new one and renumbers its list.
        /// </summary>
        protected void DoSyncTreeData((TreeItem, TestControlDataObject, int, TestControlDataObject, int) a_syncData, Dictionary<Guid, List<CWrapperTestBase>> a_dicMultiUseTestControls)
        {
            try
            {
                // Example: a drag within one control leaves the target null, so it becomes the
                // source and the move branch is taken.
                a_syncData.Item4 = a_syncData.Item4 == null ? a_syncData.Item2 : a_syncData.Item4;
                if (a_syncData.Item4 != a_syncData.Item2)
                {
                    if (a_syncData.Item2 != null && a_dicMultiUseTestControls.ContainsKey(a_syncData.Item2.Identification))
                    {
                        foreach (var test in a_dicMultiUseTestControls[a_syncData.Item2.Identification])
                        {
                            if (a_syncData.Item2.IdentTestExt != test.IdentTestExt)
                            {
                                DoSyncDelTests(test.IdentTestExt, a_syncData.Item3);
                            }
                        }
                    }
                    if (a_syncData.Item4 != null && a_dicMultiUseTestControls.ContainsKey(a_syncData.Item4.Identification))
                    {
                        DataObjectBase dobDragged = a_syncData.Item1.Data as DataObjectBase;
                        foreach (var tests in a_dicMultiUseTestControls[a_syncData.Item4.Identification])
                        {
                            if (a_syncData.Item4.IdentTestExt != tests.IdentTestExt)
                            {
                                DoSyncAddTests(tests.IdentTestExt, a_syncData.Item5, dobDragged);
                            }
                        }
                    }
                }
                else
                {
                    if (a_syncData.Item2 != null && a_dicMultiUseTestControls.ContainsKey(a_syncData.Item2.Identification))
                    {
                        foreach (var tests in a_dicMultiUseTestControls[a_syncData.Item2.Identification])
                        {
                            if (a_syncData.Item2.IdentTestExt != tests.IdentTestExt)
                            {
                                TreeItem tiTargetTCDO = (TreeItem)FindKeyObject(tests.IdentTestExt, Tree, true);
                                TreeItem tiRemove = tiTargetTCDO.Items[a_syncData.Item3];
                                tiTargetTCDO.Items.RemoveAt(a_syncData.Item3);
                                tiTargetTCDO.Items.Insert(a_syncData.Item5, tiRemove);
                                ((TestControlDataObject)tiTargetTCDO.Data).Data.ListTests.RemoveAt(a_syncData.Item3, true);
                                ((TestControlDataObject)tiTargetTCDO.Data).Data.ListTests.Insert(a_syncData.Item5, 0, ((DataObjectBase)tiRemove.Data).IdentTestExt);
                                ((TestControlDataObject)tiTargetTCDO.Data).Data.ListTests.ReArrange(true);
                                (tiTargetTCDO.Data as DataObjectBase).CheckChanged();
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Mirrors a tree move in the ListTests lists. The entry's key, absolute file path and
        /// repetition are taken from the source and the entry is removed. It is reinserted into the
        /// source when the parent did not change, otherwise into the target. Multi-use copies are
        /// then synced. Exceptions are swallowed.
        /// </summary>
        protected void UpdateTestControlData(TreeItem a_parentSourceObject, int a_iIdxRemove, TreeItem a_parentDropTarget, int a_iIdxInsert, TreeItem a_draggedObject)
        {
            try
            {
                (TreeItem, TestControlDataObject, int, TestControlDataObject, int) syncData = (a_draggedObject, null, a_iIdxRemove, null, a_iIdxInsert);
                CTestControl.CWrapperItemTest wit = null;
                (bool IsValid, string Key, string FileName, uint Repetition) witData = (false, "", "", 0u);
                if (a_parentSourceObject != null)
                {
                    TestControlDataObject? tcdoParent = a_parentSourceObject.Data as TestControlDataObject;
                    if (tcdoParent != null)
                    {
                        CTestControl.CWrapperTestControl wtc = tcdoParent.Data;
                        string strPath = Path.GetDirectoryName(tcdoParent.DataRoot.FileName);
                        wit = wtc.ListTests[a_iIdxRemove];
                        witData.Key = wit.Ref.KeyNameTestFile;
                        // The file path is made absolute so the target can store it relative to
                        // its own directory, which is passed to Insert.
                        witData.FileName = TestData.CTestLoader.ConvertToAbsolutePathToParent(strPath, tcdoParent.Data.Ref.DicTestFiles[wit.Ref.KeyNameTestFile]);
                        witData.Repetition = wit.Ref.TestRepetition;
                        witData.IsValid = true;
                        wtc.ListTests.RemoveAt(a_iIdxRemove, false);
                        if (a_parentSourceObject == a_parentDropTarget)
                        {
                            wtc.ListTests.Insert(a_iIdxInsert, wit.ID, wit.IdentTestExt, witData.Key, witData.FileName, strPath, witData.Repetition);
                        }
                        tcdoParent.ChangeNotice("Drag&Drop-ParameterSource-UpdateTestControlData");
                        syncData.Item2 = tcdoParent;
                    }
                }
                if (a_parentDropTarget != null && a_parentSourceObject != a_parentDropTarget)
                {
                    TestControlDataObject tcdoParent = a_parentDropTarget.Data as TestControlDataObject;
                    if (tcdoParent != null)
                    {
                        CTestControl.CWrapperTestControl wtc = tcdoParent.Data;
                        string strPath = Path.GetDirectoryName(tcdoParent.DataRoot.FileName);
                        wtc.ListTests.Insert(a_iIdxInsert, wit.ID, wit.IdentTestExt, witData.Key, witData.FileName, strPath, witData.Repetition);
                        tcdoParent.ChangeNotice("Drag&Drop-Target-UpdateTestControlData");
                        syncData.Item4 = tcdoParent;
                    }
                }
                Dictionary<Guid, List<CWrapperTestBase>> dicRetCTC = CreateListOfMultiUseTestsInProjectExt(typeof(CTestControl.CWrapperTestControl));
                if ((syncData.Item2 != null && dicRetCTC.ContainsKey(syncData.Item2.Identification)
                    || (syncData.Item4 != null && dicRetCTC.ContainsKey(syncData.Item4.Identification))))
                {
                    // The moved item is looked up again by ident before syncing.
                    TreeItem ti = FindKeyObject(wit.IdentTestExt, Tree, true);
                    if (syncData.Item1 != ti) { syncData.Item1 = ti; }
                    DoSyncTreeData(syncData, dicRetCTC);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Recursively creates tree nodes for a hierarchy level. Controls that have a sub-hierarchy
        /// become control nodes and recurse; instructions become leaf nodes. Wrappers are taken
        /// from the loaded-files dictionary, so the nodes use the registered instances. A control
        /// without a sub-hierarchy is skipped.
        /// </summary>
        private void BuildTree(Dictionary<string, TestData.CTestLoader.ItemLoadedFiles> dicLoadedFiles, TreeItemList tree, TestData.CTestLoader.CItemTestHierarchie item)
        {
            try
            {
                if (item.Test is CTestControl.CWrapperTestControl && item.ListHierarchie != null)
                {
                    foreach (var subitem in item.ListHierarchie)
                    {
                        if (subitem.Test is CTestControl.CWrapperTestControl && subitem.ListHierarchie != null)
                        {
                            CTestControl.CWrapperTestControl sectle = (CTestControl.CWrapperTestControl)GetReferenceTestFile(dicLoadedFiles, typeof(CTestControl.CWrapperTestControl), subitem.Test.IdentTestExt, subitem.Test.FileName);

                            TreeItem ti = new TreeItem() { Data = new TestControlDataObject(this) { Data = sectle, IsInvalid = false, IsChanged = !sectle.IsWorkingAndOriginalEqual() }, ToolTip = sectle.ToString() };
                            ti.IsSelectedChanged += OnSelectedTreeNode;
                            tree.Add(ti);
                            BuildTree(dicLoadedFiles, ti.Items, subitem);
                        }
                        else if (subitem.Test is CWrapperTestInstruction)
                        {
                            CWrapperTestInstruction tle = (CWrapperTestInstruction)GetReferenceTestFile(dicLoadedFiles, typeof(CWrapperTestInstruction), subitem.Test.IdentTestExt, subitem.Test.FileName);

                            TreeItem ti = new TreeItem() { Data = new TestInstructionDataObject(this) { Data = tle, IsInvalid = false, IsChanged = !tle.IsWorkingAndOriginalEqual() }, ToolTip = tle.ToString() };
                            ti.IsSelectedChanged += OnSelectedTreeNode;
                            tree.Add(ti);
                        }
                    }
                }
                else if (item.Test is CWrapperTestInstruction)
                {
                    CWrapperTestInstruction tle = (CWrapperTestInstruction)GetReferenceTestFile(dicLoadedFiles, typeof(CWrapperTestInstruction), item.Test.IdentTestExt, item.Test.FileName);

                    TreeItem ti = new TreeItem() { Data = new TestInstructionDataObject(this) { Data = tle, IsInvalid = false, IsChanged = !tle.IsWorkingAndOriginalEqual() }, ToolTip = tle.ToString() };
                    ti.IsSelectedChanged += OnSelectedTreeNode;
                    tree.Add(ti);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Creates a temporary root holding one node for the loader's top test, with its subtree
        /// for a control, and returns it with the build time in milliseconds. On failure a message
        /// box is shown and (null, 0) is returned.
        /// </summary>
        private (TreeItem, double) BuildTestTree(Dictionary<string, TestData.CTestLoader.ItemLoadedFiles> dicLoadedFiles, TestData.CTestLoader a_instTest)
        {
            TreeItem root = new TreeItem();
            try
            {
                DateTime startTime = DateTime.Now;
                if (a_instTest.TestHierarchie.Test is CTestControl.CWrapperTestControl && a_instTest.TestHierarchie.ListHierarchie != null)
                {
                    CTestControl.CWrapperTestControl sectle = (CTestControl.CWrapperTestControl)GetReferenceTestFile(dicLoadedFiles, typeof(CTestControl.CWrapperTestControl), a_instTest.TestHierarchie.Test.IdentTestExt, a_instTest.TestHierarchie.Test.FileName);
                    TreeItem tiRoot = new TreeItem
                    {
                        Data = new TestControlDataObject(this)
                        {
                            Data = sectle,
                            Caption = sectle.Ref.Header.Name,
                            IsInvalid = false,
                            IsChanged = !sectle.IsWorkingAndOriginalEqual(),
                            IsRoot = true,
                        },
                        ToolTip = sectle.ToString()
                    };
                    tiRoot.IsSelectedChanged += OnSelectedTreeNode;
                    root.Items.Add(tiRoot);
                    BuildTree(dicLoadedFiles, tiRoot.Items, a_instTest.TestHierarchie);
                }
                else if (a_instTest.TestHierarchie.Test is CWrapperTestInstruction)
                {
                    CWrapperTestInstruction tle = (CWrapperTestInstruction)GetReferenceTestFile(dicLoadedFiles, typeof(CWrapperTestInstruction), a_instTest.TestHierarchie.Test.IdentTestExt, a_instTest.TestHierarchie.Test.FileName);
                    TreeItem tiRoot = new TreeItem
                    {
                        Data = new TestInstructionDataObject(this)
                        {
                            Data = tle,
                            Caption = tle.Ref.Header.Name,
                            IsInvalid = false,
                            IsChanged = !tle.IsWorkingAndOriginalEqual(),
                        },
                        ToolTip = tle.ToString()
                    };
                    tiRoot.IsSelectedChanged += OnSelectedTreeNode;
                    root.Items.Add(tiRoot);
                }
                double dms = (DateTime.Now - startTime).TotalMilliseconds;
                return (root, dms);
            }
            catch (Exception ex)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show($"BuildTestTree() fails - {ex.Message}");
            }
            return (null, 0);
        }
        #endregion
        #endregion
        #endregion

        #region Eventhandler

        protected virtual void DoChangeTestData(string a_strIdent, string a_strDescription)
        {
            OnChangeTestData?.Invoke(a_strIdent, a_strDescription);
        }

        protected virtual void DoUpdateSelectedTreeNode(CTestBase a_selected)
        {
            OnSelectedTestNode?.Invoke(a_selected);
        }
        /// <summary>
        /// Commands whose name ends in "ASYNC", in any case, are queued on the dispatcher; all
        /// others are raised synchronously.
        /// </summary>
        protected virtual void DoSendCommand(IProcessCommand.tagCommand a_cmd, object a_value = null)
        {
            string strCmd = a_cmd.ToString();
            if (strCmd != null && strCmd.ToUpper().EndsWith("ASYNC"))
            {
                Application.Current.Dispatcher.InvokeAsync(() => { OnSendCommand?.Invoke(a_cmd, a_value); });
            }
            else
            {
                OnSendCommand?.Invoke(a_cmd, a_value);
            }
        }

        /// <summary>
        /// Acts only when an item becomes selected. It injects an edit helper bound to the item's
        /// ident and this view model, raises OnSelectedTestNode, picks the layout state from the
        /// test type, and forces a garbage collection.
        /// </summary>
        private void OnSelectedTreeNode(object sender, EventArgs e)
        {
            TreeItem? ti = sender as TreeItem;
            DataObjectBase? dob = ti?.Data as DataObjectBase;
            if (dob != null && ti != null)
            {
                if (ti.IsSelected)
                {
                    Trace.WriteLine($"OnSelectedTreeNode ({dob.Caption}) - Start - {DateTime.Now.ToString("HH.mm.ss.fff")}");
                    if (dob.DataRoot != null && dob.DataRoot != null)
                    {
                        ((ITestBaseEditHelper)dob.DataRoot).InjectEditHelper(new CTestBaseEditHelper(dob.IdentTestExt, this));
                        DoUpdateSelectedTreeNode(dob.DataRoot);
                        if (dob.DataRoot is CTestControl)
                        {
                            m_State = AutoTestAddOnV2Window.StateLayout.TestSteuerung;
                        }
                        else if (dob.DataRoot is CTestInstruction)
                        {
                            m_State = AutoTestAddOnV2Window.StateLayout.TestDaten;
                        }
                        else
                        {
                            m_State = AutoTestAddOnV2Window.StateLayout.Undef;
                        }
                        GC.Collect();
                    }
                    Trace.WriteLine($"OnSelectedTreeNode ({dob.Caption}) - End - {DateTime.Now.ToString("HH.mm.ss.fff")}");
                }
            }
        }

        /// <summary>
        /// gets fired from the execution control unit when its running status changes
        /// </summary>
        /// <param name="sender">the new running status as EControlUnitRunningStatus</param>
        /// <param name="e">passed on to FlagRunningStatusChanged</param>
        private void OnFlagRunningStatusChanged(object sender, EventArgs e)
        {
            // The control unit passes the boxed status as sender; other senders are ignored.
            if (sender != null && sender is EControlUnitRunningStatus)
            {
                m_RunningStatus = new CExecutionStatus((EControlUnitRunningStatus)sender);
                FlagRunningStatusChanged?.Invoke(m_RunningStatus, e);
            }
        }

        private void GlobalEventsProvider_SelectEditTest(object? sender, EventArgs e)
        {
            var objectRef = sender as CTestBase;
            if (objectRef == null)
            {
                return;
            }
            // Selects the node whose header guid matches the sending test; senders that are not
            // tests are ignored.
            SelectTest(objectRef.Header.IdentTest);
        }

        #endregion

        #region Buttons Savedata CanExecutes

        public bool CanSaveCommand { get; set; }
        public bool CanRemoveAllCommand { get; set; }
        public bool CanOptionCommand { get; set; }
        public bool CanSearchCommand { get; set; }
        public bool CanHelpCommand { get; set; }

        private bool CanExecuteDoSaveCommand(object parameter)
        {
            return CanSaveCommand;
        }

        private bool CanExecuteRemoveAllCommand(object parameter)
        {
            // Enabled when the tree has items, because CanRemoveAllCommand is read negated.
            return !CanRemoveAllCommand && Tree.Count() > 0;
        }

        /// <summary>
        /// Checks every loaded file for write access off the UI thread before saving. Any locked
        /// file cancels the whole save and is listed, at most 5 names: with 7 locked files, 5 names
        /// are shown plus "... and 2 more files".
        /// </summary>
        private async void ExecuteDoSaveCommand(object parameter)
        {
            var fileAccessResults = await CheckFileAccessAsync();
            var lockedFiles = fileAccessResults;

            if (lockedFiles.Any())
            {
                var message = string.Join("\n", lockedFiles.Take(5).Select(f => " • " + f));
                if (lockedFiles.Count > 5)
                    message += $"\n... and {lockedFiles.Count - 5} more files";

                CMessageBox.Show(
                    $"The following files couldn't be saved, because they are being used by another process:\n\n{message}",
                    GetString("strAutoTestAddonWindowV2Title"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                return;
            }
                await SaveTestProject(null);
        }

        /// <summary>
        /// Opens the file exclusively for read and write; any failure returns false, including a
        /// missing file, because FileMode.Open throws FileNotFoundException, which is an
        /// IOException.
        /// </summary>
        private bool CanWriteToFile(string filePath)
        {
            try
            {
                // Versuch, die Datei exklusiv zu öffnen
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return true;
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Datei ist schreibgeschützt oder hat keine Schreibrechte
                return false;
            }
            catch (IOException)
            {
                // Datei ist gesperrt oder wird von einem anderen Prozess verwendet
                return false;
            }
            catch (Exception)
            {
                // Sonstige Fehler
                return false;
            }
        }

        /// <summary>
        /// Tests every key of the loaded-files dictionary (full paths) on a worker thread and
        /// returns only the file names that failed.
        /// </summary>
        private async Task<List<string>> CheckFileAccessAsync()
        {
            var lockedFiles = new List<string>();

            await Task.Run(() =>
            {
                foreach (var strFilekey in m_dicLoadedTestFiles.Keys)
                {
                    if (!CanWriteToFile(strFilekey))
                    {
                        lockedFiles.Add(Path.GetFileName(strFilekey));
                    }
                }
            });

            return lockedFiles;
        }

        private void ExecuteRemoveAllCommand(object parameter)
        {
            // The question is asked only when something is unsaved; answering No keeps all tests.
            if (AnyTestHasChanges() && CMessageBox.Show("WARNING!\nYou have unsaved changes!\nDo you really want to remove all tests?", GetString("strAutoTestAddonWindiwV2Title"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == MessageBoxResultEx.No)
            {
                return;
            }
            if (RemoveRootTest().Count > 0)
            {
                if (m_instTestExecution?.ExecutionViewModel != null)
                {
                    // After the last root is gone, the execution list is replaced with an empty
                    // one.
                    if (Tree.Count == 0)
                    {
                        m_instTestExecution.ExecutionViewModel.SetTests(new List<CExecutionContainerBase>(), false);
                    }
                }
            }
            GC.Collect();
        }

        private void Zip_OnUpdate(string a_strMessage)
        {
            m_dlg?.WriteText(a_strMessage);
        }

        #endregion

        #region Options

        private bool CanExecuteDoOptionCommand(object parameter)
        {
            return CanOptionCommand == true;
        }

        /// <summary>
        /// Edits a clone so that cancelling leaves the options untouched. On OK it sends the
        /// develop or normal mode command, stores the clone and writes it to the config file.
        /// </summary>
        public void ExecuteDoOptionCommand(object parameter)
        {
            AppHelper.SETTINGS.DATA.Option = AppHelper.ReadOptionCfg(); //reload. Otherweise any option change (e.g. via scripting) will be overwritten on save
            var otmp = AppHelper.SETTINGS.DATA.Option.Clone();
            var dlgEdit = new DlgEditPropertiesGrid(otmp) { Title = m_rm.getString("strEditAddOnProperties") };
            var rslt = dlgEdit.ShowDialog();
            if (rslt.HasValue && rslt.Value == true && otmp is Config)
            {
                DoSendCommand(((Config)otmp).IsDevelopMode ? IProcessCommand.tagCommand.DevelopMode : IProcessCommand.tagCommand.NormalMode);
                AppHelper.SETTINGS.DATA.Option = (Config)otmp;
                AppHelper.WriteOptionCfg(AppHelper.SETTINGS.DATA.Option);
            }
        }

        #endregion

        #region Help

        private bool CanExecuteDoHelpCommand(object parameter)
        {
            return CanHelpCommand == true;
        }

        /// <summary>
        /// Opens the configured help URL through the shell; any failure (bad URI or no handler)
        /// shows a message. The cursor is reset in both cases.
        /// </summary>
        private void ExecuteDoHelpCommand(object parameter)
        {
            SetWaitCursor(true);
            try
            {
                Uri uri = new Uri(AppHelper.SETTINGS.DATA.Option.HelpWebSite);
                Process pr = Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
                if (pr != null)
                {
                    WindowHelper.BringProcessToFront(pr);
                }
            }
            catch
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("no helper documentation available");
            }
            SetWaitCursor(false);
        }

        #endregion

        #region Search

        private bool CanExecuteDoSearchCommand(object parameter)
        {
            return CanSearchCommand == true;
        }

        /// <summary>
        /// Takes the next match under the lock, then expands its ancestors and selects it outside
        /// the lock.
        /// </summary>
        private void ExecuteDoSearchCommand(object parameter)
        {
            (TreeItem, string) retPair = default;
            lock (m_oLock)
            {
                if (m_SearchInstance != null)
                {
                    retPair = m_SearchInstance.GetItem();
                }
            }
            if (retPair.Item1 != null)
            {
                retPair.Item1.ExpandAncestors(true);
                retPair.Item1.IsSelected = true;
            }
        }
        #endregion

        #region Helper

        /// <summary>
        /// Cancels closing unless the user confirms with Yes, and No is the default button. Errors
        /// are swallowed, so closing then goes ahead.
        /// </summary>
        public void OnAppClosingEvent(object sender, IXRIRIO.TV4Interfaces.CAppClosingEventArgs e)
        {
            try
            {
                if (AnyTestHasChanges() == true)
                {
                    if (Xceed.Wpf.Toolkit.MessageBox.Show(GetString("strMessageBoxTestControlChangedAndExit"), GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) != MessageBoxResult.Yes)
                    {
                        e.cancelClosing = true;
                    }
                }
            }
            catch
            { }
        }

        #endregion

        #region IMainViewModelInitialize

        /// <summary>
        /// Classifies a file by the tables in its XML: "Watch_Param" means instruction and
        /// "Testfiles" means control, checked in that order. Null when neither is present or the
        /// file cannot be read.
        /// </summary>
        public static Type DetermineTypTestFile(string a_strFileName)
        {
            try
            {
                CTurboDataSet ds = new CTurboDataSet();
                ds.readXml(a_strFileName);
                if (ds.getTable("Watch_Param") != null)
                {
                    return typeof(CTestInstruction);
                }
                else if (ds.getTable("Testfiles") != null)
                {
                    return typeof(CTestControl);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Translated display name of a special parameter from the drag-and-drop config for the
        /// current module. Null when there is no manager, module or match, or no translation key
        /// exists.
        /// </summary>
        public string HandleSpecialParameterName(int a_id)
        {
            if (m_dragDropFolderManager != null)
            {
                CDragDropFolderManager.CModule refSDC = m_dragDropFolderManager.GetReferenceOfCurrentModul(m_instDatabase.moduleName);
                if (refSDC != null)
                {
                    int idSearch = a_id;
                    List<CDragDropFolderManager.ItemParameter> found = refSDC.FindItemParametersFromID(idSearch);
                    if (found.Count > 0 && !string.IsNullOrEmpty(found[0].IdentTranslateLang) && m_rm.containsString(found[0].IdentTranslateLang))
                    {
                        return m_rm.getString(found[0].IdentTranslateLang);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Data roots of all control nodes, depth-first.
        /// </summary>
        public List<CTestBase> GenerateListOfTests()
        {
            List<CTestBase> lt = new List<CTestBase>();
            FindAllTest(lt, this.Tree, (x) => { return x.DataRoot is CTestControl; });
            return lt;
        }

        /// <summary>
        /// Runs three checks and reports them. Test 1 compares each control's list idents with its
        /// tree children, in order. Test 2 compares tree idents with the loaded instances in both
        /// directions. Test 3 checks each list entry's instance and key path. Errors go to a
        /// timestamped log file; a summary is shown, and the log opens in Notepad when errors
        /// exist.
        /// </summary>
        protected void CheckProjectConsistency()
        {
            StringBuilder sbErrors = new StringBuilder();
            List<string> listTest1Errors = new List<string>();
            List<string> listTest3Errors = new List<string>();
            StringBuilder sbSummary = new StringBuilder();
            List<KeyValuePair<string, List<List<string>>>> listCompare = new List<KeyValuePair<string, List<List<string>>>>();
            List<KeyValuePair<TreeItem, TestControlDataObject>> listTestControls = new List<KeyValuePair<TreeItem, TestControlDataObject>>();
            FindAllTestControls(listTestControls, Tree);

            foreach (var kvTC in listTestControls)
            {
                List<string> listIdentsData = new List<string>();
                // Entry checks run only when both lists and the tree children have equal counts;
                // otherwise a single count error is recorded.
                if (kvTC.Value.Data.ListTests.Value.Count == kvTC.Value.Data.Ref.ListTests.Count)
                {
                    if (kvTC.Value.Data.ListTests.Value.Count == kvTC.Key.Items.Count)
                    {
                        string strFileName = kvTC.Value.DataRoot.FileName;
                        for (int i = 0; i < kvTC.Value.Data.ListTests.Value.Count; i++)
                        {
                            try
                            {
                                CTestControl.CWrapperItemTest wit = kvTC.Value.Data.ListTests[i];
                                CItemTest itemTest = kvTC.Value.Data.Ref.ListTests[i];
                                DataObjectBase dob = kvTC.Key.Items[i].Data as DataObjectBase;
                                listIdentsData.Add(wit.IdentTestExt);
                                bool isIdentTestOk = false;
                                string strIdentError = "";
                                if (m_dicLoadedTestFiles.ContainsKey(dob.DataRoot.FileName))
                                {
                                    if (m_dicLoadedTestFiles[dob.DataRoot.FileName].List.FirstOrDefault(x => x.Test.IdentTestExt == wit.IdentTestExt) != null)
                                    {
                                        isIdentTestOk = true;
                                    }
                                    else
                                    {
                                        strIdentError = wit.IdentTestExt;
                                    }
                                }
                                bool isKeyNameTestFile = false;
                                string strKeyError = "";
                                if (kvTC.Value.Data.Ref.DicTestFiles.ContainsKey(itemTest.KeyNameTestFile))
                                {
                                    string strContent = kvTC.Value.Data.Ref.DicTestFiles[itemTest.KeyNameTestFile];
                                    string strAbsolute = TestData.CTestLoader.ConvertToAbsolutePathToParent(Path.GetDirectoryName(strFileName), strContent);
                                    if (strAbsolute == dob.DataRoot.FileName)
                                    {
                                        isKeyNameTestFile = true;
                                    }
                                    else if (dob.DataRoot.FileName.ToUpper().Contains("_testdummy__".ToUpper()))
                                    {
                                        isKeyNameTestFile = true;
                                    }
                                    else
                                    {
                                        strKeyError = strAbsolute + " <==> " + dob.DataRoot.FileName;
                                    }
                                }
                                if (!isIdentTestOk)
                                {
                                    listTest3Errors.Add($"{kvTC.Value.ToString()} fails (isIdentTestOk= {isIdentTestOk.ToString()}): {strIdentError}");
                                }
                                if (!isKeyNameTestFile)
                                {
                                    listTest3Errors.Add($"{kvTC.Value.ToString()} fails (isKeyNameTestFile={isKeyNameTestFile.ToString()}): {strKeyError}");
                                }
                            }
                            catch (Exception ex)
                            {
                                listTest3Errors.Add($"{kvTC.Value.ToString()} fails ({ex.Message})");
                            }
                        }
                    }
                    else
                    {
                        listTest3Errors.Add($"{kvTC.Value.ToString()} fails (ListTests != Items)");
                    }
                }
                else
                {
                    listTest3Errors.Add($"{kvTC.Value.ToString()} fails (ListTests != ListTests)");
                }

                List<string> listIdentsTree = new List<string>();
                foreach (var ti in kvTC.Key.Items)
                {
                    DataObjectBase dobTree = ti.Data as DataObjectBase;
                    if (dobTree != null)
                    {
                        listIdentsTree.Add(dobTree.IdentTestExt);
                    }
                }
                if (listIdentsData.Count != listIdentsTree.Count)
                {
                    listCompare.Add(new KeyValuePair<string, List<List<string>>>(kvTC.Key.ToString() + " - [Anzahl unterschiedlich]", new List<List<string>>() { listIdentsData, listIdentsTree }));
                }
                else
                {
                    int iDiffCount = 0;
                    for (int i = 0; i < listIdentsData.Count; i++)
                    {
                        if (listIdentsTree[i] != listIdentsData[i])
                        {
                            iDiffCount++;
                        }
                    }
                    if (iDiffCount > 0)
                    {
                        listCompare.Add(new KeyValuePair<string, List<List<string>>>(kvTC.Key.ToString() + " - [nicht identisch]", new List<List<string>>() { listIdentsData, listIdentsTree }));
                    }
                    else
                    {
                        listCompare.Add(new KeyValuePair<string, List<List<string>>>(kvTC.Key.ToString() + " - [OK]", new List<List<string>>() { listIdentsData, listIdentsTree }));
                    }
                }
            }

            foreach (var kvCompare in listCompare)
            {
                if (!kvCompare.Key.Contains(" - [OK]"))
                {
                    int iLength = kvCompare.Key.Length - " - [OK]".Length;
                    listTest1Errors.Add(kvCompare.Key.Substring(0, iLength));
                }
            }

            List<string> listNotInLoadedFiles = new List<string>();
            Dictionary<string, object> dicLoadedIdents = new Dictionary<string, object>();
            try
            {
                List<DataObjectBase> listDob = new List<DataObjectBase>();
                FindAllTest(listDob, Tree);
                foreach (var loadedFiles in m_dicLoadedTestFiles.Values)
                {
                    if (loadedFiles != null)
                    {
                        foreach (var loadedFile in loadedFiles.List)
                        {
                            // Add throws on a repeated ident; the catch then leaves Test 2 with
                            // only part of its data.
                            dicLoadedIdents.Add(loadedFile.Test.IdentTestExt, null);
                        }
                    }
                }
                // Idents found in the tree are removed from the set, so what remains are loaded
                // instances without a tree node.
                foreach (var dob in listDob)
                {
                    if (dicLoadedIdents.ContainsKey(dob.IdentTestExt))
                    {
                        dicLoadedIdents.Remove(dob.IdentTestExt);
                    }
                    else
                    {
                        listNotInLoadedFiles.Add(dob.IdentTestExt);
                    }
                }
            }
            catch (Exception)
            {
            }

            if (listTest1Errors.Count > 0)
            {
                sbErrors.AppendLine("============================================================");
                foreach (var str in listTest1Errors)
                {
                    sbErrors.AppendLine(str);
                }
            }
            if (listNotInLoadedFiles.Count > 0)
            {
                sbErrors.AppendLine("============================================================");
                foreach (var str in listNotInLoadedFiles)
                {
                    sbErrors.AppendLine(str);
                }
            }
            if (dicLoadedIdents.Keys.Count > 0)
            {
                sbErrors.AppendLine("============================================================");
                foreach (var str in dicLoadedIdents.Keys)
                {
                    sbErrors.AppendLine(str);
                }
            }
            if (listTest3Errors.Count > 0)
            {
                sbErrors.AppendLine("============================================================");
                foreach (var str in listTest3Errors)
                {
                    sbErrors.AppendLine(str);
                }
            }

            int iErrorCount = 0;
            DateTime dtNow = DateTime.Now;
            // Log name pattern ErrorsConsistency_yyyyMMdd_HHmmss.txt in the ErrorLogs folder.
            string strLogFile = "ErrorsConsistency_" + dtNow.Year.ToString("D4") + dtNow.Month.ToString("D2") + dtNow.Day.ToString("D2") + "_" + dtNow.Hour.ToString("D2") + dtNow.Minute.ToString("D2") + dtNow.Second.ToString("D2") + ".txt";
            string strLogPath = Path.Combine(AppHelper.GetSpecialPaths("ErrorLogs"), strLogFile);

            sbSummary.AppendLine("Consistency Check");
            sbSummary.AppendLine("======================");
            sbSummary.AppendLine();
            if (listTest1Errors.Count == 0)
            {
                sbSummary.AppendLine("Test 1 - OK");
            }
            else
            {
                sbSummary.AppendLine("Test 1 - fails");
                iErrorCount += listTest1Errors.Count;
            }
            if (listNotInLoadedFiles.Count == 0 && dicLoadedIdents.Count == 0)
            {
                sbSummary.AppendLine("Test 2 - OK");
            }
            else
            {
                sbSummary.AppendLine("Test 2 - fails");
                iErrorCount += listNotInLoadedFiles.Count + dicLoadedIdents.Count;
            }
            if (listTest3Errors.Count == 0)
            {
                sbSummary.AppendLine("Test 3 - OK");
            }
            else
            {
                sbSummary.AppendLine("Test 3 - fails");
                iErrorCount += listTest3Errors.Count;
            }

            if (sbErrors.Length > 0)
            {
                using (StreamWriter writer = new StreamWriter(strLogPath, false))
                {
                    writer.Write(sbErrors.ToString());
                }
            }
            Xceed.Wpf.Toolkit.MessageBox.Show(sbSummary.ToString());
            if (iErrorCount > 0)
            {
                Process.Start("notepad.exe", strLogPath);
            }
        }

        /// <summary>
        /// Created once. It tries AutoTestAddOnV2Config.xml next to the executable, then in its
        /// AddOnConfigurations subfolder. When neither exists, the last candidate path is passed on
        /// anyway.
        /// </summary>
        protected CDragDropFolderManager InitDragDropFolderManagerForSpecialParameters()
        {
            if (m_dragDropFolderManager == null)
            {
                List<string> listConfigFiles = new List<string>();
                listConfigFiles.Add("AutoTestAddOnV2Config.xml");
                listConfigFiles.Add("AddOnConfigurations\\AutoTestAddOnV2Config.xml");
                string strConfigFile = "";
                foreach (var strFile in listConfigFiles)
                {
                    if (!string.IsNullOrEmpty(Environment.ProcessPath))
                    {
                        strConfigFile = Path.Combine(Path.GetDirectoryName(Environment.ProcessPath), strFile);
                        if (File.Exists(strConfigFile))
                        {
                            break;
                        }
                    }
                }
                m_dragDropFolderManager = new CDragDropFolderManager(strConfigFile);
            }
            return m_dragDropFolderManager;
        }

        #endregion

        /// <summary>
        /// The host sets the cursor through OnCallFunc; nothing happens when no one subscribes.
        /// </summary>
        private void SetWaitCursor(bool a_ON = false)
        {
            OnCallFunc?.Invoke("SetWaitCursor", new object[] { a_ON });
        }

        #region IMainViewModel

        /// <summary>
        /// A event that is fired when the running status of the test execution changes
        /// </summary>
        public event EventHandler FlagRunningStatusChanged;

        /// <summary>
        /// If a new test in the tree browser was selected - this event will be fired
        /// </summary>
        public event Action<CTestBase> OnSelectedTestNode;

        public event Action<IProcessCommand.tagCommand, object> OnSendCommand;
        public event Action<string> OnChangeLanguage;
        public event Action OnChangeOptions;
        public event Action<string, object[]> OnCallFunc;
        public event Action<string, string> OnChangeTestData;
        /// <summary>
        /// Falls back to the key wrapped in question marks when no resource manager exists.
        /// </summary>
        public string GetString(string a_strRawText)
        {
            if (m_rm == null)
            {
                return $"?{a_strRawText}?";
            }
            return m_rm.getString(a_strRawText);
        }
        public void TranslateControl(FrameworkElement a_element)
        {
            m_rm?.translateControl(a_element);
        }

        /// <summary>
        /// Repetition of the entry with ident a_ident in its parent control; null when it has no
        /// control parent.
        /// </summary>
        public uint? GetRepetitionFromObject(string a_ident)
        {
            TestControlDataObject tcdoFind = GetParentTestControlDataObject(a_ident);
            if (tcdoFind != null)
            {
                return tcdoFind.GetRepetitionInTestList(a_ident);
            }
            return null;
        }

        /// <summary>
        /// Writes the repetition into the parent control's list; false when there is no control
        /// parent.
        /// </summary>
        public bool SetRepetitionFromObject(string a_ident, uint a_uiRepetition)
        {
            TestControlDataObject tcdoFind = GetParentTestControlDataObject(a_ident);
            if (tcdoFind != null)
            {
                tcdoFind.SetRepetitionInTestList(a_ident, a_uiRepetition);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the parent control's wrapper, or null for a top-level or unknown ident.
        /// </summary>
        public TestData.CWrapperTestBase HasParent(string a_ident)
        {
            TestControlDataObject tcdoFind = GetParentTestControlDataObject(a_ident);
            if (tcdoFind != null)
            {
                return tcdoFind.DataBase;
            }
            return null;
        }

        /// <summary>
        /// Working copy of the first node, depth-first, whose header IdentTest equals the guid;
        /// null when none matches.
        /// </summary>
        public CTestBase FindTestByGuid(System.Guid a_TestGuid)
        {
            var ti = findTestByGuid(a_TestGuid, this.Tree) as TreeItem;
            return (ti?.Data as DataObjectBase)?.WorkingCopy;
        }

        public CTestBase FindTestByFileName(string a_FileName)
        {
            // The name is normalized to a full path, then compared as an exact, case-sensitive
            // string.
            var ti = findTestByFileName(Path.GetFullPath( a_FileName), this.Tree) as TreeItem;
            return (ti?.Data as DataObjectBase)?.WorkingCopy;
        }

        private TreeUtilities_MVVM.TreeItem findTestByGuid(System.Guid a_TestGuid, TreeUtilities_MVVM.TreeItemList a_list)
        {
            foreach(var ti in a_list)
            {
                if(((DataObjectBase)ti.Data).DataRoot.Header.IdentTest == a_TestGuid)
                {
                    return ti;
                }
                var tiRecursive = findTestByGuid(a_TestGuid, ti.Items);
                if (tiRecursive != null)
                {
                    return tiRecursive;
                }
            }
            return null;
        }
        private TreeUtilities_MVVM.TreeItem findTestByFileName(string a_FileName, TreeUtilities_MVVM.TreeItemList a_list)
        {
            foreach (TreeItem ti in a_list)
            {
                if (((DataObjectBase)ti.Data).DataRoot.FileName == a_FileName)
                {
                    return ti;
                }
                var tiRecursive = findTestByFileName(a_FileName, ti.Items);
                if (tiRecursive != null)
                {
                    return tiRecursive;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first pre-order search with three modes: a DataObjectBase is matched by reference,
        /// a string by IdentTestExt when a_IsIdentification is set, otherwise by Caption. The first
        /// hit wins.
        /// </summary>
        private TreeItem FindKeyObject(object a_find, TreeItemList a_list, bool a_IsIdentification = false)
        {
            foreach (var item in a_list)
            {
                if (a_find is DataObjectBase)
                {
                    if (item.Data == (DataObjectBase)a_find)
                    {
                        return item;
                    }
                }
                else if (a_find is string)
                {
                    if (a_IsIdentification)
                    {
                        if (((DataObjectBase)item.Data).IdentTestExt == (string)a_find)
                        {
                            return item;
                        }
                    }
                    else 
                    {
                        if (((DataObjectBase)item.Data).Caption == (string)a_find)
                        {
                            return item;
                        }
                    }
                }
                TreeItem tiRet = FindKeyObject(a_find, item.Items, a_IsIdentification);
                if (tiRet != null)
                {
                    return tiRet;
                }
            }
            return null;
        }
        /// <summary>
        /// Case-insensitive match on caption or header description, pre-order, so repeated searches
        /// step through the results from top to bottom.
        /// </summary>
        private void FindAllText(List<TreeItem> result, string a_strFind, TreeItemList a_list)
        {
            foreach (TreeItem treeitem in a_list)
            {
                var strTest = a_strFind.ToUpper();
                var strCaption = ((DataObjectBase)treeitem.Data).Caption.ToUpper();
                var strDescription = ((DataObjectBase)treeitem.Data).DataRoot.Header.Description.ToUpper();

                if (strCaption.Contains(strTest) || strDescription.Contains(strTest))
                {
                    result.Add(treeitem);
                }
                FindAllText(result, a_strFind, treeitem.Items);
            }
        }

        /// <summary>
        /// Toggles IsSelected off and on so the selection change fires even for an already selected
        /// item, then expands its ancestors.
        /// </summary>
        public bool SelectTest(System.Guid a_TestGuid)
        {
            var ti = findTestByGuid(a_TestGuid, Tree);
            if(ti != null)
            {
                ti.IsSelected = false;
                ti.IsSelected = true;
                ti.ExpandAncestors(true);
                return true;
            }
            return false;

        }

        private void FindAllTest(List<CTestBase> result, TreeItemList a_list, Func<DataObjectBase, bool> func = null)
        {
            foreach (TreeItem treeitem in a_list)
            {
                if (func == null || func((DataObjectBase)treeitem.Data) == true)
                {
                    result.Add(((DataObjectBase)treeitem.Data).DataRoot);
                }
                FindAllTest(result, treeitem.Items, func);
            }
        }

        private void FindAllTest(List<DataObjectBase> result, TreeItemList a_list)
        {
            foreach (TreeItem treeitem in a_list)
            {
                result.Add((DataObjectBase)treeitem.Data);
                FindAllTest(result, treeitem.Items);
            }
        }

        private void FindAllTestControls(List<KeyValuePair<TreeItem, TestControlDataObject>> result, TreeItemList a_list)
        {
            foreach (TreeItem treeitem in a_list)
            {
                if (treeitem.Data != null && treeitem.Data is TestControlDataObject)
                {
                    result.Add(new KeyValuePair<TreeItem, TestControlDataObject>(treeitem, (TestControlDataObject)treeitem.Data));
                }
                FindAllTestControls(result, treeitem.Items);
            }
        }

        /// <summary>
        /// Recomputes the parent control's change flag after a repetition edit on the child with
        /// this ident.
        /// </summary>
        public void UpdateRepetitionInParent4Compatibility(string a_ident)
        {
            var ti = FindKeyObject(a_ident, Tree, true);
            if (ti != null && ti.Parent != null)
            {
                TestControlDataObject tcdoParent = ti.Parent.Data as TestControlDataObject;
                if (tcdoParent != null)
                {
                    tcdoParent.IsChanged = !tcdoParent.IsWorkingAndOriginalEqual();
                }
            }
        }

        /// <summary>
        /// Returns the parent control of the node with this ident, but only when the node has a
        /// data object and the parent has control data.
        /// </summary>
        public TestControlDataObject GetParentTestControlDataObject(string a_ident)
        {
            var ti = FindKeyObject(a_ident, Tree, true);
            if (ti != null && ti.Parent != null)
            {
                var dob = ti.Data as DataObjectBase;
                TestControlDataObject tcdoRet = ti.Parent.Data as TestControlDataObject;
                if (dob != null && tcdoRet != null && tcdoRet.Data != null)
                {
                    return tcdoRet;
                }
            }
            return null;
        }

        /// <summary>
        /// The command name ends in "Async", so DoSendCommand queues it on the dispatcher.
        /// </summary>
        public void DoOpenTestAsync(string a_strFileOpen)
        {
            DoSendCommand(IProcessCommand.tagCommand.DoOpenTestAsync, a_strFileOpen);
        }

        public void DoExcecuteConsistencyCheck()
        {
            CheckProjectConsistency();
        }

        /// <summary>
        /// Zips the test's own file plus the files of all descendants, grouped by drive; the test
        /// must be in the tree.
        /// </summary>
        public void DoZipping(string a_strZipFile, DataObjectBase a_dob)
        {
            var tiSave = FindKeyObject(a_dob.IdentTestExt, Tree, true);
            Dictionary<string, List<string>> tabFiles = new Dictionary<string, List<string>>();
            AddFileNameToTable(tabFiles, a_dob.DataRoot.FileName);
            FindAllTests(tabFiles, tiSave.Items, false);
            if (tabFiles != null && tabFiles.Count > 0)
            {
                ZipAddOnV2 zip = new ZipAddOnV2();
                zip.SaveAllFiles(tabFiles, a_strZipFile, a_dob.DataRoot.FileName);
                Xceed.Wpf.Toolkit.MessageBox.Show(GetString("strCreateZippingTest_Control_Successfull"), GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Checks only the descendants, not a_dob itself.
        /// </summary>
        public bool CheckChangedSubTestsFrom(DataObjectBase a_dob)
        {
            var tiSave = FindKeyObject(a_dob.IdentTestExt, Tree, true);
            return AnyTestHasChanges(tiSave.Items);
        }

        /// <summary>
        /// Uppercase names without extension: 'D' for files in the folder and 'P' for loaded
        /// project files not already listed. For example, a loaded TEST1 that also exists in the
        /// folder stays 'D'. Any error returns an empty dictionary.
        /// </summary>
        public Dictionary<string, char> CreateBlacklistTestNamesFromPathAndProject(string a_path, string a_extension = ".xml")
        {
            Dictionary<string, char> dicBlacklist = new Dictionary<string, char>();
            try
            {
                foreach (var strFile in Directory.EnumerateFiles(a_path, "*" + a_extension, SearchOption.TopDirectoryOnly).ToList())
                {
                    dicBlacklist.Add(Path.GetFileNameWithoutExtension(strFile).ToUpper(), 'D');
                }
                foreach (var strLoadedFile in m_dicLoadedTestFiles.Keys)
                {
                    string strName = Path.GetFileNameWithoutExtension(strLoadedFile).ToUpper();
                    if (!dicBlacklist.ContainsKey(strName))
                    {
                        dicBlacklist.Add(strName, 'P');
                    }
                }
            }
            catch
            {
                dicBlacklist.Clear();
                Xceed.Wpf.Toolkit.MessageBox.Show("CreateBlacklistTestNamesFromPathAndProject() fails");
            }
            return dicBlacklist;
        }
        #endregion
    }
}
