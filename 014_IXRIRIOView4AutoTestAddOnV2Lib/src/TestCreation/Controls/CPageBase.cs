/*
 * Base WPF page control that turns dragged monitoring-tree nodes or list entries into
 * configuration, monitoring or start parameter items, and keeps them in a
 * FullyObservableCollection shown by a ListView. Drag handlers (DoMouseMove, DoDragOver,
 * DoDragOverItem, DoDragEnterItem, DoDragLeaveItem, DoDrop, DoDropItem) pick the payload from the
 * first data format. They then convert it through CreateParametersFromTreeNodes or
 * CreateParametersFrom, and change the collection through AddParametersToList or
 * InsertParametersToList. Each change ends in rebuildListView, which renumbers ids and recreates
 * entries, and then DoUpdate raises OnUpdate. m_dragStartListView decides whether a drop converts
 * new items or reorders existing ones. ApplyData must run before any drop, because the rebuild
 * reads m_base_database.
 */
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Events;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using System.Windows.Media.Animation;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using System.Windows.Media;
using System.Text.RegularExpressions;
using IXRIRIO.CoreDatabaseLogic;

using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using System.IO;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Dialog;
using System.Diagnostics;
using IXRIRIO.Common;
using Path = System.IO.Path;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Defines base class implementing IPageControls
    /// </summary>
    public class CPageBase : UserControl, IPageControls
    {

        /// <summary>
        /// Defines current instance of language resourcemanger
        /// </summary>
        protected CWPFLanguageResourceManager m_rm;

        /// <summary>
        /// Defines resource key
        /// </summary>
        protected string m_strTitleRaw;

        /// <summary>
        /// Defines current setted language identificatior
        /// </summary>
        protected string m_strLanguage;

        /// <summary>
        /// Defines current instance of basedatabase
        /// </summary>
        protected IBaseDatabase m_base_database;

        /// <summary>
        /// Contains instance of data to read/write for one page
        /// </summary>
        protected object m_base_data;

        /// <summary>
        /// Cached manager built from the add-on configuration file by GetDragDropFolderManager;
        /// null until first needed, and replaced whenever that method is called with a_UseCache
        /// false.
        /// </summary>
        protected CDragDropFolderManager m_dragAndDropFolder;

        /// <summary>
        /// List view a list-entry drag came from. DoDrop and DoDropItem set it from DDdata.Source,
        /// or to null for tree drops, and the list helpers compare it with the target list:
        /// different means convert and add, equal means reorder. DoMouseMove only starts a drag
        /// while it is non-null.
        /// </summary>
        protected ListView m_dragStartListView;

        /// <summary>
        /// Position, relative to the list view, from which DoMouseMove measures how far the mouse
        /// has moved before a drag begins.
        /// </summary>
        protected Point m_dragStartPoint;

        /// <summary>
        /// Set to true by DoDrop and DoDropItem once they have processed a recognised payload; this
        /// class never resets it.
        /// </summary>
        protected bool m_IsDragHandled;

        /// <summary>
        /// The single insert-position adorner. DoDragEnterItem creates it only while it is null, so
        /// at most one exists at a time; DoDragLeaveItem and DoDropItem remove it from the adorner
        /// layer and null it.
        /// </summary>
        private Adorner m_InsertMarker;

        public bool isDisplayCheckEnabled { get; set; }

        /// <summary>
        /// Private backing value for the read-only static targetParameter; nothing in this class
        /// changes it.
        /// </summary>
        private static string targetParameterVal = "0.0";
        public static string targetParameter { get { return targetParameterVal; } }
        /// <summary>
        /// Static flags and lists are shared by every page instance. allDroppedParameters receives
        /// each item that CreateParametersFromTreeNodes creates and is never cleared here, so it
        /// keeps growing across drops and pages.
        /// </summary>
        public static bool isUserEventLogging = false;
        public static bool isProtocolEventSelected = false;
        public static bool isProtocolTypeSelected = false;
        public static List<IAutoTestAddOnParameter> allDroppedParameters = new List<IAutoTestAddOnParameter>();

        /// <summary>
        /// Combo box item model; SelectComboBoxItemByValue matches items by their index string, and
        /// hasImage is true exactly when image is set.
        /// </summary>
        public class CComboBoxItem
        {
            public bool hasImage { get { return image != null; } }
            public ImageSource image { get; set; }
            public string index { get; set; }
            public string name { get; set; }
        }

        /// <summary>
        /// Payload of a list-entry drag, built by DoMouseMove: Source is the list view, Item the
        /// ListViewItem under the cursor, Data the selected entries. The handlers check Data's
        /// runtime type before use.
        /// </summary>
        public class DDdata
        {
            public DDdata()
            {
                Reorder = false;
            }

            public DependencyObject Source { get; set; }
            public DependencyObject Item { get; set; }
            public object Data { get; set; }
            public bool Reorder { get; set; }
        }

        /// <summary>
        /// Selects which concrete item type the switches in this class create
        /// (CConfigurationParameterItem, CWatchParameterItem or CStartParameterItem) and which list
        /// view entry wraps it; every such switch throws ArgumentException for any other value.
        /// </summary>
        public enum EAutoTestAddonParameterType
        {
            ConfigurationParameter = 0,
            MonitoringParameter = 1,
            StartParameter = 2,
        }


        /// <summary>
        /// Explicit interface member that hands out the control's WPF DataContext.
        /// </summary>
        object IPageControls.DataContext => base.DataContext;


        /// <summary>
        /// Static, so a single set of protocol item lists is shared by all pages.
        /// </summary>
        public static List<View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls.CUserEventLogEntryDialog.ItemTestParameterUserEvent> ProtocolTypeItems { get; set; }

        public static List<View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls.CUserEventLogEntryDialog.ItemTestParameterUserEvent> ProtocolEventItems { get; set; }

        public static List<View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls.CUserEventLogEntryDialog.ItemTestParameterUserEvent> ProtocolTimeItems { get; set; }

        public static int Protocol_ID1 { get; set; }
        public static int Protocol_ID2 { get; set; }

        /// <summary>
        /// Builds one item per vector element for every child node whose parameter is a
        /// CBaseParameter with the given id. Element i is read from the parameter table at
        /// parameter.id + i * dimensionIDInc. For example, id 100, dimensionIDInc 2 and dimension 3
        /// yield ids 100, 102 and 104 with Index 0, 1 and 2. A dimension of zero or less adds
        /// nothing for that node.
        /// </summary>
        private List<View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls.CUserEventLogEntryDialog.ItemTestParameterUserEvent> getProtocolItems(IList<IBaseTreeNode> a_treeChildNodes, int treeItemId, int dimension)
        {
            List<View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls.CUserEventLogEntryDialog.ItemTestParameterUserEvent> protocolItems = new List<View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls.CUserEventLogEntryDialog.ItemTestParameterUserEvent>();
            foreach (var node in a_treeChildNodes)
            {
                var parameter = node.treeItemParameter as CBaseParameter;
                if (parameter != null && node.treeItemParameter.id == treeItemId)
                {
                    var name = parameter.name;

                    // add index of dimension in case of parameter is a vector
                    for (int i = 0; i < dimension; i++)
                    {
                        var param = node.treeItemParameter.database.currentParameterTable.parameters[(parameter.id + (i * parameter.dimensionIDInc))];

                        protocolItems.Add(new View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls.CUserEventLogEntryDialog.ItemTestParameterUserEvent()
                        {
                            Name = param.name,
                            Index = i,
                            ID = (uint)param.id,
                            treeID = (uint)node.id,
                            RawValue = param.Value,
                            FValue = (string)param.getProcessedFromRaw(param.Value),
                        });
                    }
                }
            }

            return protocolItems;
        }

        /// <summary>
        /// Maps each parameter to a new item of the target type, copying TestInstruction, id,
        /// itemId, treeId and name and keeping the input order; empty input gives an empty list,
        /// and an unknown type throws ArgumentException with no message.
        /// </summary>
        private List<CAutoTestBasisParameter> ConvertParameterList(IList<IAutoTestAddOnParameter> a_parameters, EAutoTestAddonParameterType a_targetType)
        {
            List<CAutoTestBasisParameter> result = new List<CAutoTestBasisParameter>();
            CAutoTestBasisParameter item;

            foreach (var parameter in a_parameters)
            {
                switch (a_targetType)
                {
                    case EAutoTestAddonParameterType.ConfigurationParameter:
                        item = new CConfigurationParameterItem(parameter.TestInstruction, parameter.id, parameter.itemId, parameter.treeId, parameter.name);
                        break;

                    case EAutoTestAddonParameterType.MonitoringParameter:
                        item = new CWatchParameterItem(parameter.TestInstruction, parameter.id, parameter.itemId, parameter.treeId, parameter.name);
                        break;

                    case EAutoTestAddonParameterType.StartParameter:
                        item = new CStartParameterItem(parameter.TestInstruction, parameter.id, parameter.itemId, parameter.treeId, parameter.name);
                        break;

                    default:
                        throw new ArgumentException();
                }

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Convenience overload that passes false for a_ignoreParameterChildren;
        /// DebuggerStepThrough makes the debugger step over this wrapper.
        /// </summary>
        [DebuggerStepThrough]
        protected virtual List<IAutoTestAddOnParameter> CreateParametersFromTreeNodes(List<IBaseTreeNode> a_treeNodes, EAutoTestAddonParameterType a_parameterType)
        {
            return CreateParametersFromTreeNodes(a_treeNodes, a_parameterType, false);
        }

        /// <summary>
        /// Chooses one of three modes from GetSpecialParameter: null or empty converts each
        /// non-directory node directly, one of the listed markers opens the chart selection dialog,
        /// and any marker containing "EVENTLOGGING" opens the logging dialog. Each created item
        /// also goes into allDroppedParameters. An exception reaching the outer catch is shown in a
        /// message box and yields an empty list, so callers make no change to their lists.
        /// </summary>
        protected virtual List<IAutoTestAddOnParameter> CreateParametersFromTreeNodes(List<IBaseTreeNode> a_treeNodes, EAutoTestAddonParameterType a_parameterType, bool a_ignoreParameterChildren)
        {
            try
            {
                // drag from the monitoring tree
                var parameterList = a_treeNodes;
                List<IAutoTestAddOnParameter> result = new List<IAutoTestAddOnParameter>();
                IAutoTestAddOnParameter item;
                // Null when m_base_data is not a CTestInstruction; it is then passed on as null to
                // every created item.
                var testinstruction = m_base_data as CTestInstruction;

                // The base GetSpecialParameter returns null, so without an override only the plain
                // conversion path is taken.
                var param = GetSpecialParameter(parameterList);

                if (!String.IsNullOrEmpty(param))
                {
                    // The chart dialog path is taken only when the marker equals one of these
                    // names exactly.
                    if (SelectParameterFromChart.IsOneOfThis(param, new List<string>() { "$PST_REPORT", "$FST_REPORT", "$VSIG_REPORT", "$LOWERENDPOSITION", "$UPPERENDPOSITION", "$VALVEPOSITION", "$SETPOINTDEVIATION", "$LOADCYCLE", "$SUPPLYPRESSURECOURSE", "$DEADZONETEST", "$VSIG_STATISTICS" }))
                    {
                        #region Scan Data from selected folder
                        // This inner catch swallows every failure silently, so the method returns
                        // whatever items were added before the failure, with no message box.
                        try
                        {

                            // Uses the cached folder manager and picks the configuration entry for
                            // the current module name.
                            var dd = this.GetDragDropFolderManager();
                            var cfg = dd.GetReferenceOfCurrentModul(m_base_database.moduleName);

                            // Assumes the first dragged node is a directory node of these types.
                            // An empty list or another node type throws here, and the inner catch
                            // then ends the drop with no items.
                            int folderID = ((CDirectoryTreeNode)((CTV4DirectoryTreeNode)parameterList[0])).directoryID;

                            var childNodes = ((CBaseTreeNode)((CTV4DirectoryTreeNode)parameterList[0])).childNodes;

                            var dlg = new SelectParameterFromChart(cfg, folderID, childNodes, m_rm);

                            // ShowDialog returns a nullable bool; only an explicit true goes on to
                            // create items.
                            bool? test = dlg.ShowDialog();
                            if (test != null && ((bool)test) == true)
                            {
                                foreach (var x in dlg.Result)
                                {
                                    switch (a_parameterType)
                                    {
                                        case EAutoTestAddonParameterType.ConfigurationParameter:
                                            // Each item id is result.Count, so ids run 0, 1, 2 in
                                            // creation order. The " [n]" suffix is added only when
                                            // Index > 0: element 0 keeps the bare name, and Index
                                            // 2 turns a name X into "X [2]".
                                            item = new CConfigurationParameterItem(testinstruction, result.Count, x.ID, x.TID, x.Name + (x.Index > 0 ? " [" + x.Index.ToString() + "]" : ""));
                                            break;

                                        case EAutoTestAddonParameterType.MonitoringParameter:

                                            double fMonitoring = 0d;

                                            foreach (var sa in dlg.m_scanner.listBlocks)
                                            {
                                                foreach (var par in sa.Items)
                                                {
                                                    if (par.ID == x.ID)
                                                    {
                                                        fMonitoring = Convert.ToDouble(par.FValue);
                                                    }
                                                }
                                            }

                                            item = new CWatchParameterItem(fMonitoring, testinstruction, result.Count, x.ID, x.TID, x.Name + (x.Index > 0 ? " [" + x.Index.ToString() + "]" : ""));
                                            break;

                                        case EAutoTestAddonParameterType.StartParameter:
                                            item = new CStartParameterItem(testinstruction, result.Count, x.ID, x.TID, x.Name + (x.Index > 0 ? " [" + x.Index.ToString() + "]" : ""));
                                            break;

                                        default:
                                            throw new ArgumentException("Unknown EAutoTestAddonParameterType!" + a_parameterType.ToString());
                                    }

                                    result.Add(item);

                                    // Also recorded in the shared static list, whether or not the
                                    // caller later uses the result.
                                    CPageBase.allDroppedParameters.Add(item);
                                }
                            }


                        }
                        catch (Exception)
                        {
                            // do nothing
                        }
                        #endregion
                    }
                    else // Scan for User Logging
                    if (param.Contains("EVENTLOGGING"))
                    {
                        #region Scan Data for User Logging

                        // Reads the "EVENTLOGGING" group of the module configuration and looks up
                        // its four entries by group name; a missing entry throws the error below,
                        // which the outer catch shows in a message box.
                        var dd = this.GetDragDropFolderManager();
                        var group = dd.GetReferenceOfCurrentModul(m_base_database.moduleName).GetFromIdent("EVENTLOGGING").List;

                        var logParameterEntry = group.FirstOrDefault(l => l.Group == "TIME_DEVICE_OPERATING_ID");
                        var logTypeParameterEntry = group.FirstOrDefault(l => l.Group == "USER_EVENT_LOG_TYPE_RAW_DATA_START_ID");
                        var logEventParameterEntry = group.FirstOrDefault(l => l.Group == "USER_EVENT_LOG_EVENT_RAW_DATA_START_ID");
                        var logTimeParameterEntry = group.FirstOrDefault(l => l.Group == "USER_EVENT_LOG_TIME_RAW_DATA_START_ID");

                        string errorMessage = $"Logging parameters seems to be misconfigured for module {m_base_database.moduleName}. Please check AutoTestAddOnV2Config.xml and contact a developer.";

                        if (logParameterEntry == null || logTypeParameterEntry == null || logEventParameterEntry == null || logTimeParameterEntry == null)
                        {
                            throw new Exception(errorMessage);
                        }

                        // The log parameters are resolved in the singleton database's current
                        // parameter table, not in m_base_database; TryGetValue leaves a variable
                        // null when the id is absent, and that fails the type checks further down.
                        IXRIRIO.CoreObjects.IBaseDatabase a_database = CSingletonData.Instance.Database;

                        IXRIRIO.CoreObjects.IBaseParameter logParameter, logTypeParameter, logEventParameter, logTimeParameter;
                        a_database.currentParameterTable.parameters.TryGetValue(logParameterEntry.ID, out logParameter);
                        a_database.currentParameterTable.parameters.TryGetValue(logTypeParameterEntry.ID, out logTypeParameter);
                        a_database.currentParameterTable.parameters.TryGetValue(logEventParameterEntry.ID, out logEventParameter);
                        a_database.currentParameterTable.parameters.TryGetValue(logTimeParameterEntry.ID, out logTimeParameter);

                        // Finds the parameter tree node for each log column by matching its
                        // parameter id; FirstOrDefault takes the first match in dictionary
                        // enumeration order, and no tree node is looked up for the operating-time
                        // entry.
                        IXRIRIO.CoreObjects.IBaseTreeNode nodeType = a_database.currentTreeTable.nodeDictionary.Values.FirstOrDefault(treeNode => treeNode is CParameterTreeNode && treeNode.treeItemParameter?.id == logTypeParameterEntry.ID);

                        IXRIRIO.CoreObjects.IBaseTreeNode nodeEvent = a_database.currentTreeTable.nodeDictionary.Values.FirstOrDefault(treeNode => treeNode is CParameterTreeNode && treeNode.treeItemParameter?.id == logEventParameterEntry.ID);

                        IXRIRIO.CoreObjects.IBaseTreeNode nodeTime = a_database.currentTreeTable.nodeDictionary.Values.FirstOrDefault(treeNode => treeNode is CParameterTreeNode && treeNode.treeItemParameter?.id == logTimeParameterEntry.ID);


                        // Proceeds only when the group has exactly four entries, all four
                        // parameters are CBaseParameter and all three tree nodes exist; any other
                        // case throws the same configuration error.
                        if (group.Count == 4 &&
                            logParameter is IXRIRIO.CoreDatabaseLogic.CBaseParameter &&
                            logTypeParameter is IXRIRIO.CoreDatabaseLogic.CBaseParameter &&
                            logEventParameter is IXRIRIO.CoreDatabaseLogic.CBaseParameter &&
                            logTimeParameter is IXRIRIO.CoreDatabaseLogic.CBaseParameter &&
                            nodeType != null && nodeEvent != null && nodeTime != null)
                        {
                            // The dialog result is a nullable tuple: Item1 to Item3 say whether
                            // the event, type and time columns were chosen, and Item4 holds the
                            // selected rows.
                            var diag = new SelectLoggingParametersView(logParameter as IXRIRIO.CoreDatabaseLogic.CBaseParameter, logTypeParameter as IXRIRIO.CoreDatabaseLogic.CBaseParameter, logEventParameter as IXRIRIO.CoreDatabaseLogic.CBaseParameter, logTimeParameter as IXRIRIO.CoreDatabaseLogic.CBaseParameter);

                            var test = diag.ShowDialog();

                            if (test.HasValue && test.Value)
                            {
                                List<IAutoTestAddOnParameter> itemsInsert = new List<IAutoTestAddOnParameter>();
                                // For each selected row, up to three items are made in the order
                                // event, type, time. They all share id result.Count because result
                                // is only extended after the row: with all three flags, the first
                                // row's items get id 0 and the second row's get id 3.
                                foreach (var dlOne in diag.Result.Value.Item4)
                                {
                                    switch (a_parameterType)
                                    {
                                        case EAutoTestAddonParameterType.ConfigurationParameter:

                                            if (diag.Result.Value.Item1)
                                            {
                                                // getParamId offsets the base parameter id by the
                                                // row's IntID, and the tree id is that of the
                                                // column's base node. For example, id 500,
                                                // dimensionIDInc 1 and IntID 4 give id 504 and the
                                                // suffix " [4]"; IntID 0 gives the bare name.
                                                itemsInsert.Add(new CConfigurationParameterItem(testinstruction, result.Count, getParamId(dlOne.LogEventParameter, dlOne.IntID), nodeEvent.id, dlOne.LogEventParameter.name + (dlOne.IntID > 0 ? " [" + dlOne.IntID.ToString() + "]" : "")));
                                            }

                                            if (diag.Result.Value.Item2)
                                            {
                                                itemsInsert.Add(new CConfigurationParameterItem(testinstruction, result.Count, getParamId(dlOne.LogTypeParameter, dlOne.IntID), nodeType.id, dlOne.LogTypeParameter.name + (dlOne.IntID > 0 ? " [" + dlOne.IntID.ToString() + "]" : "")));
                                            }

                                            if (diag.Result.Value.Item3)
                                            {
                                                itemsInsert.Add(new CConfigurationParameterItem(testinstruction, result.Count, getParamId(dlOne.LogTimeParameter, dlOne.IntID), nodeTime.id, dlOne.LogTimeParameter.name + (dlOne.IntID > 0 ? " [" + dlOne.IntID.ToString() + "]" : "")));
                                            }
                                            break;

                                        case EAutoTestAddonParameterType.MonitoringParameter:

                                            if (diag.Result.Value.Item1)
                                            {
                                                itemsInsert.Add(new CWatchParameterItem(testinstruction, result.Count, getParamId(dlOne.LogEventParameter, dlOne.IntID), nodeEvent.id, dlOne.LogEventParameter.name + (dlOne.IntID > 0 ? " [" + dlOne.IntID.ToString() + "]" : "")));
                                            }

                                            if (diag.Result.Value.Item2)
                                            {
                                                itemsInsert.Add(new CWatchParameterItem(testinstruction, result.Count, getParamId(dlOne.LogTypeParameter, dlOne.IntID), nodeType.id, dlOne.LogTypeParameter.name + (dlOne.IntID > 0 ? " [" + dlOne.IntID.ToString() + "]" : "")));
                                            }

                                            if (diag.Result.Value.Item3)
                                            {
                                                itemsInsert.Add(new CWatchParameterItem(testinstruction, result.Count, getParamId(dlOne.LogTimeParameter, dlOne.IntID), nodeTime.id, dlOne.LogTimeParameter.name + (dlOne.IntID > 0 ? " [" + dlOne.IntID.ToString() + "]" : "")));
                                            }
                                            break;

                                        case EAutoTestAddonParameterType.StartParameter:

                                            if (diag.Result.Value.Item1)
                                            {
                                                itemsInsert.Add(new CStartParameterItem(testinstruction, result.Count, getParamId(dlOne.LogEventParameter, dlOne.IntID), nodeEvent.id, dlOne.LogEventParameter.name + (dlOne.IntID > 0 ? " [" + dlOne.IntID.ToString() + "]" : "")));
                                            }

                                            if (diag.Result.Value.Item2)
                                            {
                                                itemsInsert.Add(new CStartParameterItem(testinstruction, result.Count, getParamId(dlOne.LogTypeParameter, dlOne.IntID), nodeType.id, dlOne.LogTypeParameter.name + (dlOne.IntID > 0 ? " [" + dlOne.IntID.ToString() + "]" : "")));
                                            }

                                            if (diag.Result.Value.Item3)
                                            {
                                                itemsInsert.Add(new CStartParameterItem(testinstruction, result.Count, getParamId(dlOne.LogTimeParameter, dlOne.IntID), nodeTime.id, dlOne.LogTimeParameter.name + (dlOne.IntID > 0 ? " [" + dlOne.IntID.ToString() + "]" : "")));
                                            }
                                            break;

                                        default:
                                            throw new ArgumentException("Unknown EAutoTestAddonParameterType!" + a_parameterType.ToString());
                                    }

                                    // Copies this row's items into the result and the shared list
                                    // before the temporary list is emptied for the next row.
                                    result.AddRange(itemsInsert);

                                    CPageBase.allDroppedParameters.AddRange(itemsInsert);

                                    itemsInsert.Clear();
                                }

                            }
                        }
                        else
                        {
                            throw new Exception(errorMessage);
                        }

                        // Local function with the same vector offset rule as getProtocolItems:
                        // base id plus index times dimensionIDInc.
                        int getParamId(IXRIRIO.CoreDatabaseLogic.CBaseParameter a_Param, int a_Idx)
                        {
                            return (a_Param.id + (a_Idx * a_Param.dimensionIDInc));
                        }

                        #endregion Scan Data for User Logging
                    }
                }
                else
                {
                    // drag the parameters themselves
                    foreach (var node in parameterList)
                    {
                        // Directory nodes only group parameters; they are skipped and
                        // never become list items.
                        if (node.treeItemType != TTreeItemTypes.cDirectory)
                        {
                            // Uses the node's own parameter id and the node id; a non-directory
                            // node without a parameter throws here, and the outer catch reports
                            // it.
                            switch (a_parameterType)
                            {
                                case EAutoTestAddonParameterType.ConfigurationParameter:
                                    item = new CConfigurationParameterItem(testinstruction, result.Count, node.treeItemParameter.id, node.id, node.treeItemParameter.name);
                                    break;

                                case EAutoTestAddonParameterType.MonitoringParameter:
                                    item = new CWatchParameterItem(testinstruction, result.Count, node.treeItemParameter.id, node.id, node.treeItemParameter.name);
                                    break;

                                case EAutoTestAddonParameterType.StartParameter:
                                    item = new CStartParameterItem(testinstruction, result.Count, node.treeItemParameter.id, node.id, node.treeItemParameter.name);
                                    break;

                                default:
                                    throw new ArgumentException("Unknown EAutoTestAddonParameterType!" + a_parameterType.ToString());
                            }

                            result.Add(item);

                            CPageBase.allDroppedParameters.Add(item);
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                string message = "Error inserting special Parameters:\n" + ex.Message;
                string caption = "Autotestaddon drop error";
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                return new List<IAutoTestAddOnParameter>();
            }
        }

        /// <summary>
        /// The base class returns null for every entry, so list-to-list drops create nothing unless
        /// a subclass overrides this.
        /// </summary>
        protected virtual IAutoTestAddOnParameter CreateOneParameterFrom(CAutoTestAddOnBaseListViewEntry item)
        {
            return null;
        }
        /// <summary>
        /// Converts the dragged entries in their selection order and drops every entry for which
        /// CreateOneParameterFrom returns null; an empty result makes DoDrop and DoDropItem skip
        /// the insert.
        /// </summary>
        protected virtual List<IAutoTestAddOnParameter> CreateParametersFrom(List<CAutoTestAddOnBaseListViewEntry> a_Selection)
        {
            List<IAutoTestAddOnParameter> result = new List<IAutoTestAddOnParameter>();

            foreach (var item in a_Selection)
            {
                IAutoTestAddOnParameter a = CreateOneParameterFrom(item);
                if (a != null)
                {
                    result.Add(a);
                }
            }

            return result;
        }

        /// <summary>
        /// Appends or reorders. If the drag source differs from the target list (tree drops have a
        /// null source), the parameters are converted and appended. Otherwise each dragged
        /// parameter that matches an entry by id and itemId is moved to the end in id order, and
        /// unmatched ones are ignored. If the list was cleared first, a same-list drag finds
        /// nothing and leaves it empty.
        /// </summary>
        private void AddParametersToList(ListView a_listView, FullyObservableCollection<CAutoTestBasisParameter> a_targetParameterList, IList<IAutoTestAddOnParameter> a_draggedParameters, EAutoTestAddonParameterType a_parameterType, bool a_bClearList)
        {
            if (a_bClearList)
            {
                a_targetParameterList.Clear();
            }

            // sort input list
            a_draggedParameters = a_draggedParameters.OrderBy<IAutoTestAddOnParameter, int>((param => param.id)).ToList<IAutoTestAddOnParameter>();

            // drag from tree
            if (m_dragStartListView != a_listView)
            {
                foreach (var item in this.ConvertParameterList(a_draggedParameters, a_parameterType))
                {
                    a_targetParameterList.Add(item);
                }
            }
            // drag within
            else
            {
                // Remove followed by Add moves a matched entry to the end; dragged items are
                // processed in ascending id order, so they end up in that order at the tail.
                foreach (IAutoTestAddOnParameter itemDragged in a_draggedParameters)
                {
                    CAutoTestBasisParameter param = a_targetParameterList.FirstOrDefault(x => x.id == itemDragged.id && x.itemId == itemDragged.itemId);

                    if (param != null)
                    {
                        a_targetParameterList.Remove(param);
                        a_targetParameterList.Add(param);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts at a target item. The anchor is the collection entry matching the target's id
        /// and itemId, and the marker's state puts the insertion before it or, for DOWN, after it.
        /// Converted tree items are inserted as a consecutive block: an anchor at index 2 with DOWN
        /// places them at 3, 4 and so on. Without an anchor they are appended.
        /// </summary>
        private void InsertParametersToList(ListView a_listView, ListViewItem a_insertListViewItem, IMyMarker a_marker, FullyObservableCollection<CAutoTestBasisParameter> a_targetParameterList, IList<IAutoTestAddOnParameter> a_draggedParameters, EAutoTestAddonParameterType a_parameterType, bool a_bClearList)
        {
            var a_insertListViewItemContent = a_insertListViewItem.Content as CAutoTestAddOnBaseListViewEntry;

            if (a_bClearList)
            {
                a_targetParameterList.Clear();
            }

            // sort input list
            a_draggedParameters = a_draggedParameters.OrderBy(param => param.id).ToList();

            // Without a marker the drop is treated as DOWN, so items go after the target.
            CInsertMarkAdorner.EnumMarkset eDirection = a_marker != null ? a_marker.StatusMarker : CInsertMarkAdorner.EnumMarkset.DOWN;

            int insertAt = -1;
            if (a_insertListViewItemContent != null)
            {
                // search index
                var findParamInsert = a_targetParameterList.FirstOrDefault(x => x.id == a_insertListViewItemContent.id && x.itemId == a_insertListViewItemContent.baseParameter.itemId);

                // IndexOf(null) returns -1 when no anchor matched, which makes both branches below
                // append instead of insert.
                insertAt = a_targetParameterList.IndexOf(findParamInsert);
            }

            // drag from tree
            if (m_dragStartListView != a_listView)
            {
                // convert parameter list
                var a_draggedList = this.ConvertParameterList(a_draggedParameters, a_parameterType);
                int index = insertAt;
                // A DOWN marker moves the insertion point one past the anchor; with insertAt -1
                // the index stays -1 and is not used.
                if ((index >= 0) && (eDirection == CInsertMarkAdorner.EnumMarkset.DOWN))
                {
                    index++;
                }
                // insert
                foreach (var item in a_draggedList)
                {
                    if (insertAt >= 0)
                    {
                        a_targetParameterList.Insert(index, item);
                        index++;
                    }
                    else
                    {
                        a_targetParameterList.Add(item);
                    }
                }
            }
            // drag within
            else
            {
                // Reorder within one list. insertPoint is the entry that should follow the moved
                // block; ElementAtOrDefault gives null past the end or for -1. Nothing changes if
                // no dragged entry matches or insertPoint is itself dragged. For example, in
                // A,B,C,D, dragging B,C onto D with UP gives A,B,C,D, and with DOWN gives A,D,B,C,
                // because a null insertPoint means append.
                try
                {
                    int index = insertAt;
                    if ((index >= 0) && (eDirection == CInsertMarkAdorner.EnumMarkset.DOWN))
                    {
                        index++;
                    }

                    // item to insert
                    CAutoTestBasisParameter insertPoint = a_targetParameterList.ElementAtOrDefault(index);

                    List<CAutoTestBasisParameter> listDraggedParameterAsAutoTestParameter = new List<CAutoTestBasisParameter>();

                    // collect dragged parameters
                    foreach (IAutoTestAddOnParameter itemDragged in a_draggedParameters)
                    {
                        CAutoTestBasisParameter param = a_targetParameterList.FirstOrDefault(x => x.id == itemDragged.id && x.itemId == itemDragged.itemId);
                        if (param != null)
                        {
                            listDraggedParameterAsAutoTestParameter.Add(param);
                        }
                    }

                    // The second condition blocks a drop onto one of the dragged entries, since
                    // removing them would lose the insert position.
                    if (listDraggedParameterAsAutoTestParameter.Count > 0 && listDraggedParameterAsAutoTestParameter.FirstOrDefault(x => insertPoint != null && x.id == insertPoint.id && x.itemId == insertPoint.itemId) == null)
                    {
                        foreach (CAutoTestBasisParameter a in listDraggedParameterAsAutoTestParameter)
                        {
                            a_targetParameterList.Remove(a);
                        }

                        // The index is looked up again after the removals because removing entries
                        // ahead of insertPoint shifts it; IndexOf(null) is -1, which appends.
                        index = a_targetParameterList.IndexOf(insertPoint);

                        foreach (CAutoTestBasisParameter autoTestParam in listDraggedParameterAsAutoTestParameter)
                        {
                            if (index >= 0)
                            {
                                a_targetParameterList.Insert(index, autoTestParam);
                                index++;
                            }
                            else
                            {
                                a_targetParameterList.Add(autoTestParam);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Recreates every list view entry from the collection. Each parameter's id is set to its
        /// position (0 to n-1), which keeps the id-and-itemId lookups in the other methods aligned
        /// with display order. The tree node is taken from m_base_database, or null when treeId is
        /// unknown, so ApplyData must have run. The casts throw InvalidCastException if the
        /// collection holds another item type.
        /// </summary>
        protected virtual void rebuildListView(ListView a_listView, FullyObservableCollection<CAutoTestBasisParameter> a_parameterList, EAutoTestAddonParameterType a_parameterType)
        {
            ClearItems(a_listView);

            foreach (var parameter in a_parameterList)
            {
                parameter.id = a_listView.Items.Count;

                IBaseTreeNode nextTreeNode = null;
                if (m_base_database.currentTreeTable.nodeDictionary.ContainsKey(parameter.treeId))
                {
                    nextTreeNode = m_base_database.currentTreeTable.nodeDictionary[parameter.treeId];
                }
                IAutoTestAddOnListViewEntry item;

                switch (a_parameterType)
                {
                    case EAutoTestAddonParameterType.ConfigurationParameter:
                        item = new CConfigurationListViewEntry(nextTreeNode, (CConfigurationParameterItem)(object)parameter);
                        break;

                    case EAutoTestAddonParameterType.MonitoringParameter:
                        item = new CMonitoringListViewEntry(nextTreeNode, (CWatchParameterItem)(object)parameter);
                        break;

                    case EAutoTestAddonParameterType.StartParameter:
                        item = new CStartListViewEntry(nextTreeNode, (CStartParameterItem)(object)parameter);
                        break;

                    default:
                        throw new ArgumentException("Unknown EAutoTestAddonParameterType!" + a_parameterType.ToString());
                }

                a_listView.Items.Add(item);
            }
        }
        /// <summary>
        /// Changes the collection, rebuilds the view so ids and entries match, then raises
        /// OnUpdate; a_bClearList defaults to true here.
        /// </summary>
        protected virtual void addParametersToListView(ListView a_listView, FullyObservableCollection<CAutoTestBasisParameter> a_targetParameterList, List<IAutoTestAddOnParameter> a_addedParameterList, EAutoTestAddonParameterType a_parameterType, bool a_bClearList = true)
        {
            this.AddParametersToList(a_listView, a_targetParameterList, a_addedParameterList, a_parameterType, a_bClearList);

            this.rebuildListView(a_listView, a_targetParameterList, a_parameterType);

            // inform on data change
            DoUpdate(UpdateArgs.tagUpdateTyp.Stati);
        }

        /// <summary>
        /// In the base class this sets the page's own DataContext to null; ClearItems calls it once
        /// for each entry before the list is emptied.
        /// </summary>
        protected virtual void ClearItem(CAutoTestAddOnBaseListViewEntry a_ListViewEntry)
        {
            base.DataContext = null;
        }
        protected virtual void ClearItems(ListView a_listView)
        {
            // Each item must be a CAutoTestAddOnBaseListViewEntry or the foreach cast throws;
            // ClearItem runs for every entry before Items.Clear removes them.
            foreach (CAutoTestAddOnBaseListViewEntry listViewItem in a_listView.Items)
            {
                this.ClearItem(listViewItem);
            }
            a_listView.Items.Clear();
        }

        /// <summary>
        /// Rebuilds entries from the unchanged collection, so they are recreated, and then raises
        /// OnUpdate.
        /// </summary>
        protected void UpdateTranslateListView(ListView a_listView, FullyObservableCollection<CAutoTestBasisParameter> a_targetParameterList, EAutoTestAddonParameterType a_parameterType)
        {
            this.rebuildListView(a_listView, a_targetParameterList, a_parameterType);

            // inform on data change
            DoUpdate(UpdateArgs.tagUpdateTyp.Stati);
        }
        /// <summary>
        /// oData must be a List&lt;IBaseTreeNode&gt; or the cast throws. A cancelled dialog or a
        /// failed conversion gives an empty list, and then the list and the OnUpdate event are both
        /// left alone. a_bClearList defaults to false here.
        /// </summary>
        protected void InsertTreeNodeList(ListView a_listView, FullyObservableCollection<CAutoTestBasisParameter> a_targetParameterList, EAutoTestAddonParameterType a_parameterType, object oData, bool a_bClearList = false)
        {
            // convert to parameter
            var a_addedParameterList = this.CreateParametersFromTreeNodes((List<IBaseTreeNode>)oData, a_parameterType, true);

            if (a_addedParameterList != null && a_addedParameterList.Count > 0)
            {
                this.addParametersToListView(a_listView, a_targetParameterList, a_addedParameterList, a_parameterType, a_bClearList);
            }
        }

        /// <summary>
        /// Inserts at the target item, rebuilds the view and raises OnUpdate, in that order;
        /// DoDropItem always passes a_bClearList false.
        /// </summary>
        protected virtual void insertParametersToListView(ListView a_listView, ListViewItem a_insertListViewItem, IMyMarker a_marker, FullyObservableCollection<CAutoTestBasisParameter> a_targetParameterList, List<IAutoTestAddOnParameter> a_addedParameterList, EAutoTestAddonParameterType a_parameterType, bool a_bClearList = true)
        {
            this.InsertParametersToList(a_listView, a_insertListViewItem, a_marker, a_targetParameterList, a_addedParameterList, a_parameterType, a_bClearList);

            this.rebuildListView(a_listView, a_targetParameterList, a_parameterType);

            // inform on data change
            DoUpdate(UpdateArgs.tagUpdateTyp.Stati);
        }


        /// <summary>
        /// Finds each selected entry's parameter by id and itemId and removes it; rebuildListView
        /// then renumbers the remaining ids so later lookups still match.
        /// </summary>
        public virtual void removeSelectedItemListView(ListView a_listView, FullyObservableCollection<CAutoTestBasisParameter> a_parameterList, EAutoTestAddonParameterType a_parameterType)
        {
            // The selection is copied into a list so it is not read while the collection changes;
            // each selected item must be a CAutoTestAddOnBaseListViewEntry or the Cast throws.
            var selectedItem = a_listView.SelectedItems.Cast<CAutoTestAddOnBaseListViewEntry>().ToList();

            foreach (var entry in selectedItem.ToList())
            {
                CAutoTestBasisParameter param = a_parameterList.FirstOrDefault(x => x.id == entry.baseParameter.id && x.itemId == entry.baseParameter.itemId);

                if (param != null)
                {
                    a_parameterList.Remove(param);
                }
            }
            this.rebuildListView(a_listView, a_parameterList, a_parameterType);

            // inform on data change
            DoUpdate(UpdateArgs.tagUpdateTyp.Stati);
        }

        /// <summary>
        /// raises the onUpdate event
        /// </summary>
        /// <param name="srv"></param>
        /// <param name="oData"></param>
        protected void DoUpdate(UpdateArgs.tagUpdateTyp srv, object oData = null)
        {
            // Without subscribers no event is raised and nothing else happens.
            if (OnUpdate != null)
            {
                OnUpdate(this, new UpdateArgs() { Src = srv, Data = oData });
            }
        }

        /// <summary>
        /// The base returns false, so the drag-over handlers leave the effect at None and refuse
        /// every drop until a subclass overrides this.
        /// </summary>
        protected virtual bool DoCheckNodes(object a_listNodes)
        {
            return false;
        }

        /// <summary>
        /// Tries the configuration file next to the process executable, then the one in the
        /// AddOnConfigurations subfolder, and stops at the first that exists. If neither exists,
        /// path holds the last combination tried; if Environment.ProcessPath is empty, path stays
        /// empty. The manager is cached unless a_UseCache is false.
        /// </summary>
        protected virtual CDragDropFolderManager GetDragDropFolderManager(bool a_UseCache = true)
        {
            if (m_dragAndDropFolder == null || a_UseCache == false)
            {
                var paths = new List<string>();
                paths.Add("AutoTestAddOnV2Config.xml");
                paths.Add(@"AddOnConfigurations\AutoTestAddOnV2Config.xml");

                string path = "";

                foreach (var p in paths)
                {
                    if (!String.IsNullOrEmpty(Environment.ProcessPath))
                    {
                        path = Path.Combine(System.IO.Path.GetDirectoryName(Environment.ProcessPath), p);
                        if (File.Exists(path))
                        {
                            break;
                        }
                    }
                }

                m_dragAndDropFolder = new CDragDropFolderManager(path);
            }
            return m_dragAndDropFolder;
        }

        /// <summary>
        /// The base returns null, which makes CreateParametersFromTreeNodes use the plain node
        /// conversion.
        /// </summary>
        protected virtual string GetSpecialParameter(object a_listNodes)
        {
            return null;
        }


        /// <summary>
        /// Starts a list drag once the left button is held and the mouse has moved past the system
        /// minimum drag distance on either axis. Starting at (10,10) and moving to (10,16) gives an
        /// absolute Y difference of 6, which is compared with MinimumVerticalDragDistance.
        /// </summary>
        protected virtual bool DoMouseMove(object a_sender, MouseEventArgs a_mouseEventArgs)
        {
            var listView = (ListView)a_sender;

            if (a_mouseEventArgs.LeftButton == MouseButtonState.Pressed)
            {
                if (m_dragStartListView != null)
                {
                    // Get the current mouse position
                    var currentPos = a_mouseEventArgs.GetPosition(listView);
                    var diff = m_dragStartPoint - currentPos;

                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        // Get the dragged ListView Item
                        var task = VisualTreeHelper.HitTest(listView, currentPos);

                        // Only a ListViewItem ancestor whose Tag equals "REO" can start a drag;
                        // otherwise FindAnchestor returns null and nothing happens.
                        var lvi = FindAnchestor<ListViewItem>(task?.VisualHit, "REO");

                        if (lvi != null && listView.SelectedItems.Count > 0)
                        {

                            var data = listView.SelectedItems.OfType<CAutoTestAddOnBaseListViewEntry>().ToList();

                            // Initialize the drag & drop operation
                            DataObject dragData = new DataObject(new DDdata() { Source = listView, Item = lvi, Data = data });

                            // DoDragDrop blocks until the drop completes or is cancelled and
                            // offers only Move; the method then returns true.
                            DragDrop.DoDragDrop(listView, dragData, DragDropEffects.Move);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// List-level drag-over that picks the effect from the first data format. For a tree node
        /// list with more than one node, only nodes whose parent is a directory are kept before
        /// DoCheckNodes is asked, which gives Copy. Entries from another list view give Move;
        /// entries over their own list view keep None. It always returns true.
        /// </summary>
        protected virtual bool DoDragOver(object a_sender, DragEventArgs a_dragEventArgs)
        {
            var listView = FindAnchestor<ListView>((DependencyObject)a_dragEventArgs.OriginalSource, null);

            var draggedItem = FindAnchestor<ListViewItem>((DependencyObject)a_dragEventArgs.OriginalSource, null);

            a_dragEventArgs.Effects = DragDropEffects.None;

            // When the first format's data is not present, the effect stays None.
            if (!a_dragEventArgs.Data.GetDataPresent(a_dragEventArgs.Data.GetFormats()[0]))
            { }
            else
            {
                object a_dragData = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]);

                if (a_dragData != null)
                {
                    // copy from tree to list
                    if (a_dragData is List<IBaseTreeNode>)
                    {
                        var a_draggedList = (List<IBaseTreeNode>)a_dragData;

                        // Multi-node drags are filtered to nodes with a directory parent; a single
                        // node is passed on unfiltered.
                        if (a_draggedList.Count > 1)
                            a_draggedList = a_draggedList.FindAll(treeNode => treeNode.parentTreeNode.treeItemType == TTreeItemTypes.cDirectory);

                        if (this.DoCheckNodes(a_draggedList))
                        {
                            a_dragEventArgs.Effects = DragDropEffects.Copy;
                        }
                    }
                    // copy/move within the list
                    else if (a_dragData is DDdata &&
                            ((DDdata)a_dragData).Data is List<CAutoTestAddOnBaseListViewEntry> &&
                            ((DDdata)a_dragData).Source != listView)
                    {
                        // copy from one to another list
                        var a_draggedList = (List<CAutoTestAddOnBaseListViewEntry>)((DDdata)a_dragData).Data;

                        if (this.DoCheckNodes(a_draggedList))
                        {
                            a_dragEventArgs.Effects = DragDropEffects.Move;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// List-level drop that appends. Tree nodes clear m_dragStartListView so
        /// AddParametersToList converts them. List entries record their source list: when it is
        /// this same list, AddParametersToList moves the entries to the end instead of converting.
        /// The method always returns true.
        /// </summary>
        protected virtual bool DoDrop(ListView a_listView, FullyObservableCollection<CAutoTestBasisParameter> a_targetParameterList, EAutoTestAddonParameterType a_parameterType, object a_sender, DragEventArgs a_dragEventArgs, bool a_bClearList = false)
        {
            var a_dragData = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]);

            if (a_dragData != null)
            {
                // copy from tree to list
                if (a_dragData is List<IBaseTreeNode>)
                {
                    // Must be null before InsertTreeNodeList runs, because a value left from an
                    // earlier list drag could equal a_listView and turn this drop into a reorder.
                    m_dragStartListView = null;

                    this.InsertTreeNodeList(a_listView, a_targetParameterList, a_parameterType, a_dragData, a_bClearList);

                    m_IsDragHandled = true;
                }
                // copy from one to another list
                else if (a_dragData is DDdata && ((DDdata)a_dragData).Data is List<CAutoTestAddOnBaseListViewEntry>)
                {
                    var a_draggedItemList = (List<CAutoTestAddOnBaseListViewEntry>)((DDdata)a_dragData).Data;

                    m_dragStartListView = ((DDdata)a_dragData).Source as ListView;

                    var a_addedParameterList = CreateParametersFrom(a_draggedItemList);

                    if (a_addedParameterList != null && a_addedParameterList.Count > 0)
                    {
                        this.addParametersToListView(a_listView, a_targetParameterList, a_addedParameterList, a_parameterType, a_bClearList);
                    }

                    m_IsDragHandled = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Item-level drag-over. Tree nodes allow Copy or Move and move the insert marker to the
        /// cursor. List entries are allowed while the item under the cursor is not the item the
        /// drag started from. Setting Handled stops the routed event from reaching handlers on
        /// ancestors, such as a list-level DoDragOver, that do not ask for handled events.
        /// </summary>
        protected virtual void DoDragOverItem(object a_sender, DragEventArgs a_dragEventArgs)
        {
            var draggedItem = FindAnchestor<ListViewItem>((DependencyObject)a_dragEventArgs.OriginalSource, null);

            a_dragEventArgs.Effects = DragDropEffects.None;

            if (!a_dragEventArgs.Data.GetDataPresent(a_dragEventArgs.Data.GetFormats()[0]))
            {
            }
            else
            {
                object a_dragData = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]);
                if (a_dragData != null)
                {
                    // copy from tree to list
                    if (a_dragData is List<IBaseTreeNode>)
                    {

                        var a_draggedList = (List<IBaseTreeNode>)a_dragData;

                        if (a_draggedList.Count > 1)
                            a_draggedList = a_draggedList.FindAll(treeNode => treeNode.parentTreeNode.treeItemType == TTreeItemTypes.cDirectory);

                        if (this.DoCheckNodes(a_draggedList))
                        {
                            a_dragEventArgs.Effects = DragDropEffects.Copy | DragDropEffects.Move;

                            // The marker is told the cursor position relative to the sender so it
                            // can update its position state, which InsertParametersToList later
                            // reads.
                            IMyMarker instance = m_InsertMarker as IMyMarker;
                            if (instance != null)
                            {
                                instance.DoDragOver(a_dragEventArgs.GetPosition(a_sender as IInputElement));
                            }
                        }
                    }
                    // copy/move within the list
                    else if (a_dragData is DDdata &&
                           ((DDdata)a_dragData).Data is List<CAutoTestAddOnBaseListViewEntry> &&
                           ((DDdata)a_dragData).Item != draggedItem)
                    {
                        // copy from one to another list
                        var a_draggedItemList = (List<CAutoTestAddOnBaseListViewEntry>)((DDdata)a_dragData).Data;

                        if (this.DoCheckNodes(a_draggedItemList))
                        {
                            IMyMarker instance = m_InsertMarker as IMyMarker;
                            if (instance != null)
                            {
                                instance.DoDragOver(a_dragEventArgs.GetPosition(a_sender as IInputElement));
                            }
                            a_dragEventArgs.Effects = DragDropEffects.Move;
                        }
                    }
                }
            }

            a_dragEventArgs.Handled = true;
        }

        /// <summary>
        /// Removes the insert marker from the adorner layer of the item being left and marks the
        /// event handled; without an item under the cursor nothing is removed.
        /// </summary>
        protected virtual void DoDragLeaveItem(object a_sender, DragEventArgs a_dragEventArgs)
        {
            var targetItem = FindAnchestor<ListViewItem>((DependencyObject)a_dragEventArgs.OriginalSource, null);

            if (targetItem != null)
            {
                AdornerLayer adornerLayerTarget = AdornerLayer.GetAdornerLayer(targetItem);

                // insert connector for selected item
                if (m_InsertMarker != null)
                {
                    adornerLayerTarget.Remove(m_InsertMarker);
                    m_InsertMarker = null;
                }

                a_dragEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Creates the marker only while none exists, through a constructor of a_typMarker that
        /// takes the target item and the colour; a type without such a constructor makes Activator
        /// throw. The marker stays on the first item entered until a leave or a drop removes it.
        /// </summary>
        protected virtual void DoDragEnterItem(object a_sender, DragEventArgs a_dragEventArgs, Color a_colMarker, Type a_typMarker)
        {
            var targetItem = FindAnchestor<ListViewItem>((DependencyObject)a_dragEventArgs.OriginalSource, null);
            if (targetItem != null)
            {
                object a_dragData = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]);

                if (a_dragData != null)
                {
                    if (a_dragData is List<IBaseTreeNode>)
                    {
                        AdornerLayer adornerLayerTarget = AdornerLayer.GetAdornerLayer(targetItem);
                        if (this.m_InsertMarker == null)
                        {
                            // insert connector for selected item
                            m_InsertMarker = Activator.CreateInstance(a_typMarker, new object[] { targetItem, a_colMarker }) as Adorner;
                            adornerLayerTarget.Add(m_InsertMarker);

                        }
                    }
                    else if (a_dragData is DDdata)
                    {
                        AdornerLayer adornerLayerTarget = AdornerLayer.GetAdornerLayer(targetItem);
                        if (this.m_InsertMarker == null)
                        {
                            // insert connector for selected item
                            m_InsertMarker = Activator.CreateInstance(a_typMarker, new object[] { targetItem, a_colMarker }) as Adorner;
                            adornerLayerTarget.Add(m_InsertMarker);

                        }
                    }
                }

                a_dragEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Item-level drop that inserts at the item. The sender must be a ListViewItem or the cast
        /// throws. The marker is read, then removed, and its state decides the side of the
        /// insertion. Tree drops always run insertParametersToListView, so even an empty conversion
        /// rebuilds the view and raises OnUpdate. The method always returns true.
        /// </summary>
        protected virtual bool DoDropItem(ListView a_listView, FullyObservableCollection<CAutoTestBasisParameter> a_targetParameterList, EAutoTestAddonParameterType a_parameterType, object a_sender, DragEventArgs a_dragEventArgs)
        {
            // target ListView Item
            var targetItem = (ListViewItem)a_sender;

            // Captured before m_InsertMarker is nulled below, so its StatusMarker is still
            // available to InsertParametersToList.
            IMyMarker instance = m_InsertMarker as IMyMarker;

            // Verify that this is a valid drop
            var dropTargetItem = FindAnchestor<ListViewItem>((DependencyObject)a_dragEventArgs.OriginalSource, null);

            // delete insert connector
            if (dropTargetItem != null)
            {
                AdornerLayer adornerLayerTarget = AdornerLayer.GetAdornerLayer(dropTargetItem);
                // remove insert connector
                if (m_InsertMarker != null)
                {
                    adornerLayerTarget.Remove(m_InsertMarker);
                    m_InsertMarker = null;
                }
            }

            var a_dragData = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]);

            if (a_dragData != null)
            {

                // copy from tree to list
                if (a_dragData is List<IBaseTreeNode>)
                {
                    var a_addedParameterList = this.CreateParametersFromTreeNodes((List<IBaseTreeNode>)a_dragData, a_parameterType, true);

                    // Cleared so InsertParametersToList treats the drop as new items rather than a
                    // reorder.
                    m_dragStartListView = null;

                    this.insertParametersToListView(a_listView, targetItem, instance, a_targetParameterList, a_addedParameterList, a_parameterType, false);

                    m_IsDragHandled = true;
                }
                // copy from one to another list
                else if (a_dragData is DDdata && ((DDdata)a_dragData).Data is List<CAutoTestAddOnBaseListViewEntry>)
                {
                    var a_draggedItemList = (List<CAutoTestAddOnBaseListViewEntry>)((DDdata)a_dragData).Data;

                    // When the entries came from this same list view, InsertParametersToList takes
                    // the reorder branch.
                    m_dragStartListView = ((DDdata)a_dragData).Source as ListView;

                    var a_addedParameterList = CreateParametersFrom(a_draggedItemList);

                    if (a_addedParameterList != null && a_addedParameterList.Count > 0)
                    {
                        this.insertParametersToListView(a_listView, targetItem, instance, a_targetParameterList, a_addedParameterList, a_parameterType, false);
                    }

                    m_IsDragHandled = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Avalon - Drag/Drop page controls
        /// referential information are in the parent OC element as well as object type of related data
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        public static T FindAnchestor<T>(DependencyObject current, string a_strIdentTag = null)
            where T : DependencyObject
        {
            // Walks up the visual tree from current and returns the first T found; with a tag it
            // returns the first T whose Tag string equals it, passing over other T ancestors. A
            // null start returns null. VisualTreeHelper.GetParent throws for objects that are not
            // Visual or Visual3D, and the catch turns that into a null result.
            try
            {
                if (current != null)
                {
                    do
                    {
                        if (current is T)
                        {
                            if (!String.IsNullOrEmpty(a_strIdentTag))
                            {
                                FrameworkElement fe = current as FrameworkElement;
                                if (fe != null && fe.Tag!=null && fe.Tag is string && (string)fe.Tag == a_strIdentTag)
                                {
                                    return (T)current;
                                }
                            }
                            else
                            {
                                return (T)current;
                            }
                        }
                        current = VisualTreeHelper.GetParent(current);
                    }
                    while (current != null);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Null arguments are ignored; otherwise the manager and language pass through SetLanguage.
        /// </summary>
        private void OnUpdateLanguage(UpdateLanguageArgs value)
        {
            if (value != null)
            {
                SetLanguage(value.LangManager, value.Language);
            }
        }

        /// <summary>
        /// The first value must box an EAutoTestAddonParameterType and the second must be a tree
        /// node list; otherwise the event is ignored.
        /// </summary>
        private void OnAddTreeNodes(object a_Value1, object a_Value2)
        {
            var a = a_Value1 as CPageBase.EAutoTestAddonParameterType?;
            var b = a_Value2 as List<IXRIRIO.CoreObjects.IBaseTreeNode>;
            if (a != null && b != null)
            {
                this.HandleAddTreeNodes(a.Value, b);
            }
        }

        /// <summary>
        /// Stores the manager and language first, because UpdateLanguage and UpdateLanguageListView
        /// (empty in the base) run afterwards and read them.
        /// </summary>
        protected virtual void SetLanguage(CWPFLanguageResourceManager rm, string strLanguage)
        {
            m_rm = rm;
            m_strLanguage = strLanguage;

            UpdateLanguage();
            UpdateLanguageListView();
        }

        protected virtual void HandleAddTreeNodes(EAutoTestAddonParameterType a_ParaTyp, List<IBaseTreeNode> a_listTreeNode)
        {
        }

        /// <summary>
        /// On the UI thread, selects the first item whose index equals a_strValue, or index 0 when
        /// none does; every item must be a CComboBoxItem. From another thread the method re-posts
        /// itself through BeginInvoke, so the selection happens later and asynchronously.
        /// </summary>
        protected virtual void SelectComboBoxItemByValue(ComboBox a_ctrlComboBox, string a_strValue)
        {
            if (a_ctrlComboBox.Dispatcher.CheckAccess())
            {
                for (int i = 0; i < a_ctrlComboBox.Items.Count; i++)
                {
                    if ((a_ctrlComboBox.Items[i] as CComboBoxItem).index == a_strValue)
                    {
                        a_ctrlComboBox.SelectedIndex = i;
                        return;
                    }
                }
                a_ctrlComboBox.SelectedIndex = 0;
            }
            else
                a_ctrlComboBox.Dispatcher.BeginInvoke(new Action<ComboBox, string>(SelectComboBoxItemByValue), a_ctrlComboBox, a_strValue);
        }

        /// <summary>
        /// Stores the title resource key, subscribes to both events and, when a language manager
        /// exists, applies its current language at once. Each call adds one more subscription, so
        /// CleanUp must be called with the same instance to detach.
        /// </summary>
        public void Initialize(string a_strTitleRaw, IEventsAutoTestAddOnV2 a_inst)
        {
            m_strTitleRaw = a_strTitleRaw;

            a_inst.OnUpdateLanguage += OnUpdateLanguage;
            a_inst.OnAddTreeNodes += OnAddTreeNodes;

            if (a_inst.LangManager != null)
            {
                SetLanguage(a_inst.LangManager, a_inst.LangManager.currentLanguage);
            }
        }

        /// <summary>
        /// Detaches the handlers that Initialize attached to the same instance.
        /// </summary>
        public virtual void CleanUp(IEventsAutoTestAddOnV2 a_inst)
        {
            a_inst.OnUpdateLanguage -= OnUpdateLanguage;
            a_inst.OnAddTreeNodes -= OnAddTreeNodes;
        }

        /// <summary>
        /// Stores the database and the page data that rebuildListView and
        /// CreateParametersFromTreeNodes read; it must run before drops or rebuilds. The base
        /// always returns true.
        /// </summary>
        public virtual bool ApplyData(IBaseDatabase a_database, object a_data)
        {
            m_base_database = a_database;
            m_base_data = a_data;
            return true;
        }
        /// <summary>
        /// The base reports no invalid tree nodes by returning null.
        /// </summary>
        public virtual List<int> CalcInvalidTreeNodes()
        {
            return null;
        }

        /// <summary>
        /// Raised by DoUpdate after every list change with UpdateArgs carrying the update type and
        /// optional data.
        /// </summary>
        public event Action<object, UpdateArgs> OnUpdate;

        public string TitlePage
        {
            get
            {
                // Translates the stored resource key through the language manager; "-undef-" is
                // returned until both Initialize and a language have set them.
                return ((m_rm != null) && (m_strTitleRaw != null)) ? m_rm.getString(m_strTitleRaw) : "-undef-";
            }
        }

        public virtual void UpdateLanguage()
        {
        }

        protected virtual void UpdateLanguageListView()
        {
        }

        /// <summary>
        /// Public entry that does the same as the language event handler, without the null check.
        /// </summary>
        public void DoSetLanguage(CWPFLanguageResourceManager rm, string strLanguage)
        {
            this.SetLanguage(rm, strLanguage);
        }

        /// <summary>
        /// Public entry that reaches the same virtual handler as the OnAddTreeNodes event, without
        /// its type checks.
        /// </summary>
        public void DoAddTreeNodes(EAutoTestAddonParameterType a_ParaTyp, List<IBaseTreeNode> a_listTreeNode)
        {
            this.HandleAddTreeNodes(a_ParaTyp, a_listTreeNode);
        }
    }
}
