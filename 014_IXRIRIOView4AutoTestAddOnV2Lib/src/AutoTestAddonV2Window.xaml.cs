/*
 * Code-behind of a dockable add-on window for creating, opening and running tests. Construction
 * loads options, recent files and the language manager, then builds the XAML. setDatabase then
 * wires the host database and remote control, registers services and virtual directory parameters,
 * and creates the execution view models. The Loaded event defers creation of the tree
 * MainViewModel, which becomes dockManager.DataContext. From there, selecting a tree node flows
 * through EditTestBase into CreateDocumentTestInstruction or CreateDocumentTestControl, which
 * rebuild the tabbed pages. Open drives CTestLoader and feeds its result into that main model. The
 * field m_state records which page set is shown, and the host context-menu handler reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AvalonDock.Layout;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Newtonsoft.Json;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Events;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Services;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Services;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Resource;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeView_MVVM_DragDrop.Models;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using TestLogViewModel = IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel.CTestLogViewModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib
{
    public partial class AutoTestAddOnV2Window : INotifyPropertyChanged, IAddOnWindow, IEventsAutoTestAddOnV2, IInstanceTestExecution, IInstanceTestCreation, IE3TraceListener, IAutoTestAddOnV2
    {
        /// <summary>
        /// Records which page set currently fills the test data pane. The create methods set
        /// TestDaten or TestSteuerung, and RemoveRootTestDocument can reset it to Undef.
        /// OnApplicationRemoteControl_contextMenuPopupEvent adds its menu only while the value is
        /// TestDaten.
        /// </summary>
        public enum StateLayout
        {
            Undef = -1,
            TestDaten = 1,
            TestSteuerung = 2
        }

        /// <summary>
        /// Chooses which file DoCreateNewTest creates (CTestInstruction or CTestControl) and which
        /// caption key its dialog receives.
        /// </summary>
        public enum TestType
        {
            TestInstruction = 1,
            TestControl = 2
        }

        /// <summary>
        /// Created in InitAutoTestAddOn, which both constructors call before InitializeComponent,
        /// so it exists before any XAML or translation work. setDatabase hands the same instance to
        /// CSingletonData, CLanguageService and the service collection.
        /// </summary>
        protected CWPFLanguageResourceManager m_rm;
        /// <summary>
        /// Assigned near the end of setDatabase. initAfterDatabase, OpenTestLogsNewTabs and
        /// HandleStartAddOnsCompleted pass it into execution view models, so those calls depend on
        /// setDatabase having run first.
        /// </summary>
        protected CTestExecutionControlUnit m_TestExecutionControlUnit;

        //temp - ref
        protected IBaseDatabase m_Database;
        /// <summary>
        /// Both values come from the database's additional values in setDatabase.
        /// m_appRemoteControl also supplies the selected host tree nodes that the context-menu
        /// handlers inspect.
        /// </summary>
        protected IApplicationRemoteControl m_appRemoteControl;
        protected IEasyCommunicationAdapter m_communicationAdapter;

        //input handling
        protected bool m_bDebugMode;

        /// <summary>
        /// startAddOnsCompleted sets this to true when any command-line argument contains the
        /// matching switch text; nothing shown here sets it back to false.
        /// </summary>
        protected bool m_SaveDataLoggerAsXml;
        protected bool m_SaveTrovisFile;
        protected bool m_SaveTrovisFileIfFailed;
        protected bool m_IsClosingProcessActive;

        /// <summary>
        /// Filled in setDatabase with the database, the service wrappers and the language manager,
        /// then passed once to CServiceBootstrapper.Initialize.
        /// </summary>
        protected ServiceCollection m_Services = new ServiceCollection();

        // Window Layout Setup
        private StateLayout m_state = StateLayout.Undef;

        // INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised at the end of the translation steps in updatedLanguage, carrying the language
        /// manager and its current language.
        /// </summary>
        public event Action<UpdateLanguageArgs> OnUpdateLanguage;
        /// <summary>
        /// Raised by the context-menu click handler with the boxed EAutoTestAddonParameterType as
        /// first argument and a List&lt;IBaseTreeNode&gt; of the chosen nodes as second.
        /// </summary>
        public event Action<object, object> OnAddTreeNodes;
        /// <summary>
        /// Filled by startAddOnsCompleted from a fixed path. A load exception is caught there and
        /// only written to the console.
        /// </summary>
        private CConfigurationFile m_ConfigurationFile = new CConfigurationFile();

        public CWPFLanguageResourceManager LangManager => m_rm;

        /// <summary>
        /// Alias of TestExecutionViewModel. It stays null until initAfterDatabase runs.
        /// </summary>
        public CTestExecutionViewModel ExecutionViewModel => TestExecutionViewModel;
        public CTestExecutionControlUnit ExecutionControlUnit => m_TestExecutionControlUnit;

        public CTestCreationViewModel CreationViewModel => NewTestCreationViewModel;
        /// <summary>
        /// Null until InitTestTreeViewInstance assigns a MainViewModel to dockManager.DataContext.
        /// </summary>
        public MainViewModel TestCreationViewModel => dockManager.DataContext is MainViewModel mainModel ? mainModel : null;
        public CTestExecutionViewModel TestExecutionViewModel { get; set; }
        public CTestCreationViewModel NewTestCreationViewModel { get; set; }

        /// <summary>
        /// EditTestBase replaces this only when the selected test has conversion log entries.
        /// Otherwise the previous instance stays and only TestHasConversionLogs changes.
        /// </summary>
        private CTestConversionViewModel m_TestConversionViewModel;
        public CTestLogViewModel TestLogViewModel => TestExecutionViewModel?.TestLogViewModel;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the same instance is
        /// set again.
        /// </summary>
        public CTestConversionViewModel TestConversionViewModel
        {
            get
            {
                return m_TestConversionViewModel;
            }

            set
            {
                m_TestConversionViewModel = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TestConversionViewModel)));
            }
        }

        /// <summary>
        /// Holds one view model per OpenTestLogsNewTabs call. An entry is removed when either of
        /// its two anchorables closes. Its count at the moment of a call becomes the index inside
        /// the new ContentIds.
        /// </summary>
        public List<CTestExecutionViewModel> OtherTestExecutionViewModels { get; } = new();
        /// <summary>
        /// Maps each extra execution view model to its pair of anchorables. The tuple is stored as
        /// (execution anchorable, log anchorable). TestExecutionLogView therefore names the
        /// execution pane in the left container, and TestExecutionLog names the log pane in the
        /// test data container.
        /// </summary>
        public Dictionary<CTestExecutionViewModel, (LayoutAnchorable TestExecutionLogView, LayoutAnchorable TestExecutionLog)> TestExecutionLogList = new();
        private bool m_TestHasConversionLogs = false;

        /// <summary>
        /// Format for the extra anchorables' ContentIds. For example, when two extra view models
        /// already exist, the new pair gets "TestExecution_2_LOG" and "TestExecution_2_Execution".
        /// </summary>
        private const string TEST_EXECUTION_CONTENT_ID_TEMPLATE = "TestExecution_{0}_{1}";
        private const string TEST_EXECUTION_CONTENT_ID_LOG_SUFFIX = "LOG";
        private const string TEST_EXECUTION_CONTENT_ID_EXECUTION_SUFFIX = "Execution";

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool TestHasConversionLogs
        {
            get
            {
                return m_TestHasConversionLogs;
            }
            set
            {
                if (m_TestHasConversionLogs != value)
                {
                    m_TestHasConversionLogs = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TestHasConversionLogs)));
                }
            }
        }

        public IBaseDatabase database => m_Database;
        public IApplicationRemoteControl appRemoteControl => m_appRemoteControl;
        public bool debugMode => m_bDebugMode;

        /// <summary>
        /// The steps run in this order: notify the title binding, translate the XAML controls,
        /// inform OnUpdateLanguage subscribers, forward the language to the tree model, and update
        /// every CLayoutTestDocument in the layout. The new-test popup is rebuilt last because its
        /// entries are translated captions that CustomSplitButtonCtrl_NewPopupListViewDoubleClick
        /// compares against.
        /// </summary>
        protected virtual void updatedLanguage()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(windowTitle)));
            m_rm.translateControl(this);
            OnUpdateLanguage?.Invoke(new UpdateLanguageArgs()
            {
                LangManager = LangManager,
                Language = LangManager.currentLanguage
            });

            (this.dockManager.DataContext as IMainViewModelInitialize)?.SetLanguage(this.LangManager.currentLanguage);

            foreach (var item in FindAllDocument())
            {
                item.UpdateLanguage();
            }

            NewButton_UpdateCommandList();
        }

        public string SupportedLanguages { get; set; }

        public string DefaultLanguage { get; set; }

        /// <summary>
        /// Falls back to DefaultLanguage only when SupportedLanguages is set and does not contain
        /// the requested text. string.Contains is a substring test, so with "deu;eng" the value
        /// "eng" is accepted. When SupportedLanguages is null, any language passes. Parameter names
        /// are refreshed before the resource manager switches, and updatedLanguage then pushes the
        /// change to the UI.
        /// </summary>
        private void setLanguage(string a_strLanguage)
        {
            if (SupportedLanguages != null && SupportedLanguages.Contains(a_strLanguage) == false)
            {
                a_strLanguage = DefaultLanguage;
            }

            setTranslatedParameterNames(a_strLanguage);
            m_rm.setLanguage(a_strLanguage);
            updatedLanguage();
        }

        /// <summary>
        /// goes trough all parameters of TreeView1 and writes its name and translated name into name and given
        /// translatedParameterName variable
        /// translatedParameterName is set in VM constructor of parameters
        /// </summary>
        /// <param name="a_threeLetterISOLanguageName"></param>
        private void setTranslatedParameterNames(string a_threeLetterISOLanguageName)
        {
            //if current language is deu or eng then only translated paratmeters names are fetched
            if (a_threeLetterISOLanguageName == "deu" || a_threeLetterISOLanguageName == "eng")
            {
                // Walks the static list of parameters dropped onto pages. Only entries whose
                // itemId exists in the current parameter table are touched. For "deu" only name is
                // refreshed; for "eng" translatedParameterName is set to the same name. Any other
                // language leaves all entries unchanged.
                foreach (IAutoTestAddOnParameter parameter in CPageBase.allDroppedParameters)
                {
                    if (m_Database.currentParameterTable.parameters.ContainsKey(parameter.itemId))
                    {
                        parameter.name = m_Database.currentParameterTable.parameters[parameter.itemId].name;

                        //empty translated parameter name only loaded if switched to eng
                        //translatedParameterName is the translated parameter name
                        if (a_threeLetterISOLanguageName.Equals("eng"))
                        {
                            parameter.translatedParameterName = parameter.name;
                        }
                    }
                }
            }
        }

        #region Commands

        /// <summary>
        /// Prefixes the text with the local time to milliseconds, for example "14:03:07.125:
        /// loaded". Inserting at index 0 shows newer lines on top. The null-conditional makes the
        /// call a no-op while lv_PageLogging does not yet exist. Callers must be on the UI thread;
        /// Write ensures that by dispatching here.
        /// </summary>
        private void WriteLogItem(string strInfo, bool a_bInsertAtStart = false)
        {
            var strItem = DateTime.Now.ToString("HH:mm:ss.fff") + ": " + strInfo;

            if (a_bInsertAtStart == true)
            {
                lv_PageLogging?.Items.Insert(0, new ListViewItem() { Content = strItem });
            }
            else
            {
                lv_PageLogging?.Items.Add(new ListViewItem() { Content = strItem });
            }
        }

        /// <summary>
        /// Process the incoming command 
        /// </summary>
        /// <param name="a_cmd"></param>
        /// <param name="a_value"></param>
        private void ProcessCommand(IProcessCommand.tagCommand a_cmd, object a_value = null)
        {
            // Handles only the synchronous commands. Any other command value is ignored, and
            // a_value is not read on these paths.
            switch (a_cmd)
            {
                case IProcessCommand.tagCommand.SetFocus:
                    Focus();
                    return;
                case IProcessCommand.tagCommand.NormalMode:
                case IProcessCommand.tagCommand.DevelopMode:
                    HandleDebugMode(a_cmd);
                    return;
            }
        }

        private async Task ProcessCommandAsync(IProcessCommand.tagCommand a_cmd, object a_value = null)
        {
            // Only DoOpenTestAsync is acted on, and only with a non-empty string. The file opens
            // into test creation without execution and with the conversion check switched off.
            // Unlike DoOpen, there is no prompt to save pending changes first.
            switch (a_cmd)
            {
                case IProcessCommand.tagCommand.DoOpenTestAsync:
                    if (a_value is string openFile)
                    {
                        if (!string.IsNullOrEmpty(openFile))
                        {
                            await Open(openFile, true, false, false);
                        }
                    }
                    return;
            }
        }

        /// <summary>
        /// Returns true for NormalMode and DevelopMode and false for every other command. Normal
        /// mode hides the logging and load pages inside one try block. Develop mode shows them in
        /// separate try blocks, so a failure showing the logging page does not keep the load page
        /// hidden.
        /// </summary>
        private bool HandleDebugMode(IProcessCommand.tagCommand a_Mode)
        {
            if (a_Mode == IProcessCommand.tagCommand.NormalMode)
            {
                try
                {
                    if (layoutPageLogging.IsHidden != true)
                    {
                        layoutPageLogging.Hide();
                    }

                    if (layoutPageLoad.IsHidden != true)
                    {
                        layoutPageLoad.Hide();
                    }
                }
                catch
                {
                }

                return true;
            }

            if (a_Mode == IProcessCommand.tagCommand.DevelopMode)
            {
                try
                {
                    if (layoutPageLogging.IsHidden == true)
                    {
                        layoutPageLogging.Show();
                    }
                }
                catch
                {
                }

                try
                {
                    if (layoutPageLoad.IsHidden == true)
                    {
                        layoutPageLoad.Show();
                    }
                }
                catch
                {
                }

                return true;
            }

            return false;
        }

        #endregion Commands

        #region Layout

        /// <summary>
        /// Clears a layout subtree recursively. A pane group recurses into each pane. In a pane,
        /// each document is first passed back here, so a CLayoutTestDocument runs DeleteDoc and
        /// detaches itself from its parent. Any remaining document except "testConversionLogWindow"
        /// is then removed. Both loops iterate over ToList copies, so removing children does not
        /// disturb the enumeration.
        /// </summary>
        private void DeleteLayout(object objLayout)
        {
            if (objLayout != null)
            {
                if (objLayout is LayoutDocumentPaneGroup _LayoutDocumentPaneGroup)
                {
                    var panes = new List<ILayoutDocumentPane>();
                    foreach (var _LayoutDocumentPane in _LayoutDocumentPaneGroup.Children.OfType<ILayoutDocumentPane>().ToList())
                    {
                        DeleteLayout(_LayoutDocumentPane);
                        panes.Add(_LayoutDocumentPane);
                    }
                }

                // This is a plain if, not else-if. A LayoutDocumentPaneGroup matches none of the
                // following type tests after its panes are handled.
                if (objLayout is LayoutDocumentPane objLayoutArgs)
                {
                    var documents = objLayoutArgs.Children.OfType<LayoutDocument>().ToList();

                    foreach (var document in documents)
                    {
                        DeleteLayout(document);
                    }

                    foreach (var _LayoutDocument in documents)
                    {
                        if (_LayoutDocument.ContentId != "testConversionLogWindow")
                        {
                            objLayoutArgs.Children.Remove(_LayoutDocument);    // remove afterwards
                        }
                    }
                }
                else if (objLayout is CLayoutTestDocument _CLayoutTestDocument)
                {
                    _CLayoutTestDocument.DeleteDoc(this);
                    _CLayoutTestDocument.Parent.RemoveChild(_CLayoutTestDocument);
                }
            }
        }

        /// <summary>
        /// Searches the whole layout, not just one pane, and returns the first CLayoutTestDocument
        /// with the ContentId, or null. After DeleteLayout only the pages of the current selection
        /// carry these fixed ids.
        /// </summary>
        private CLayoutTestDocument FindDocument(string strContentId)
        {
            return dockManager.Layout.Descendents().OfType<CLayoutTestDocument>()
                .FirstOrDefault(x => x.ContentId == strContentId);
        }

        private List<CLayoutTestDocument> FindAllDocument()
        {
            return dockManager.Layout.Descendents().OfType<CLayoutTestDocument>().ToList();
        }

        /// <summary>
        /// determines status of the tree window and eventual updates the latest value
        /// only the tree window and the tree test window can be issues of a update
        /// </summary>
        /// <returns></returns>
        private (EExecutionStatus Aggregate, EExecutionStatus? Latest)? CalcEExecutionStatus(CTestBase a_data)
        {
            try
            {
                EExecutionStatus? latestStatus = null;
                foreach (CExecutionContainerBase container in ExecutionViewModel.Tests)
                {
                    if (container.IdentTestExt == a_data.IdentTestExt)
                    {
                        latestStatus = container.ExecutionStatus;
                        break;
                    }
                    else if (container is CExecutionContainerControl _CExecutionContainerControl && FindSubtestStatus(ref latestStatus, _CExecutionContainerControl, a_data.IdentTestExt))
                    {
                        break;
                    }
                }

                return (ExecutionViewModel.ExecutionStatus, latestStatus);
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// Searches the sub tests of a test control recursively for the given test and returns its status
        /// </summary>
        internal static bool FindSubtestStatus(ref EExecutionStatus? a_status, CExecutionContainerControl a_Subtest, string a_IdentTestExt)
        {
            foreach (CExecutionContainerBase container in a_Subtest.ExecutionContainers)
            {
                if (container.IdentTestExt == a_IdentTestExt)
                {
                    a_status = container.ExecutionStatus;
                    return true;
                }

                if (container is CExecutionContainerControl _CExecutionContainerControl && FindSubtestStatus(ref a_status, _CExecutionContainerControl, a_IdentTestExt))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// determines status of the tree window and eventual updates the latest value
        /// only the tree window and the tree test window can be issues of a update
        /// </summary>
        /// <returns></returns>
        private string CalcTreeWindowIsActive
        {
            get
            {
                string strIsActive = "";

                LayoutAnchorablePane pane = m_ctrlLeftSideContainerPane;

                if (pane != null)
                {
                    if (pane.SelectedContent != null)
                    {
                        if (pane.SelectedContent.ContentId == "treeWindow")
                        {
                            strIsActive = pane.SelectedContent.ContentId;
                        }
                        else if (pane.SelectedContent.ContentId == "treeTestWindowId")
                        {
                            strIsActive = pane.SelectedContent.ContentId;
                        }
                    }
                }

                return strIsActive;
            }
        }

        /// <summary>
        /// Builds a CLayoutTestDocument that is always movable, with the given close and float
        /// flags, and initialises it with the untranslated title key and the page control type. The
        /// caller adds it to a pane and later fills it through FindDocument(...).DataDoc.
        /// </summary>
        private LayoutDocument CreateContentFrom(string a_strTitleRaw, string a_strContentId, Type a_ctrl, bool a_bCanClose = false, bool a_bCanFloat = true)
        {

            var _CLayoutTestDocument = new CLayoutTestDocument
            {
                ContentId = a_strContentId,
                CanClose = a_bCanClose,
                CanFloat = a_bCanFloat,
                CanMove = true
            };

            _CLayoutTestDocument.InitializeDoc(a_strTitleRaw, this, a_ctrl);

            return _CLayoutTestDocument;
        }

        /// <summary>
        /// This one is called everytime a root document(!) is selected.
        /// For a test control from Selected Method OnLVITEMSELTreeView for a test step VM.vmChanged is called. 
        /// </summary>
        /// <param name="a_data"></param>
        /// <returns></returns>
        private void CreateDocumentTestInstruction(CTestInstruction a_data)
        {
            var parent = ROOT_DOC;

            if (parent != null)
            {
                // The selected tab id is read before DeleteLayout empties the pane; once the pages
                // are removed it can no longer be recovered.
                string lastSelectedDocument = m_ctrlTestDataContainerPane?.SelectedContent != null ? m_ctrlTestDataContainerPane.SelectedContent.ContentId : "";

                // Wenn es ein TestDatenDokument gibt, dann reinige Layout sonst ist je die neue Selektion im TreeView schon vorhanden
                DeleteLayout(parent);
                Trace.WriteLine($"CreateDocumentTestInstruction ({a_data.Header.Name}) - After Delete Layout - {DateTime.Now.ToString("HH.mm.ss.fff")}");
                // Switches m_state so the host context menu offers the start, preconfiguration and
                // monitoring entries for this instruction.
                m_state = StateLayout.TestDaten;

                // Add the test instruction documents
                m_ctrlTestDataContainerPane.Children.Add(CreateContentFrom(
                    "strAutoTestAddonV2_Beschreibung", "PageTestPropertiesId",
                    typeof(CPageTestProperties),
                    false, true
                ));

                //Test_Mode_Operation
                if (AppHelper.SETTINGS.DATA.Option.Mode != EOperationModeForTest.OnlyOperationTest)
                {
                    m_ctrlTestDataContainerPane.Children.Add(CreateContentFrom(
                        "strAutoTestAddonV2_Startparameter", "PageTestParaStartId",
                        typeof(CPageTestParaStart),
                        false, true
                    ));

                    m_ctrlTestDataContainerPane.Children.Add(CreateContentFrom(
                        "strAutoTestAddonV2_Vorkonfiguration", "PageTestParaPreConfigId",
                        typeof(CPageTestParaPreConfig),
                        false, true
                    ));

                    m_ctrlTestDataContainerPane.Children.Add(CreateContentFrom(
                        "strAutoTestAddonV2_Beobachtungswerte", "PageTestMonitoringId",
                        typeof(CPageTestMonitoring),
                        false, true
                    ));
                }
                else  //Test_Mode_Operation
                {
                    m_ctrlTestDataContainerPane.Children.Add(CreateContentFrom(
                        "strAutoTestAddonV2_Parameter", "PageTestParameterId",
                        typeof(CPageTestParameterView),
                        false, true
                     ));
                }

                if (a_data != null)
                {
                    // Pages are filled only after all of them have been added. FindDocument
                    // searches the whole layout, and a missing page is skipped through the
                    // null-conditional.
                    FindDocument("PageTestPropertiesId")?.DataDoc(m_Database, a_data);

                    if (AppHelper.SETTINGS.DATA.Option.Mode != EOperationModeForTest.OnlyOperationTest)
                    {
                        FindDocument("PageTestParaStartId")?.DataDoc(m_Database, a_data);
                        FindDocument("PageTestParaPreConfigId")?.DataDoc(m_Database, a_data);
                        FindDocument("PageTestMonitoringId")?.DataDoc(m_Database, a_data);
                    }
                    else //Test_Mode_Operation
                    {
                        FindDocument("PageTestParameterId")?.DataDoc(m_Database, a_data);
                    }

                    Trace.WriteLine($"CreateDocumentTestInstruction ({a_data.Header.Name}) - After Fill - {DateTime.Now.ToString("HH.mm.ss.fff")}");
                }

                //lastSelectedDocument == the last selected document from the previous test instruction
                // this logic will pick the same tab in the new test instruction if it exists
                lastSelectedDocument = lastSelectedDocument == "PageTestSteuerungPropertiesId" ? "PageTestPropertiesId" : lastSelectedDocument;

                // FirstOrDefault yields null when no page has that id, and IndexOf(null) then
                // gives -1.
                var idxOldDoc = m_ctrlTestDataContainerPane.Children.IndexOf(m_ctrlTestDataContainerPane.Children.FirstOrDefault(c => c.ContentId == lastSelectedDocument));

                //set the first tab as default selected tab for new test instruction
                if (idxOldDoc < 0)
                {
                    idxOldDoc = m_ctrlTestDataContainerPane.Children.IndexOf(m_ctrlTestDataContainerPane.Children.FirstOrDefault(c => c.ContentId == "PageTestPropertiesId"));
                }


                string strTreeWindowIsActive = CalcTreeWindowIsActive;
                // Default target tab. In modes other than OnlyOperationTest no page has this id,
                // so the lookup below yields -1 and the first page is selected.
                string strIdentPage = "PageTestParameterId";

                var inStatus = this.CalcEExecutionStatus(a_data);
                if (inStatus != null)
                {
                    // The log tab becomes the target only when the left pane shows
                    // "treeTestWindowId" and the test's own latest status is Error, SomeError,
                    // Warning or SomeWarning. It is found only if a child with that id is in this
                    // pane.
                    if (inStatus.Value.Latest != null && strTreeWindowIsActive == "treeTestWindowId")
                    {
                        if (inStatus.Value.Latest != EExecutionStatus.Error && inStatus.Value.Latest != EExecutionStatus.SomeError && inStatus.Value.Latest != EExecutionStatus.Warning && inStatus.Value.Latest != EExecutionStatus.SomeWarning)
                        {

                        }
                        else
                        {
                            strIdentPage = "testLogWindow";
                        }
                    }
                }

                idxOldDoc = m_ctrlTestDataContainerPane.Children.IndexOf(m_ctrlTestDataContainerPane.Children.FirstOrDefault(c => c.ContentId == strIdentPage));

                // Selects the found page, or index 0 when none matched. For example, in normal
                // mode with no error status, "PageTestParameterId" is missing and the description
                // page at index 0 is selected.
                m_ctrlTestDataContainerPane.SelectedContentIndex = idxOldDoc < 0 ? 0 : idxOldDoc;
                // If the pane still reports no selection, the first page is marked selected
                // directly; this acts only when idxOldDoc is 0.
                if (m_ctrlTestDataContainerPane.SelectedContentIndex < 0)
                {
                    if (idxOldDoc == 0)
                    {
                        m_ctrlTestDataContainerPane.Children[0].IsSelected = true;
                    }
                }
                Trace.WriteLine($"CreateDocumentTestInstruction ({a_data.Header.Name}) - before collect - {DateTime.Now.ToString("HH.mm.ss.fff")}");

                Trace.WriteLine($"CreateDocumentTestInstruction ({a_data.Header.Name}) - after collect - {DateTime.Now.ToString("HH.mm.ss.fff")}");
            }
        }

        /// <summary>
        /// Same flow as CreateDocumentTestInstruction, but with a single description page and
        /// m_state set to TestSteuerung, which keeps the host context menu extension switched off.
        /// </summary>
        private void CreateDocumentTestControl(CTestControl a_data)
        {
            var parent = ROOT_DOC;

            if (parent != null)
            {
                string lastSelectedDocument = m_ctrlTestDataContainerPane?.SelectedContent != null ? m_ctrlTestDataContainerPane.SelectedContent.ContentId : "";

                // Wenn es ein TestDatenDokument gibt, dann reinige Layout sonst ist je die neue Selektion im TreeView schon vorhanden
                DeleteLayout(parent);

                m_state = StateLayout.TestSteuerung;

                // Add the test control documents
                m_ctrlTestDataContainerPane.Children.Add(CreateContentFrom(
                    "strAutoTestAddonV2_Beschreibung", "PageTestSteuerungPropertiesId",
                    typeof(CPageTestSteuerungProperties),
                    false, true
                ));

                if (a_data != null)
                {
                    FindDocument("PageTestSteuerungPropertiesId")?.DataDoc(m_Database, a_data);
                }

                //lastSelectedDocument == the last selected document from the previous test instruction
                // this logic will pick the same tab in the new test instruction if it exists
                lastSelectedDocument = lastSelectedDocument == "PageTestPropertiesId" ? "PageTestSteuerungPropertiesId" : lastSelectedDocument;

                var idxOldDoc = m_ctrlTestDataContainerPane.Children.IndexOf(m_ctrlTestDataContainerPane.Children.FirstOrDefault(c => c.ContentId == lastSelectedDocument));

                //if there is nothing then set it to test control index
                if (idxOldDoc < 0)
                {
                    idxOldDoc = m_ctrlTestDataContainerPane.Children.IndexOf(m_ctrlTestDataContainerPane.Children.FirstOrDefault(c => c.ContentId == "PageTestSteuerungPropertiesId"));
                }

                string strTreeWindowIsActive = CalcTreeWindowIsActive;
                // Without an error or warning status the description page is the final target;
                // otherwise "testLogWindow" is tried.
                string strIdentPage = "PageTestSteuerungPropertiesId";

                var inStatus = this.CalcEExecutionStatus(a_data);
                if (inStatus != null)
                {
                    if (inStatus.Value.Latest != null && strTreeWindowIsActive == "treeTestWindowId")
                    {
                        if (inStatus.Value.Latest != EExecutionStatus.Error && inStatus.Value.Latest != EExecutionStatus.SomeError && inStatus.Value.Latest != EExecutionStatus.Warning && inStatus.Value.Latest != EExecutionStatus.SomeWarning)
                        {

                        }
                        else
                        {
                            strIdentPage = "testLogWindow";
                        }
                    }
                }

                idxOldDoc = m_ctrlTestDataContainerPane.Children.IndexOf(m_ctrlTestDataContainerPane.Children.FirstOrDefault(c => c.ContentId == strIdentPage));

                m_ctrlTestDataContainerPane.SelectedContentIndex = idxOldDoc < 0 ? 0 : idxOldDoc;
                if (m_ctrlTestDataContainerPane.SelectedContentIndex < 0)
                {
                    if (idxOldDoc == 0)
                    {
                        m_ctrlTestDataContainerPane.Children[idxOldDoc].IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// If a tree model exists, the user may first be asked to save; cancelling aborts. The
        /// start folder is the directory of the current root file, else the TestDirectory option,
        /// else an empty string. The dialog repeats until the user cancels or a new file has been
        /// written, and that file is then opened into test creation.
        /// </summary>
        private async Task DoCreateNewTest(TestType createdType)
        {
            string strInitialPath = null;

            var treeViewMainModel = dockManager.DataContext as MainViewModel;
            if (treeViewMainModel != null)
            {
                // Only a Cancel answer in the save prompt yields a negative value.
                if (await HandleSituationIfTestProjectLoaded() < 0)
                {
                    return;
                }

                if (treeViewMainModel.GetRoot != null)
                {
                    try
                    {
                        // Any failure getting the directory is swallowed, and the option-based
                        // folder is used instead.
                        strInitialPath = Path.GetDirectoryName(treeViewMainModel.GetRoot.DataRoot.FileName);
                    }
                    catch
                    {
                    }
                }
            }

            if (strInitialPath == null)
            {
                strInitialPath = AppHelper.SETTINGS.DATA.Option.TestDirectory == null ? "" : AppHelper.SETTINGS.DATA.Option.TestDirectory;
            }

            string strFileFullName = null;

            while (true)
            {
                CCreateNew _CCreateNew = new CCreateNew(createdType == TestType.TestInstruction ? "strCreateNewTest_Instruction" : "strCreateNewTest_Control", m_rm, strInitialPath, "", true);
                if (_CCreateNew.ShowDialog() == true)
                {
                    try
                    {
                        // The file name gets ".xml" appended. For example, SelectedPath "C:\Tests"
                        // and Name "Valve" give "C:\Tests\Valve.xml".
                        strFileFullName = System.IO.Path.Combine(_CCreateNew.SelectedPath, _CCreateNew.Name + ".xml");
                        if (File.Exists(strFileFullName))
                        {
                            // An existing file is reported by throwing, so the same catch shows
                            // the message with $FILE$ replaced and the loop reopens the dialog.
                            throw new Exception( treeViewMainModel.GetString("strCreateFile_Exists").Replace("$FILE$", strFileFullName ));
                        }

                        if (createdType == TestType.TestInstruction)
                        {
                            var _CTestInstruction = CTestInstruction.CreateNew(strFileFullName);
                            _CTestInstruction.SaveDataInstance(null);
                        }
                        else
                        {
                            var _CTestControl = CTestControl.CreateNew(strFileFullName);
                            _CTestControl.SaveDataInstance(null);
                        }
                    }
                    catch (Exception ex)
                    {
                        CMessageBox.Show(ex.Message, treeViewMainModel.GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        continue;
                    }
                }
                else
                {
                    return;
                }

                // Reached only after a file was created; a failure continues the loop and a cancel
                // returns.
                break;
            }

            try
            {
                await this.Open(strFileFullName, true, false);
            }
            catch (Exception ex)
            {
                CMessageBox.Show(ex.Message, treeViewMainModel.GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Acts only while a page set is shown and ROOT_DOC is non-null. It selects the control
        /// description page and removes it, then resets m_state to Undef. In TestDaten state that
        /// page is absent, the index is -1, and nothing changes.
        /// </summary>
        private void RemoveRootTestDocument(CTestBase a_data)
        {
            {
                if (m_state == StateLayout.TestDaten || m_state == StateLayout.TestSteuerung)
                {
                    var parent = ROOT_DOC;
                    var ctrlTestDataContainerPane = m_ctrlTestDataContainerPane;

                    if (parent != null)
                    {
                        ctrlTestDataContainerPane.SelectedContentIndex = ctrlTestDataContainerPane.Children.IndexOf(ctrlTestDataContainerPane.Children.FirstOrDefault(c => c.ContentId == "PageTestSteuerungPropertiesId"));

                        if (ctrlTestDataContainerPane.SelectedContentIndex >= 0)
                        {
                            ctrlTestDataContainerPane.Children.RemoveAt(ctrlTestDataContainerPane.SelectedContentIndex);
                            m_state = StateLayout.Undef;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read the recent files list
        /// </summary>
        private RecentFiles ReadRecentFiles()
        {
            RecentFiles objFiles = null;

            try
            {
                string strOptionPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AutoTestAddOnV2");

                strOptionPath = System.IO.Path.Combine(strOptionPath, "RecentFiles.cfg");
                if (File.Exists(strOptionPath))
                {
                    objFiles = JsonConvert.DeserializeObject<RecentFiles>(File.ReadAllText(strOptionPath));
                }
            }
            catch (Exception ex)
            {
            }

            if (objFiles == null)
            {
                objFiles = new RecentFiles();

                WriteRecentFiles(objFiles);
            }

            return objFiles;
        }

        /// <summary>
        /// Write the recent files list
        /// </summary>
        private bool WriteRecentFiles(RecentFiles a_data)
        {
            try
            {
                if (a_data != null)
                {
                    string strOptionPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AutoTestAddOnV2");

                    if (!Directory.Exists(strOptionPath))
                    {
                        Directory.CreateDirectory(strOptionPath);
                    }

                    strOptionPath = System.IO.Path.Combine(strOptionPath, "RecentFiles.cfg");

                    string strContent = JsonConvert.SerializeObject(a_data);

                    File.WriteAllText(strOptionPath, strContent);

                    return true;
                }
            }
            catch (Exception ex)
            {
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Fills the shared settings with options and recent files, then creates the language
        /// manager. Both constructors call this before InitializeComponent.
        /// </summary>
        private void InitAutoTestAddOn()
        {
            AppHelper.SETTINGS.DATA.Option = AppHelper.ReadOptionCfg();
            AppHelper.SETTINGS.DATA.RecentFilesList = this.ReadRecentFiles();

            m_rm = new CWPFLanguageResourceManager("AutoTestAddOnV2Languages.xml");
        }

        /// <summary>
        /// Toggles save and search together. The two-argument constructor starts with them
        /// disabled, and a successful Open enables them.
        /// </summary>
        private void SetButtonState(bool bState)
        {
            m_btnSaveTest.IsEnabled = bState;
            m_btnSearch.IsEnabled = bState;
        }

        /// <summary>
        /// Return values: -1 only when the user answers Cancel to saving changes; +1 after answering
        /// Yes and saving; 0 in every other case, including No, no changes, and multi-test
        /// mode. Callers abort only on a negative result.
        /// </summary>
        protected async Task<int> HandleSituationIfTestProjectLoaded()
        {
            // Before InitTestTreeViewInstance has set a MainViewModel, this returns 0 without
            // prompting. In multi-test mode it returns 0 without checking for changes.
            if (this.dockManager.DataContext is MainViewModel treeViewMainModel)
            {
                if (FlagAddTestToList)
                {
                    return +0;
                }

                if (treeViewMainModel.AnyTestHasChanges() == true)
                {
                    MessageBoxResultEx _Result = CMessageBox.Show(LangManager.getString("strMessageBoxTestControlChanged"), this.windowTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

                    if (_Result == MessageBoxResultEx.Yes)
                    {
                        await treeViewMainModel.SaveTestProject();

                        return +1;
                    }
                    else if (_Result == MessageBoxResultEx.Cancel)
                    {
                        return -1;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Must run after m_TestExecutionControlUnit exists. It binds the execution view to a main
        /// view model that holds an empty test list, binds the log view to that model's log view
        /// model, creates the creation view model, and loads the shared image dictionary into the
        /// static image provider.
        /// </summary>
        protected void initAfterDatabase()
        {
            TestExecutionViewModel = new CTestExecutionViewModel(this, database, m_TestExecutionControlUnit);
            m_TestExecutionView.DataContext = TestExecutionViewModel;

            List<CTestBase> emptyTests = new List<CTestBase>();
            TestExecutionViewModel.SetTests(m_TestExecutionControlUnit.createExecutionContainersFromTests(emptyTests), false);

            m_TestLogView.DataContext = TestExecutionViewModel.TestLogViewModel;

            NewTestCreationViewModel = new CTestCreationViewModel(this, database);

            CTV4ParameterImageProvider.imgProvider.resDict = (ResourceDictionary)Application.LoadComponent(new Uri("/IXRIRIOView4;component/src/CImages.xaml", UriKind.Relative));
        }

        /// <summary>
        /// This function allows to hand over more than one TestExecution-ViewModel and show them in their own Dock-Document-Tab.
        /// If it is necessary that each ViewModel is shown in its own window, more investigation is required.
        /// </summary>
        /// <param name="a_tests"></param>
        public void OpenTestLogsNewTabs(List<CExecutionContainerBase> a_tests)
        {
            if (a_tests.FirstOrDefault() == null)
            {
                return;
            }

            var _viewModel = new CTestExecutionViewModel(this, m_Database, m_TestExecutionControlUnit);
            // Read before the new view model is added, so the first extra pair gets index 0.
            var _count = OtherTestExecutionViewModels.Count;

            _viewModel.SetTests(a_tests, true);
            _viewModel.TestsSetEvent += ExecutionViewModel_TestsSetEvent;

            var testLogLayout = new LayoutAnchorable()
            {
                CanClose = true,
                ContentId = string.Format(TEST_EXECUTION_CONTENT_ID_TEMPLATE, _count, TEST_EXECUTION_CONTENT_ID_LOG_SUFFIX)
            };

            var testExecutionLayout = new LayoutAnchorable()
            {
                CanClose = true,
                ContentId = string.Format(TEST_EXECUTION_CONTENT_ID_TEMPLATE, _count, TEST_EXECUTION_CONTENT_ID_EXECUTION_SUFFIX)
            };

            // Registration comes before the event handlers are attached, because those handlers
            // use this dictionary to find the partner anchorable and the owning view model.
            TestExecutionLogList.Add(_viewModel, (testExecutionLayout, testLogLayout));

            // Called before the view model is added to OtherTestExecutionViewModels, so its own
            // name does not count as a duplicate.
            SetLayoutTitles(a_tests, testExecutionLayout, testLogLayout);

            OtherTestExecutionViewModels.Add(_viewModel);

            var newTestLogView = new TestLogView { DataContext = _viewModel.TestLogViewModel };
            testLogLayout.Content = newTestLogView;

            m_ctrlTestDataContainerPane.Children.Add(testLogLayout);

            // After removing the view model, the partner anchorable is closed. The partner's own
            // Closed handler then finds no matching view model and returns early, so the two
            // handlers do not call each other endlessly.
            testLogLayout.Closed += (sender, e) =>
            {
                if (sender is not LayoutAnchorable layout) { return; }

                var layoutLogsViewModel = ((TestLogView)layout.Content).DataContext;
                var modelByLog = OtherTestExecutionViewModels.FirstOrDefault(vm => vm.TestLogViewModel == layoutLogsViewModel);
                if (modelByLog == null) { return; }
                OtherTestExecutionViewModels.Remove(modelByLog);
                var logs = TestExecutionLogList.GetValueOrDefault(modelByLog);

                TestExecutionLogList.Remove(modelByLog);
                logs.TestExecutionLogView.Close();
            };

            // FindIndex checks that this anchorable is still registered as a log pane. After a
            // close it no longer is, and selection is not mirrored.
            testLogLayout.IsSelectedChanged += (sender, e) =>
            {
                if (sender is not LayoutAnchorable layout || !layout.IsSelected) { return; }
                var targetEntry = TestExecutionLogList.Values.ToList().FindIndex(entry => entry.TestExecutionLog == layout);
                if (targetEntry != -1)
                {
                    testExecutionLayout.IsSelected = true;
                }
            };

            var newTestExecutionView = new TestExecutionView { DataContext = _viewModel };
            testExecutionLayout.Content = newTestExecutionView;

            m_ctrlLeftSideContainerPane.Children.Add(testExecutionLayout);

            testExecutionLayout.Closed += (sender, e) =>
            {
                if (sender is not LayoutAnchorable layout) { return; }

                var layoutExecutionViewModel = ((TestExecutionView)layout.Content).DataContext;
                var modelByExecution = OtherTestExecutionViewModels.FirstOrDefault(vm => vm == layoutExecutionViewModel);
                if (modelByExecution == null) { return; }
                OtherTestExecutionViewModels.Remove(modelByExecution);
                var logs = TestExecutionLogList.GetValueOrDefault(modelByExecution);

                TestExecutionLogList.Remove(modelByExecution);
                logs.TestExecutionLog.Close();
            };

            testExecutionLayout.IsSelectedChanged += (sender, e) =>
            {
                if (sender is not LayoutAnchorable layout || !layout.IsSelected) { return; }
                var targetEntry = TestExecutionLogList.Values.ToList().FindIndex(entry => entry.TestExecutionLogView == layout);
                if (targetEntry != -1)
                {
                    testLogLayout.IsSelected = true;
                }
            };
        }

        /// <summary>
        /// Makes the first test's name unique against the first-test names of all extra view models
        /// by appending " (n)". For example, with "Pump" and "Pump (1)" taken, "Pump" becomes "Pump
        /// (2)". allTestNames is a lazy query, re-evaluated on each Contains. The titles are
        /// applied asynchronously through the dispatcher.
        /// </summary>
        private void SetLayoutTitles(List<CExecutionContainerBase> tests, LayoutAnchorable testExecutionLayout, LayoutAnchorable testLogLayout)
        {
            var testName = tests.FirstOrDefault()?.Name;


            var allTestNames = OtherTestExecutionViewModels
                .Select(vm => vm.Tests.FirstOrDefault()?.Name);

            if (testName == null) { return; }

            int i = 1;
            while (allTestNames.Contains(testName))
            {
                testName = $"{tests.FirstOrDefault().Name} ({i})";
                i++;
            }

            // Names longer than 18 characters are shortened for the execution tab only. For
            // example, "ABCDEFGHIJKLMNOPQRSTUVWXY" (25 characters) becomes "ABCDEFGHIJKL..TUVWXY".
            // Tooltips and the log tab keep the full name.
            var testNameTrimmed = testName.Length > 18 ? testName.Substring(0, 12) + ".." + testName.Substring(testName.Length - 6, 6) : testName;

            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                testExecutionLayout.Title = testNameTrimmed;
                testExecutionLayout.ToolTip = testName;
                testLogLayout.Title = testName;
                testLogLayout.ToolTip = testName;
            });
        }

        /// <summary>
        /// Recomputes the titles when an extra view model gets new tests. Senders not in
        /// TestExecutionLogList yield a default tuple of nulls and are ignored.
        /// </summary>
        private void ExecutionViewModel_TestsSetEvent(object sender, EventArgs e)
        {
            if (sender is not CTestExecutionViewModel executionModel) { return; }

            (var layoutView, var layoutLog) = TestExecutionLogList.GetValueOrDefault(executionModel);

            if (layoutView == null || layoutLog == null) { return; }

            SetLayoutTitles(executionModel.Tests, layoutView, layoutLog);
        }

        /// <summary>
        /// A null message is ignored. ReplaceLineEndings("") removes every line break, not only the
        /// trailing one, so "a\r\nb\r\n" becomes "ab". The list update is posted at Background
        /// priority, so callers on any thread do not wait for the UI.
        /// </summary>
        public void Write(string a_message, bool a_bInsertAtStart)
        {

            if (a_message != null)
            {
                if (a_message.EndsWith("\r\n"))
                {
                    a_message = a_message.ReplaceLineEndings("");
                }

                Dispatcher.BeginInvoke(DispatcherPriority.Background, () =>
                {
                    WriteLogItem(a_message, a_bInsertAtStart);
                });
            }
        }

        /// <summary>
        /// Implementiert die Einbindung von mehreren TestExecutions in einem Template aus, aber je ein VisualControl für Execution und Log
        /// Derzeit ersetzt das eine AdHoc-Lösung, wenn das Testumfeld es erlaubt mehere Einträge in der Liste zu haben.
        /// Zukünftig wird es in VM und UI unterschiedlich aufzulösen werden.
        /// </summary>
        public bool FlagAddTestToList => AppHelper.SETTINGS.DATA.Option.AllowMultipleTests;

        #region Variables

        //Button Commands
        public ICommand DoSaveCommand { get; set; }

        public ICommand DoOptionCommand { get; set; }

        //control search functions
        public ICommand DoSearchCommand { get; set; }

        public ICommand DoHelpCommand { get; set; }

        public string SearchText { get; set; }

        /// <summary>
        /// Gets the tree view drag drop controller.
        /// </summary>
        public DragDropController DragDropControllerTV1 { get; }

        /// <summary>
        /// Gets the tree view items list container.
        /// </summary>
        public TreeItemList Tree { get; }

        #endregion Variables

        #region CommandFunctionality

        /// <summary>
        /// Looks up a public or non-public instance method by name on the runtime type. It invokes
        /// the method synchronously on the UI thread with null for parameterless methods and the
        /// given array otherwise. An unknown name does nothing. Lookup and invocation errors, such
        /// as overload ambiguity or an exception thrown by the target, are shown in a message box.
        /// </summary>
        private void OnCallFunc(string a_strMethod, object[] parametersArray)
        {
            try
            {
                Type objType = GetType();
                if (objType != null)
                {
                    // Find FuntionInfo
                    MethodInfo objInfo = objType.GetMethod(a_strMethod, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                    if (objInfo != null)
                    {
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            // Invoke Method 
                            if (objInfo.GetParameters().Length == 0)
                            {
                                objInfo.Invoke(this, null);
                            }
                            else
                            {
                                objInfo.Invoke(this, parametersArray);
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                CMessageBox.Show(ex.Message, m_rm.getString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        #endregion CommandFunctionality

        #region EventHandler

        private void m_ctrlAutoTestAddOnV2Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The debug layout follows the saved option. Creation of the tree model is posted to
            // the dispatcher so it runs after Loaded has finished.
            HandleDebugMode(AppHelper.SETTINGS.DATA.Option.IsDevelopMode ? IProcessCommand.tagCommand.DevelopMode : IProcessCommand.tagCommand.NormalMode);

            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                InitTestTreeViewInstance();
            });
        }

        /// <summary>
        /// Eventhandler for the New Test Button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void m_btnNewTest_Click(object sender, MouseButtonEventArgs e)
        {
            // The main part of the split button always creates a test control; instructions are
            // created through its popup list.
            await DoCreateNewTest(TestType.TestControl);
        }

        private void m_btnHelp_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Hilfe ist nicht implementiert", "TROVIS 4");
        }

        /// <summary>
        /// Eventhandler for the Open Test Button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void m_btnOpenTest_Click(object sender, MouseButtonEventArgs e)
        {
            if (await HandleSituationIfTestProjectLoaded() < 0)
            {
                return;
            }

            await this.OpenTest(true, false);
        }

        /// <summary>
        /// When the settings' TestDirectory is empty, the dialog starts in the folder of the last
        /// opened file, read from a per-module key under HKEY_CURRENT_USER. After a file is chosen,
        /// Open runs, and the chosen path is then written back to that key, creating the key when
        /// it is missing.
        /// </summary>
        public async Task OpenTest(bool forceLoadingTestCreation = false, bool forceLoadingTestExecution = false)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            string strModulePath = System.IO.Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
            string lastFileKey = @"SOFTWARE\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + m_Database.getAdditionalValue("ModuleFullKey").ToString() + @"\AddOns\AutoTestAddonV2";

            // Wenn es kein spezifiziertes Testverzeichnis gibt dann nimm den letzten aus der Registry
            if (string.IsNullOrEmpty(AppHelper.SETTINGS.DATA.TestDirectory))
            {
                // Last File begin with a default Value for the startup folder
                RegistryKey lastFileRegKey = Registry.CurrentUser.OpenSubKey(lastFileKey);
                if (lastFileRegKey != null)
                {
                    // A missing value casts to null, and Path.GetDirectoryName(null) returns null,
                    // so InitialDirectory is left unset.
                    string lastFile = Path.GetDirectoryName((string)lastFileRegKey.GetValue("LastOpenedFile"));
                    if (lastFile != null)
                    {
                        dlg.InitialDirectory = lastFile;
                    }
                }
            }
            else
            {
                dlg.InitialDirectory = !string.IsNullOrEmpty(AppHelper.SETTINGS.DATA.TestDirectory)
                                       ? AppHelper.SETTINGS.DATA.TestDirectory
                                       : strModulePath;
            }

            // Set filter for file extension and default file extension
            dlg.DefaultExt = ".xml";
            dlg.Filter = "XML documents (.xml,.tc) | *.xml;*.tc";
            dlg.Multiselect = false;
            dlg.CheckPathExists = true;

            if (dlg.ShowDialog() == true)
            {
                await this.Open(dlg.FileName, forceLoadingTestCreation, forceLoadingTestExecution);

                // Save File as a last File in the Registry
                RegistryKey lastFileRegKey = Registry.CurrentUser.OpenSubKey(lastFileKey, true/*Schreibzugriff true*/) ?? Registry.CurrentUser.CreateSubKey(lastFileKey);
                lastFileRegKey.SetValue("LastOpenedFile", dlg.FileName);
            }
        }

        #endregion EventHandler

        /// <summary>
        /// Open from RecentFiles
        /// </summary>
        /// <param name="a_strFileOpen"></param>
        public async void DoOpen(string a_strFileOpen)
        {
            if (await HandleSituationIfTestProjectLoaded() < 0)
            {
                return;
            }

            await Open(a_strFileOpen, true, false);
        }

        /// <summary>
        /// Loads the file on a thread pool thread. It aborts on any exception-state error,
        /// optionally converts the file and reloads it, then reports warnings. It continues only
        /// when the warning dialog returns OK: it remembers the folder, prepares a temporary run
        /// folder, lists load times, updates the tree model and records the file as recent. The
        /// wait cursor is reset in finally on every path.
        /// </summary>
        private async Task Open(string a_fileName, bool forceLoadingTestCreation, bool forceLoadingTestExecution, bool forceCheckConditionsLoadedFiles = true)
        {
            SetWaitCursor(true);

            try
            {
                var timeStat = new CTimeHelper.Statistics("OpenTestFiles");
                timeStat.SetTimer("_OverAll");

                CTestLoader loader = new CTestLoader();

                timeStat.SetTimer("_LoadFiles");
                loader.Database = m_Database;

                await Task.Run(() =>
                {
                    loader.LoadTest(a_fileName);
                });

                timeStat.BuildTimeSpan(CTimeHelper.TypeStatisticItem.Time, "_LoadFiles");

                // Any error in the Exception state aborts the open, and the box shows the text of
                // the first entry in Errors.
                if (loader.Errors.Any(e => e.State == CTestLoader.LoadError.States.Exception))
                {
                    CMessageBox.Show(loader.Errors.First().Text, m_rm.getString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }

                if (forceCheckConditionsLoadedFiles == true)
                {
                    timeStat.SetTimer("_CheckConditionsLoadedFiles");

                    (bool bConvertTestRequired, string _convertedFile) = loader.CheckConditionsLoadedFiles(a_fileName);

                    timeStat.BuildTimeSpan(CTimeHelper.TypeStatisticItem.Time, "_CheckConditionsLoadedFiles");

                    if (bConvertTestRequired == true)
                    {
                        a_fileName = _convertedFile;

                        // A fresh loader is used so the errors and hierarchy of the first load do
                        // not mix with the reload.
                        loader = new CTestLoader();  // reload file after conversion

                        timeStat.SetTimer("_ReloadFiles");
                        loader.Database = m_Database;

                        await Task.Run(() =>
                        {
                            loader.LoadTest(a_fileName);
                        });

                        timeStat.BuildTimeSpan(CTimeHelper.TypeStatisticItem.Time, "_ReloadFiles");

                        if (loader.Errors.Any(e => e.State == CTestLoader.LoadError.States.Exception))
                        {
                            CMessageBox.Show(loader.Errors.First().Text, m_rm.getString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return;
                        }
                    }
                }

                var result = MessageBoxResultEx.OK;
                if (loader.Errors.Any(e => e.State == CTestLoader.LoadError.States.Warning))
                {
                    // $NUM$ becomes the warning count. For example, three warning entries produce
                    // "3" in the message.
                    result = CMessageBox.Show(m_rm.getString("strLoadTestWarningMsg").Replace("$NUM$",
                        loader.Errors.Where(e => e.State == CTestLoader.LoadError.States.Warning).ToList().Count.ToString()), m_rm.getString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                if (result == MessageBoxResultEx.OK)
                {
                    AppHelper.SETTINGS.DATA.Option.TestDirectory = Path.GetDirectoryName(a_fileName);

                    // AdHoc
                    CTestExecutionControlUnit _CTestExecutionControlUnit = CSingletonData.Instance.TestExecutionControlUnit;

                    // A temporary run folder is created only when the shared control unit exists,
                    // logs are not being saved, and the tests were not started from the command
                    // line. For example, a test file "Valve.xml" gives a folder named "Valve", an
                    // underscore, the date as yyyyMMdd, an underscore and the first 8 characters
                    // of a new GUID.
                    if (_CTestExecutionControlUnit != null && !_CTestExecutionControlUnit.SaveLogs && !_CTestExecutionControlUnit.StartedTestsByCommandLine)
                    {
                        DateTime now = DateTime.Now;
                        string datePart = now.ToString("yyyyMMdd");
                        string randomPart = Guid.NewGuid().ToString().Substring(0, 8);

                        string testTreeNameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(loader.TestHierarchie.Test.FileName);
                        string testRunDirName = $"{testTreeNameWithoutExt}_{datePart}_{randomPart}";
                        m_TestExecutionControlUnit.currentTestRunTempFolder = Path.Combine(System.IO.Path.GetTempPath(), testRunDirName);
                        Directory.CreateDirectory(m_TestExecutionControlUnit.currentTestRunTempFolder);
                    }
                    // AdHoc -Ende

                    var root = loader.TestHierarchie;

                    // AdHoc Speedup Test - Begin
                    lv_PageLoad.Items.Clear();
                    // Fills the load page with a total line, a blank line, and one timing line per
                    // loaded file.
                    lv_PageLoad.Items.Add(new ListViewItem() { Content = $"Summe Ladezeit für {loader.LoadFiles.Count.ToString()} Dateien beträgt {loader.LoadTime.ToString("f1")}ms" });
                    lv_PageLoad.Items.Add(new ListViewItem() { Content = "" });

                    foreach (var loadInfo in loader.LoadFiles)
                    {
                        lv_PageLoad.Items.Add(new ListViewItem() { Content = $"Read ({loadInfo.TimeToLoad.ToString("f1")}ms) - {loadInfo.FullFileName}" });
                    }

                    // AdHoc Speedup Test - Ende

                    SetButtonState(true);

                    var mainModel = (MainViewModel)dockManager.DataContext;

                    try
                    {
                        // The current roots are enumerated before any removal. Unless multi-test
                        // mode is on, forced creation replaces the root. Execution receives the
                        // loader only when forced. Exceptions here are swallowed, so the
                        // recent-files update below still runs.
                        var _CEnumRoot = mainModel.EnumRootTests();

                        if (forceLoadingTestCreation == true)
                        {
                            if (FlagAddTestToList == false)
                            {
                                mainModel.RemoveRootTest();
                            }

                            mainModel.AddRootTest(loader);
                        }

                        mainModel.SyncRootTestsToTestExecution(FlagAddTestToList, _CEnumRoot, forceLoadingTestExecution ? loader : null, timeStat);
                    }
                    catch
                    {
                    }

                    timeStat.SetTimer("_RecentFilesMainModel");

                    // OpenButton_UpdateRecentFilesList refreshes the popup and also persists the
                    // list to disk.
                    AppHelper.SETTINGS.DATA.RecentFilesList.Add(a_fileName);

                    OpenButton_UpdateRecentFilesList();

                    timeStat.BuildTimeSpan(CTimeHelper.TypeStatisticItem.Time, "_RecentFilesMainModel");
                }

                timeStat.BuildTimeSpan(CTimeHelper.TypeStatisticItem.Time, "_OverAll");

                Trace.WriteLine(timeStat.GetAllSpanInMS(CTimeHelper.TypeStatisticItem.Time));
            }
            finally
            {
                SetWaitCursor(false);
            }
        }

        #region IAddOnWindow

        /// <summary>
        /// CWAddOnDescription.
        /// </summary>
        private readonly Guid m_guid = new Guid("B31B5DFF-A901-470C-97DA-25B846E418F6");

        /// <summary>
        /// see ITV4AddOnWindow.
        /// </summary>
        public Guid guid => m_guid;

        /// <summary>
        /// see ITV4AddOnWindow.
        /// </summary>
        public TDockSituations defaultDock => TDockSituations.dockBottom;

        /// <summary>
        /// see ITV4AddOnWindow.
        /// </summary>
        public TDockSituations allowedDocking => TDockSituations.floating | TDockSituations.dockLeft | TDockSituations.dockRight | TDockSituations.dockTop | TDockSituations.dockBottom;

        /// <summary>
        /// see ITV4AddOnWindow.
        /// </summary>
        public Guid mergeWithWindow => Guid.Empty;

        /// <summary>
        /// see ITV4AddOnWindow.
        /// </summary>
        public int order => 0;

        /// <summary>
        /// see ITV4AddOnWindow.
        /// </summary>
        public object frameworkElement => this;

        /// <summary>
        /// see ITV4AddOnWindow.
        /// </summary>
        public string windowTitle => m_rm.getString("strAutoTestAddOnWindowV2Title");

        /// <summary>
        /// Requested initial size is 300 by 100.
        /// </summary>
        public TSize requestedSize => new TSize(300, 100);

        /// <summary>
        /// see IAddOnWindow.
        /// </summary>
        public event EventHandler visiblityRequestedEvent;

        /// <summary>
        /// The configuration is read first, then command-line arguments are scanned. The test is a
        /// substring match, so any argument containing "/DataLoggerAsXML" or "/SaveTroFile" sets
        /// its flag.
        /// </summary>
        internal void startAddOnsCompleted(bool a_isTestCreationEnabled)
        {
            //Read the config file settings.config
            try
            {
                m_ConfigurationFile.CreateFromFile(@"C:/Projekte/DNA/Entwicklung/View4/View4/AddOns/AutoTestAddOnV2/Settings/ConfigurationFile.xml");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception while loading config file", ex.Message);
            }

            string[] commandLineArgs = Environment.GetCommandLineArgs();
            for (int i = 0; i < commandLineArgs.Length; i++)
            {
                if (commandLineArgs[i].Contains("/DataLoggerAsXML"))
                {
                    m_SaveDataLoggerAsXml = true;
                }
                if (commandLineArgs[i].Contains("/SaveTroFile"))
                {
                    m_SaveTrovisFile = true;
                }
            }
        }

        /// <summary>
        /// see IExternAddOnWindow.
        /// </summary>
        /// <param name="a_database"></param>
        public void setDatabase(IBaseDatabase a_database)
        {
            // Inside this try block the method stores the database, fetches the remote control and
            // communication adapter, publishes them to CSingletonData, and loads TroDatabase from
            // the concrete database's file name. It then registers the services, initialises the
            // bootstrapper, reads the debug flag, subscribes to host events and applies the
            // database language. Any failure here is swallowed and execution continues below.
            try
            {
                m_Database = a_database;
                m_appRemoteControl = (IApplicationRemoteControl) m_Database.getAdditionalValue("ApplicationRemoteControl");
                m_communicationAdapter = (IEasyCommunicationAdapter) m_Database.getAdditionalValue("EasyCommunicationAdapter");
                CSingletonData.Instance.AppRemoteControl = m_appRemoteControl;
                CSingletonData.Instance.Database = m_Database;
                CSingletonData.Instance.TroDatabase.loadFrom(((IXRIRIO.TrovisView4Logic.CTV4BaseDatabase)m_Database).databaseFilename);
                CSingletonData.Instance.LanguageManager = m_rm;

                m_Services.AddSingleton(m_Database);
                m_Services.AddSingleton(new CDatabaseService(m_Database));

                m_Services.AddSingleton(new CAppRemoteControlService(m_appRemoteControl));
                m_Services.AddSingleton(new CLanguageService(m_rm));

                //INFO: Avoid parameter for test creation control
                m_Services.AddSingleton(m_rm);

                CServiceBootstrapper.Initialize(m_Services);

                // The unboxing cast throws when the additional value is missing or not a bool,
                // which the surrounding catch absorbs.
                m_bDebugMode = (bool)m_Database.getAdditionalValue("DebugMode");
                m_appRemoteControl.currentDirectoryChangedEvent += appRemoteControl_currentDirectoryChangedEvent;
                m_appRemoteControl.versionChangedEvent += versionTable_versionChangedEvent;
                m_appRemoteControl.allChangedEvent += viewChangeManager_allChanged;
                m_appRemoteControl.parametersRebuildAndTreeVisualsEvent += viewChangeManager_listViewRebuildAndTreeVisuals;
                m_Database.languageChangedEvent += database_languageChangedEvent;

                setLanguage(m_Database.language);
                m_rm.translateControl(this);
            }
            catch (Exception ex)
            {
            }

            // These steps run outside the try block, so an exception here propagates to the
            // caller. They build an add-on virtual directory under the tree root holding the
            // user-level, online-mode and read-tree-node parameters, plus a subdirectory of
            // CTrendViewer parameters, and end with initAfterDatabase.
            m_TestExecutionControlUnit = new CTestExecutionControlUnit(appRemoteControl, m_Database);
            ITV4DirectoryTreeNode addonDirNode = appRemoteControl.createVirtualDirectory(database.currentTreeTable.rootNode, new CAutotestAddonDirectory(this.FindResource("openIOFolderImage") as ImageSource, this.FindResource("closedIOFolderImage") as ImageSource));
            ((ITV4Directory)addonDirNode.treeItemDirectory).currentLanguageName = "AutoTestAddon";

            new CUserLevelParameter(database: m_Database, appRemoteControl: m_appRemoteControl, parent: addonDirNode);
            new COnlineModeParameter(m_Database, m_appRemoteControl, parent: addonDirNode);
            new CReadTreeNodeParameter(m_Database, m_appRemoteControl, parent: addonDirNode, m_TestExecutionControlUnit);

            ITV4DirectoryTreeNode subDirNode = appRemoteControl.createVirtualDirectory(addonDirNode, new CAutotestAddonDirectory(this.FindResource("openIOFolderImage") as ImageSource, this.FindResource("closedIOFolderImage") as ImageSource));
            ((ITV4Directory)subDirNode.treeItemDirectory).currentLanguageName = "TrendViewerAddon";

            // The same index object is shared by CTrendViewerControlOnlineMode,
            // CTrendViewerAddParameter and CTrendViewerSaveLogFile.
            var index = new CTrendViewerIndex(m_Database, m_appRemoteControl, subDirNode);

            new CTrendViewerCloseAllWindows(m_Database, m_appRemoteControl, subDirNode);

            new CTrendViewerAddWindow(a_database, m_appRemoteControl, subDirNode);

            new CTrendViewerIndividualOnlineMode(m_Database, m_appRemoteControl, subDirNode);
            new CTrendViewerSamplingTime(m_Database, m_appRemoteControl, subDirNode);
            new CTrendViewerOptimizePoints(m_Database, m_appRemoteControl, subDirNode);

            new CTrendViewerOnlineMode(m_Database, m_appRemoteControl, subDirNode);
            new CTrendViewerControlOnlineMode(m_Database, m_appRemoteControl, subDirNode, index);
            new CTrendViewerAddParameter(m_Database, m_appRemoteControl, subDirNode, index);

            var pathParam = new CTrendViewerLogFolderPath(m_Database, m_appRemoteControl, subDirNode, m_TestExecutionControlUnit);
            var fileNameParam = new CTrendViewerLogFileName(m_Database, m_appRemoteControl, subDirNode);

            // Receives the path and file-name parameter objects created just above, together with
            // the shared index.
            new CTrendViewerSaveLogFile(m_Database, m_appRemoteControl, subDirNode, pathParam, fileNameParam, index);

            initAfterDatabase();
        }

        public void SetOtherSetting(Dictionary<string, string> a_value)
        {
            // Replaces the whole dictionary instead of merging entries.
            AppHelper.SETTINGS.DATA.OtherSettings = a_value;
        }

        /// <summary>
        /// handles the currentDirectoryChangedEvent event of the appRemoteControl.
        /// </summary>
        /// <param name="sender">not in use.</param>
        /// <param name="e">not in use.</param>
        private void appRemoteControl_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// handles the languageChangedEvent event of the database.
        /// </summary>
        /// <param name="sender">not in use.</param>
        /// <param name="e">not in use.</param>
        private void database_languageChangedEvent(object sender, EventArgs e)
        {
            // Runs setLanguage again with the database's language, so the fallback, parameter
            // names and UI translation all update.
            setLanguage(m_Database.language);
        }

        /// <summary>
        /// handles the versionChangedEvent event of the viewChangeManager.
        /// </summary>
        /// <param name="sender">not in use.</param>
        /// <param name="e">not in use.</param>
        private void versionTable_versionChangedEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// handles the listViewRebuildAndTreeVisuals event of the viewChangeManager.
        /// </summary>
        /// <param name="sender">not in use.</param>
        /// <param name="e">not in use.</param>
        private void viewChangeManager_listViewRebuildAndTreeVisuals(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// handles the allChanged event of the viewChangeManager.
        /// </summary>
        /// <param name="sender">not in use.</param>
        /// <param name="a_args">not in use.</param>
        private void viewChangeManager_allChanged(object sender, CRebuildAllEventArgs a_args)
        {
        }

        /// <summary>
        /// Each call adds another listener to the process-wide Trace.Listeners collection. Both
        /// constructors call it, so each window instance adds one listener.
        /// </summary>
        protected void InstallDefaultListener()
        {
            var listener = new CE3TraceListener(this);
            Trace.Listeners.Add(listener);
        }

        #endregion IAddOnWindow

        /// <summary>
        /// Unlike the two-argument constructor, this one translates right away and does not disable
        /// the save and search buttons or attach the tree and log selection handlers.
        /// </summary>
        public AutoTestAddOnV2Window()
        {
            InstallDefaultListener();

            InitAutoTestAddOn();

            InitializeComponent();

            m_rm.translateControl(this);
        }

        /// <summary>
        /// Options, recent files and the language manager are loaded before the XAML is built. The
        /// save and search buttons start disabled until a file is opened. The two selection
        /// handlers are attached after InitializeComponent because the named anchorables exist only
        /// from then on.
        /// </summary>
        public AutoTestAddOnV2Window(object a_CCreateTestXMLControl, object a_testControlWindow)
        {
            InstallDefaultListener();

            InitAutoTestAddOn();

            try
            {
                InitializeComponent();
            }
            catch (System.Xaml.XamlParseException)
            {
                throw;
            }

            SetButtonState(false);

            treeTestWindow.IsSelectedChanged += treeTestWindow_IsSelectedChanged;
            testLogWindow.IsSelectedChanged += testLogWindow_IsSelectedChanged;
        }

        /// <summary>
        /// Parses the command line into the shared options. When start files are given, each is
        /// loaded synchronously on the calling thread. Files with exception-state errors are
        /// skipped, and for the others the RefOriginalBase of the root is used. The main execution
        /// view model receives the resulting containers, and the test start is posted to the
        /// dispatcher.
        /// </summary>
        public void HandleStartAddOnsCompleted(object a_value)
        {
            CCommandLineArgumentParser.ParseArguments(null, CSingletonData.Instance.CommandLineOptions);

            if ((CSingletonData.Instance.CommandLineOptions.StartAutoTests != null))
            {
                List<CTestBase> RootTests = new List<CTestBase>();
                foreach (var testFile in CSingletonData.Instance.CommandLineOptions.StartAutoTests)
                {
                    var test = new CTestLoader();
                    test.Database = m_Database;

                    test.LoadTest(testFile);

                    if (!test.Errors.Any(e => e.State == CTestLoader.LoadError.States.Exception))
                    {
                        RootTests.Add((CTestBase)test.TestHierarchie.Test.RefOriginalBase);
                    }

                }

                TestExecutionViewModel.SetTests(m_TestExecutionControlUnit.createExecutionContainersFromTests(RootTests), true);

                m_TestLogView.DataContext = TestExecutionViewModel.TestLogViewModel;

                Application.Current.Dispatcher.BeginInvoke(async () =>
                {
                    await m_TestExecutionControlUnit.StartTests(TestExecutionViewModel.TestTreeListViewModel.TreeListModel.RootTests);
                });
            }
        }

        #region private member functions

        /// <summary>
        /// Updates the Title and the visibility of the Command List
        /// </summary>
        private void NewButton_UpdateCommandList()
        {

            List<object> _commandList = new List<object>()
                        {
                            m_rm.getString("strTestControlCreate"),
                            m_rm.getString("strTestInstructionCreate")
                        };

            this.m_btnNewTest.PopupListViewItems = _commandList;
        }

        /// <summary>
        /// Updates the Title and the visibility of the Command List
        /// </summary>
        private void OpenButton_UpdateRecentFilesList()
        {
            List<object> _commandList = new List<object>();
            foreach (var file in AppHelper.SETTINGS.DATA.RecentFilesList.ListFileName)
            {
                _commandList.Add(file);
            }

            this.m_btnOpenTest.PopupListViewItems = _commandList;

            WriteRecentFiles(AppHelper.SETTINGS.DATA.RecentFilesList);
        }

        /// <summary>
        /// Updates the tree view and its items.
        /// </summary>
        private void InitTestTreeViewInstance()
        {
            if (dockManager.DataContext is not MainViewModel mainModel)
            {
                // Generate the tree main model
                CTimeHelper.Statistics timeStat = new CTimeHelper.Statistics("InitTreeView");
                timeStat.SetTimer("_InitMainModel");
                mainModel = new MainViewModel(m_Database, this, this, m_rm, windowTitle);
                mainModel.OnSelectedTestNode += OnSelectedTestNode;
                mainModel.OnSendCommand += OnSendCommand;
                mainModel.OnCallFunc += OnCallFunc;

                mainModel.FlagRunningStatusChanged += OnFlagRunningStatusChanged;

                m_TestExecutionView.AddChangeLanguageSupport(mainModel);     ///Logview
                m_TestExecutionView.AddChangeEvent(mainModel);               ///Logview

                if (m_appRemoteControl != null)
                {
                    m_appRemoteControl.contextMenuPopupEvent += OnApplicationRemoteControl_contextMenuPopupEvent;
                    m_appRemoteControl.appClosingEvent += M_appRemoteControl_AppClosingEvent;
                }

                timeStat.BuildTimeSpan(CTimeHelper.TypeStatisticItem.Time, "_InitMainModel");
 
                timeStat.SetTimer("_ApplyContextMainModel");
                dockManager.DataContext = mainModel;
                timeStat.BuildTimeSpan(CTimeHelper.TypeStatisticItem.Time, "_ApplyContextMainModel");

                lv_PageLogging.Items.Clear();
                lv_PageLoad.Items.Clear();
            }
        }
        /// <summary>
        /// Sets the cursor through Dispatcher.Invoke so it can be called from any thread. A null
        /// Mouse.OverrideCursor restores normal cursors.
        /// </summary>
        private void SetWaitCursor(bool a_ON = false)
        {
            Application.Current.Dispatcher.Invoke(
                () => Mouse.OverrideCursor = a_ON ? Cursors.Wait : null);
        }
        #endregion private member functions

        #region Content

        /// <summary>
        /// Falls die Anwendung das Fenster zum Schlißen frei gegeben hat, darf nichts auf den Event gemacht werden
        /// und direkt die VM freigegeben werden
        /// Sonst müssen die Popups vorher zu geklappt werden.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void M_appRemoteControl_AppClosingEvent(object sender, CAppClosingEventArgs e)
        {
            if (dockManager.DataContext is MainViewModel mainModel)
            {
                mainModel.OnAppClosingEvent(sender, e);
            }
        }

        private void OnSelectedTestNode(CTestBase a_testNode)
        {
            EditTestBase(a_testNode);
        }

        public void ShowTestDesignWindow()
        {
            this.treeWindow.Show();
            this.treeWindow.IsActive = true;
        }

        /// <summary>
        /// EditTestBase wird aufgerufen, wenn ein Item im Tree selektiert wird
        /// </summary>
        /// <param name="a_testNode"></param>
        public void EditTestBase(CTestBase a_testNode)
        {
            if (a_testNode != null)
            {
                Trace.WriteLine($"EditTestBase ({a_testNode.Header.Name}) - EditTestBase BS - {DateTime.Now.ToString("HH.mm.ss.fff")}");
                bool hasLogs = a_testNode.ConversionLog.Count > 0;
                Trace.WriteLine($"EditTestBase ({a_testNode.Header.Name}) - EditTestBase 1 - {DateTime.Now.ToString("HH.mm.ss.fff")}");
                if (hasLogs)
                {
                    this.TestConversionViewModel = new(a_testNode.ConversionLog);
                    Trace.WriteLine($"EditTestBase ({a_testNode.Header.Name}) - EditTestBase 2 - {DateTime.Now.ToString("HH.mm.ss.fff")}");
                }
                this.TestHasConversionLogs = hasLogs;
                Trace.WriteLine($"EditTestBase ({a_testNode.Header.Name}) - EditTestBase 3 - {DateTime.Now.ToString("HH.mm.ss.fff")}");
                this.testConversionLogWindow.IsVisible = hasLogs;
                Trace.WriteLine($"EditTestBase ({a_testNode.Header.Name}) - EditTestBase BE - {DateTime.Now.ToString("HH.mm.ss.fff")}");

                if (a_testNode is CTestControl)
                {
                    Trace.WriteLine($"EditTestBase ({a_testNode.Header.Name}) - CTestControl - S - {DateTime.Now.ToString("HH.mm.ss.fff")}");
                    CreateDocumentTestControl((CTestControl)a_testNode);
                }
                else if (a_testNode is CTestInstruction)
                {
                    Trace.WriteLine($"EditTestBase ({a_testNode.Header.Name}) - CTestInstruction - S - {DateTime.Now.ToString("HH.mm.ss.fff")}");
                    CreateDocumentTestInstruction((CTestInstruction)a_testNode);
                }
            }
        }


        /// <summary>
        /// Serach Filter for Control Parameter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox sendet)
            {
                var strResult = default(string);

                await Debouncer.DelayProcessing(sendet.Text, x => strResult = x, 500);

                if (strResult != null)
                {
                    (sender as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
            }
        }

        /// <summary>
        /// Extends the host context menu only in TestDaten state, with a remote control present,
        /// for menus coming from the add-on tree view. A submenu with start, preconfiguration and
        /// monitoring entries is added, each tagged with its parameter type and enabled by the
        /// current selection. The separator appears only when the menu already has items, and
        /// cancelPopup is cleared so the menu shows.
        /// </summary>
        private void OnApplicationRemoteControl_contextMenuPopupEvent(object a_sender, CContextMenuPopupEventArgs a_CContextMenuPopupEventArgs)
        {
            if ((m_state == StateLayout.TestDaten) && (m_appRemoteControl != null))
            {
                if (a_CContextMenuPopupEventArgs.contextMenu is ContextMenu objContextMenu)
                {
                    if (a_CContextMenuPopupEventArgs.contextMenuPopupSource == TContextMenuPopupSource.fromAddOnTreeView)
                    {
                        MenuItem objTestItem;
                        objTestItem = new MenuItem
                        {
                            Header = m_rm.getString("strAutoTestAddonV2_remoteControl_contextMenuPopupEvent"),
                            IsEnabled = true
                        };

                        MenuItem objStartParameter = new MenuItem() { Header = m_rm.getString("strAutoTestAddonV2_Startparameter") };
                        objStartParameter.Click += OnApplicationRemoteControl_contextMenuMenuItem_Click;
                        objStartParameter.Tag = CPageBase.EAutoTestAddonParameterType.StartParameter;
                        List<IBaseTreeNode> selectedTreeNodes = new List<IBaseTreeNode>(m_appRemoteControl.currentSelectedTreeNodes);

                        if (selectedTreeNodes.Count > 1)
                        {
                            // With several nodes selected, only nodes whose parent is a directory
                            // are kept.
                            selectedTreeNodes = selectedTreeNodes.FindAll(treeNode => treeNode.parentTreeNode.treeItemType == TTreeItemTypes.cDirectory);
                        }

                        // The start entry stays enabled only when exactly one node remains and the
                        // first node of the original selection is a writeable parameter.
                        if (!(selectedTreeNodes.Count == 1 && m_appRemoteControl.currentSelectedTreeNodes[0].treeItemType == TTreeItemTypes.cParameter && m_appRemoteControl.currentSelectedTreeNodes[0].isItemWriteable == true))
                        {
                            objStartParameter.IsEnabled = false;
                        }

                        MenuItem objAddonParameter = new MenuItem() { Header = m_rm.getString("strAutoTestAddonV2_Vorkonfiguration") };
                        objAddonParameter.Click += OnApplicationRemoteControl_contextMenuMenuItem_Click;
                        objAddonParameter.Tag = CPageBase.EAutoTestAddonParameterType.ConfigurationParameter;

                        // Preconfiguration requires every selected node to be a writeable
                        // parameter; one exception disables the entry.
                        foreach (var node in m_appRemoteControl.currentSelectedTreeNodes)
                        {
                            if (!(node.treeItemType == TTreeItemTypes.cParameter && node.isItemWriteable == true))
                            {
                                objAddonParameter.IsEnabled = false;
                                break;
                            }
                        }

                        MenuItem objMonitoringParameter = new MenuItem() { Header = m_rm.getString("strAutoTestAddonV2_Beobachtungswerte") };
                        objMonitoringParameter.Click += OnApplicationRemoteControl_contextMenuMenuItem_Click;
                        objMonitoringParameter.Tag = CPageBase.EAutoTestAddonParameterType.MonitoringParameter;

                        // Monitoring requires every selected node to be a parameter whose
                        // executeFlag is false.
                        foreach (var node in m_appRemoteControl.currentSelectedTreeNodes)
                        {
                            if (!(node.treeItemType == TTreeItemTypes.cParameter && node.treeItemParameter.executeFlag == false))
                            {
                                objMonitoringParameter.IsEnabled = false;
                                break;
                            }
                        }

                        objTestItem.Items.Add(objStartParameter);
                        objTestItem.Items.Add(objAddonParameter);
                        objTestItem.Items.Add(objMonitoringParameter);

                        if (objContextMenu.Items.Count > 0)
                        {
                            objContextMenu.Items.Add(new Separator());
                        }
                        objContextMenu.Items.Add(objTestItem);

                        a_CContextMenuPopupEventArgs.cancelPopup = false;
                    }
                }
            }
        }

        /// <summary>
        /// handles the click events of the test design menu items.
        /// </summary>
        /// <param name="a_sender">clicked item.</param>
        /// <param name="a_routedEventArgs">not in use.</param>
        private void OnApplicationRemoteControl_contextMenuMenuItem_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            List<IBaseTreeNode> a_objNodes = new List<IBaseTreeNode>();
            CPageBase.EAutoTestAddonParameterType? parameterType;
            parameterType = (a_sender as MenuItem).Tag as CPageBase.EAutoTestAddonParameterType?;

            if (parameterType != null)
            {
                if(parameterType == CPageBase.EAutoTestAddonParameterType.MonitoringParameter)
                {
                    foreach (var node in m_appRemoteControl.currentSelectedTreeNodes)
                    {
                        if (node.treeItemType == TTreeItemTypes.cParameter)
                        {
                            a_objNodes.Add(node);
                        }
                    }
                    OnAddTreeNodes?.Invoke(parameterType.Value, a_objNodes);
                }
                else if (parameterType.Value == CPageBase.EAutoTestAddonParameterType.ConfigurationParameter)
                {
                    foreach (var node in m_appRemoteControl.currentSelectedTreeNodes)
                    {
                        if (node.treeItemType == TTreeItemTypes.cParameter && node.isItemWriteable == true)
                        {
                            a_objNodes.Add(node);
                        }
                        else if (m_appRemoteControl.currentSelectedTreeNodes.Count == 1)
                        {
                            MessageBox.Show(m_rm.getString("strAutoTestAddonV2_InvalidParamCfg"));
                        }
                    }
                    OnAddTreeNodes?.Invoke(parameterType.Value, a_objNodes);
                }
                else if (parameterType.Value == CPageBase.EAutoTestAddonParameterType.StartParameter)
                {
                    a_objNodes = new List<IBaseTreeNode>(m_appRemoteControl.currentSelectedTreeNodes);

                    // With several nodes selected, nodes whose parent is a parameter and invisible
                    // nodes are dropped. For example, a parameter selected together with two of
                    // its child nodes leaves just the parameter.
                    if (a_objNodes.Count > 1)
                    {
                        a_objNodes.RemoveAll(treeNode => treeNode.parentTreeNode.treeItemType == TTreeItemTypes.cParameter);
                        a_objNodes.RemoveAll(treeNode => treeNode.isItemVisible == false);
                    }
                    if (a_objNodes.Count == 1)
                    {
                        if (a_objNodes[0].treeItemType == TTreeItemTypes.cParameter && a_objNodes[0].isItemWriteable == true)
                        {
                            OnAddTreeNodes?.Invoke(parameterType.Value, a_objNodes);
                        }
                        else
                        {
                            MessageBox.Show(m_rm.getString("strAutoTestAddonV2_InvalidParam"));
                        }

                    }
                    else
                    {
                        MessageBox.Show(m_rm.getString("strAutoTestAddonV2_OneStartParam"));
                    }
                }
            }
        }

        #endregion

        #region Layout Steuerung

        private void CustomSplitButtonCtrl_NewLoaded(object sender, RoutedEventArgs e)
        {
            m_btnNewTest.MainButtonImage = new Image() { Source = (ImageSource)Resources["newImage"] };
            this.NewButton_UpdateCommandList();
        }

        private async void CustomSplitButtonCtrl_NewPopupListViewDoubleClick(object item, MouseButtonEventArgs e)
        {
            // The clicked item is compared with the current translated captions, so the popup list
            // must match the active language.
            if (item is string strItem && !string.IsNullOrEmpty(strItem))
            {
                if (strItem == m_rm.getString("strTestControlCreate"))
                {
                    await DoCreateNewTest(TestType.TestControl);
                }
                else if (strItem == m_rm.getString("strTestInstructionCreate"))
                {
                    await DoCreateNewTest(TestType.TestInstruction);
                }
            }
        }


        private void CustomSplitButtonCtrl_OpenLoaded(object sender, RoutedEventArgs e)
        {
            m_btnOpenTest.MainButtonImage = new Image() { Source = (ImageSource)Resources["openImage"] };
            OpenButton_UpdateRecentFilesList();
        }

        /// <summary>
        /// An existing file is opened through DoOpen on the dispatcher. Because DoOpen is async
        /// void, the awaited InvokeAsync completes before loading finishes. A missing file triggers
        /// a message with $FILE$ replaced by the path.
        /// </summary>
        private async void CustomSplitButtonCtrl_OpenPopupListViewDoubleClick(object item, MouseButtonEventArgs e)
        {
            if (item is string strOpenFile)
            {
                if (File.Exists(strOpenFile))
                {
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        DoOpen(strOpenFile);
                    });
                }
                else
                {
                    CMessageBox.Show(m_rm.getString("strOpenFile_NotAvailable").Replace("$FILE$", strOpenFile), m_rm.getString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
        }


        /// <summary>
        /// Handle switching focus and visibility depending on main dock selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTreeWindow_IsSelectedChanged(object sender, EventArgs e)
        {
            if (sender is LayoutAnchorable layout)
            {
                // The toolbar tray can take focus only while the sending anchorable is selected.
                this.m_ctrlMainToolBarTray.Focusable = (layout.IsSelected);
            }
        }

        #endregion

        /// <summary>
        /// Process the incoming command 
        /// </summary>
        /// <param name="a_cmd"></param>
        /// <param name="a_value"></param>
        private async void OnSendCommand(IProcessCommand.tagCommand a_cmd, object a_value)
        {
            string strCmd = a_cmd.ToString();

            if (!string.IsNullOrEmpty(strCmd) && strCmd.ToUpper().EndsWith("ASYNC"))
            {
                await ProcessCommandAsync(a_cmd, a_value);
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                ProcessCommand(a_cmd, a_value);
            });
        }

        #region ContextMenu

        /// <summary>
        /// GotFocus inner control menu
        /// Inside components does NoT support the ContextMenu Popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lv_PageLogging_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {

            if (sender is ListView ctrlListView)
            {
                var _contextMenu = new ContextMenu() { StaysOpen = true };
                _contextMenu.Visibility = Visibility.Visible;

                MenuItem ctrlClearLogDataMenuItem = new MenuItem() { Header = "Clear all log data" }; ;
                ctrlClearLogDataMenuItem.Tag = ctrlListView;
                ctrlClearLogDataMenuItem.Click += CtrlClearLogDataMenuItem_Click;

                _contextMenu.Items.Add(ctrlClearLogDataMenuItem);

                MenuItem ctrlSaveLogDataMenuItem = new MenuItem() { Header = "Save all log data" };
                ctrlSaveLogDataMenuItem.Tag = ctrlListView;
                ctrlSaveLogDataMenuItem.Click += CtrlSaveLogDataMenuItem_Click;

                _contextMenu.Items.Add(ctrlSaveLogDataMenuItem);



                MenuItem ctrlCreatePerfSnapShot = new MenuItem() { Header = "Create snap shot" };
                ctrlCreatePerfSnapShot.Tag = ctrlListView;
                ctrlCreatePerfSnapShot.Click += CtrlCreatePerfSnapShot_Click;

                _contextMenu.Items.Add(ctrlCreatePerfSnapShot);

                MenuItem ctrlResetPerData = new MenuItem() { Header = "Reset performace data" };
                ctrlResetPerData.Tag = ctrlListView;
                ctrlResetPerData.Click += CtrlResetPerData_Click;

                _contextMenu.Items.Add(ctrlResetPerData);

                MenuItem ctrlPrintPerfDataMenuItem = new MenuItem() { Header = "Save performace data" };
                ctrlPrintPerfDataMenuItem.Tag = ctrlListView;
                ctrlPrintPerfDataMenuItem.Click += CtrlPrintSnapSotMenuItem_Click;

                _contextMenu.Items.Add(ctrlPrintPerfDataMenuItem);

                ctrlListView.ContextMenu = _contextMenu;
            }
        }

        /// <summary>
        /// Clear all log data from the LV
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtrlClearLogDataMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem ctrlMenuItem)
            {
                ((ctrlMenuItem.Tag as ListView))?.Items.Clear();
            }
        }

        /// <summary>
        /// Save all log data from the LV
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtrlSaveLogDataMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem ctrlMenuItem && ctrlMenuItem.Tag != null && ctrlMenuItem.Tag is ListView)
            {
                List<string> _list = new List<string>();

                foreach (ListViewItem objLVI in (ctrlMenuItem.Tag as ListView).Items)
                {
                    _list.Add(objLVI.Content.ToString());
                }

                if (_list.Count > 0)
                {
                    string strModulePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "AutoTestAddOnV2");

                    strModulePath = System.IO.Path.Combine(strModulePath, "debugLogs");

                    if (!Directory.Exists(strModulePath))
                    {
                        Directory.CreateDirectory(strModulePath);
                    }

                    using (StreamWriter outputFile = new StreamWriter(Path.Combine(strModulePath, DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt")))
                    {
                        foreach (string item in _list)
                        {
                            outputFile.WriteLine(item);
                        }
                    }
                }
            }
        }

        private void CtrlCreatePerfSnapShot_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                CServerDiagnosticData.Instance.CreateSnapShot();
            }
        }
        private void CtrlResetPerData_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                CServerDiagnosticData.Instance.ResetPerfData();
            }
        }
        /// <summary>
        /// Takes the snapshot lines from CServerDiagnosticData, passing an empty string, and writes
        /// them with the same timestamp naming into the dumpPerfData folder. Nothing is written
        /// when the list is empty.
        /// </summary>
        private void CtrlPrintSnapSotMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem ctrlMenuItem && ctrlMenuItem.Tag != null && ctrlMenuItem.Tag is ListView)
            {
                List<string> _list = CServerDiagnosticData.Instance.SaveSnapShot("");

                if (_list.Count > 0)
                {
                    string strModulePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "AutoTestAddOnV2");

                    strModulePath = System.IO.Path.Combine(strModulePath, "dumpPerfData");

                    if (!Directory.Exists(strModulePath))
                    {
                        Directory.CreateDirectory(strModulePath);
                    }

                    using (StreamWriter outputFile = new StreamWriter(Path.Combine(strModulePath, DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt")))
                    {
                        foreach (string item in _list)
                        {
                            outputFile.WriteLine(item);
                        }
                    }
                }
            }
        }
        #endregion

        private void OnFlagRunningStatusChanged(object sender, EventArgs e)
        {
            // Both buttons are enabled only while no test is running. The update is marshalled to
            // this window's dispatcher with Invoke.
            if (sender != null && sender is MainViewModel.CExecutionStatus _CExecutionStatus)
            {
                bool bBtnNewTestEnabled = _CExecutionStatus.NoTestRunning;
                bool bBtnOpenTestEnabled = _CExecutionStatus.NoTestRunning;

                Dispatcher.Invoke(() =>
                {
                    m_btnNewTest.IsEnabled = bBtnNewTestEnabled;
                    m_btnOpenTest.IsEnabled = bBtnOpenTestEnabled;
                });
            }
        }

        private void m_btnNewTestExecution_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// If the document document tree window is selected set the focus to the test log tab in the layout
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeTestWindow_IsSelectedChanged(object sender, EventArgs e)
        {
            // Selecting the tree test window also selects the test log tab, unless that tab is
            // already selected.
            if (sender is LayoutAnchorable layout)
            {
                if (layout.IsSelected)
                {
                    if (!this.testLogWindow.IsSelected)
                    {
                        this.testLogWindow.IsSelected = true;
                    }
                }
            }
        }

        private void testLogWindow_IsSelectedChanged(object sender, EventArgs e)
        {
            if (sender is LayoutAnchorable layout)
            {
                if (layout.IsSelected)
                {
                    if (this.treeTestWindow.IsSelected)
                    {
                    }
                }
            }
        }
    }
}
