/*
 * Plots the parameters of one trend tab as point-line graphs against a shared time x axis, with a
 * legend list and a value table beside them. The tab's child tree nodes are mirrored into legend
 * entries, and each valid node gets one graph, one legend item and one set of graph settings, each
 * kept in a dictionary keyed by the node. Entries loaded from a log file have no tree node and
 * keep their own graph and y range. Events from the owning add-on window's remote control drive
 * rebuildList or updateList, which regroup the graphs onto y axes (numeric axes shared by unit,
 * fixed axes shared by combo text set) and re-register the sampler targets. While online, the
 * sampler collects values and a one-second dispatcher timer flushes them into the graphs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using DashStyle = IXRIRIO.SSGUIF.DashStyle;

using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Image = System.Windows.Controls.Image;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using System.Globalization;
using IXRIRIO.SSGUIF;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>
    /// Interaktionslogik für CTrendViewerControl.xaml
    /// </summary>
    public partial class CTrendViewerControl : UserControl
    {
        #region Constants

        /// <summary>
        /// Interval of the dispatcher timer that flushes sampled online values into the graphs, so
        /// the plot refreshes at most once per second while online.
        /// </summary>
        private static readonly TimeSpan ONLINE_UPDATE_TIME = new TimeSpan(0, 0, 1);

        /// <summary>
        /// Colours handed out in turn to new graphs whose parameter has no default colour;
        /// generateDefaultGraphSettings walks through the eight entries and wraps back to the
        /// first.
        /// </summary>
        private static readonly Color[] DEFAULT_COLOR_TABLES = new Color[]
        {
            Colors.Red,
            Colors.Green,
            Colors.Blue,
            Color.FromRgb(230, 200, 0),
            Colors.Magenta,
            Colors.Cyan,
            Colors.DarkRed,
            Colors.DarkGreen
        };

        #endregion

        #region IComment

        /// <summary>
        /// Free text for the tab. Starting online replaces it with the start time, and it is
        /// written into saved logs and printed below the legend.
        /// </summary>
        public string comment
        {
            set { this.SetValue(commentProperty, value); }
            get { return (string)this.GetValue(commentProperty); }
        }

        /// <summary>
        /// The empty default means a fresh control prints no comment block, since printing checks
        /// for null or empty.
        /// </summary>
        public static readonly DependencyProperty commentProperty = DependencyProperty.Register(
            "comment", typeof(string), typeof(CTrendViewerControl), new FrameworkPropertyMetadata(""));

        #endregion
        
        #region isLockedAndOnline

        /// <summary>
        /// Read-only dependency property: only code holding this key, through the internal setter,
        /// can change the value, while XAML can still bind to the public isLockedAndOnlineProperty.
        /// </summary>
        private static readonly DependencyPropertyKey isLockedAndOnlinePropertyKey = DependencyProperty.RegisterReadOnly(
            "isLockedAndOnline", typeof(bool), typeof(CTrendViewerControl), new FrameworkPropertyMetadata(false));

        public bool isLockedAndOnline
        {
            internal set
            {
                System.Diagnostics.Debug.Assert(isLockedAndOnlinePropertyKey != null);
                this.SetValue(isLockedAndOnlinePropertyKey, value);
            }
            get { return (bool)this.GetValue(isLockedAndOnlineProperty); }
        }
        /// <summary>
        /// Derived from the key, so this field has to stay below the key's declaration. Static
        /// fields initialise in textual order and would otherwise read a null key.
        /// </summary>
        public static readonly DependencyProperty isLockedAndOnlineProperty = isLockedAndOnlinePropertyKey.DependencyProperty;

        #endregion

        #region Variables

        /// <summary>
        /// Collects online values per parameter id and writes them into the data cores registered
        /// as targets; the targets are rebuilt at the end of every updateYAxes.
        /// </summary>
        private CTrendViewerSampler m_sampler;

        /// <summary>
        /// Fires on this control's dispatcher; startOnline starts it and stopOnline stops it.
        /// </summary>
        private DispatcherTimer m_onlineUpdateTimer;

        /// <summary>
        /// Node whose graph is open in the properties dialog. rebuildList skips reapplying stored
        /// settings to this node, so a rebuild while the dialog is open does not overwrite its live
        /// changes.
        /// </summary>
        private IBaseTreeNode m_editingTreeNode;

        /// <summary>
        /// Next index into DEFAULT_COLOR_TABLES, kept within 0..7 by the modulo in
        /// generateDefaultGraphSettings.
        /// </summary>
        private int m_nColorCounter;

        private CTrendViewerAddOnWindow m_trendViewerAddOnWindow;

        /// <summary>
        /// The one time x axis shared by every graph, the grid and the sampler.
        /// </summary>
        private CTimeXAxe m_xAxe;

        private CGrid m_grid;

        /// <summary>
        /// Items bound to the legend list view: entries of visible valid nodes in tree order,
        /// followed by the dummy entries loaded from logs.
        /// </summary>
        private ObservableCollection<CTrendViewerEntry> m_listData =
            new ObservableCollection<CTrendViewerEntry>();
        /// <summary>
        /// Maps each listed node to its entry. removeUnusedGraphs drops the graph of any node
        /// missing here, and updateOrRebuild compares it with each node's visibility.
        /// </summary>
        private Dictionary<IBaseTreeNode, CTrendViewerEntry> m_listDataDict =
            new Dictionary<IBaseTreeNode, CTrendViewerEntry>();

        /// <summary>
        /// One graph per node. A node keeps its graph across rebuilds as long as it stays listed,
        /// so the points it collected survive.
        /// </summary>
        private Dictionary<IBaseTreeNode, CPointLineGraph> m_treeNodeGraphDict =
            new Dictionary<IBaseTreeNode, CPointLineGraph>();

        /// <summary>
        /// Graphs grouped by parameter id, since one parameter can appear under several nodes.
        /// updateYAxes registers one sampler target per graph from this map, and removeUnusedGraphs
        /// drops an id once its list is empty.
        /// </summary>
        private Dictionary<int, IList<CPointLineGraph>> m_parameterGraphDict =
            new Dictionary<int, IList<CPointLineGraph>>();

        /// <summary>
        /// Legend item per node, copied into the node's new entry on every rebuild.
        /// </summary>
        private Dictionary<IBaseTreeNode, CPointLineGraphSimpleLegendItem> m_legendItemDict =
            new Dictionary<IBaseTreeNode, CPointLineGraphSimpleLegendItem>();

        /// <summary>
        /// Graphs of entries that have no tree node; getGraphFromEntry picks this map or
        /// m_treeNodeGraphDict depending on whether the entry's treeNode is null.
        /// </summary>
        private Dictionary<CTrendViewerEntry, CPointLineGraph> m_dummyGraphsDict =
            new Dictionary<CTrendViewerEntry, CPointLineGraph>();

        /// <summary>
        /// Styling per node. removeUnusedGraphs does not clear it, only deletion does, so a node
        /// that is hidden and shown again gets its earlier styling back.
        /// </summary>
        private Dictionary<IBaseTreeNode, CTrendViewerGraphProperties> m_graphSettingsDict =
            new Dictionary<IBaseTreeNode, CTrendViewerGraphProperties>();

        /// <summary>
        /// Dummy entries in the order they were added; rebuildList appends them after the node
        /// entries.
        /// </summary>
        private List<CTrendViewerEntry> m_dummyEntryList =
            new List<CTrendViewerEntry>();

        /// <summary>
        /// Holds, for each dummy entry, either a double[2] {min, max} for a numeric axis or a
        /// string[] of combo texts. updateDummyEntryYAxe chooses the axis kind by this runtime
        /// type.
        /// </summary>
        private Dictionary<CTrendViewerEntry, object> m_dummyRangesDict =
            new Dictionary<CTrendViewerEntry, object>();

        /// <summary>
        /// For each fixed (combo) axis, maps each text to its position as numbered in
        /// addNewFixedYAxe. Used to test whether another combo parameter can share the axis;
        /// removeUnusedAxes drops the map together with its axis.
        /// </summary>
        private Dictionary<CPureFixedAxeCore, Dictionary<string, int>> m_comboValuesDicts =
            new Dictionary<CPureFixedAxeCore, Dictionary<string, int>>();

        #endregion
        /// <summary>
        /// Builds the axes, grid and sampler first, then binds the legend to m_listData and wires
        /// the mouse handlers that start a drag from the legend.
        /// </summary>
        public CTrendViewerControl()
        {
            InitializeComponent();

            initIGfWPF();
            m_ctrlLegendListView.ItemsSource = m_listData;
            m_ctrlLegendListView.PreviewMouseLeftButtonDown += m_ctrlLegendListView_PreviewMouseLeftButtonDown;
            m_ctrlLegendListView.PreviewMouseUp += m_ctrlLegendListView_PreviewMouseUp;
            m_ctrlLegendListView.MouseMove += m_ctrlLegendListView_MouseMove;

            m_onlineUpdateTimer = new DispatcherTimer(ONLINE_UPDATE_TIME, DispatcherPriority.Normal, onlineUpdateTimer_tick, this.Dispatcher);
        }

        /// <summary>
        /// Wird aufgerufen wenn sich Parameter ändern.
        /// </summary>
        /// <param name="sender">das gesendete Objekt.</param>
        /// <param name="e">die Eventargumente.</param>
        private void applicationRemoteControl_listViewRebuildAndTreeVisualsEvent(object sender, EventArgs e)
        {
            // Parameter changes only need a full rebuild when the set of listed nodes changed;
            // updateOrRebuild decides which.
            updateOrRebuild();
        }
        /// <summary>
        /// Chooses the cheaper refresh. If every child node's visibility equals its presence in
        /// m_listDataDict, only updateList runs, re-firing cached properties. Any mismatch, such as
        /// a node just hidden or a newly shown node, leads to rebuildList.
        /// </summary>
        private void updateOrRebuild()
        {
            bool bRebuild = true;
            foreach (IBaseTreeNode treeNode in tabHeaderItem.treeNode.childNodes)
            {
                // A node counts as changed when it is visible but has no entry, or has an entry
                // while hidden.
                if (treeNode.isItemVisible != m_listDataDict.ContainsKey(treeNode))
                {
                    bRebuild = false;
                    break;
                }
            }
            if (bRebuild)
            {
                updateList();
            }
            else
            {
                rebuildList();
            }
        }

        /// <summary>
        /// Wird aufgerufen wenn sich alles verändert.
        /// </summary>
        /// <param name="sender">das Sendende Objekt.</param>
        /// <param name="e">die Eventargumente.</param>
        private void applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            // After a database change, the entries are always rebuilt rather than patched.
            if (e.rebuildAllByDatabaseChange)
            {
                rebuildList();
            }
            else
            {
                updateOrRebuild();
            }
        }
        private void onlineUpdateTimer_tick(object sender, EventArgs args)
        {
            // Pushes the values collected since the last tick into the graphs, on the UI thread
            // that runs this timer.
            m_sampler.flushUpdates();
        }

        /// <summary>
        /// Keeps the entries and graphs and only refreshes them: each entry raises change
        /// notifications for its cached properties, and node graphs re-read their bound names. The
        /// y axes are regrouped only if at least one entry reports an axis-relevant change.
        /// </summary>
        private void updateList()
        {
            bool bUpdateYAxes = false;
            foreach (CTrendViewerEntry entry in m_listData)
            {
                bool bYAchsenChanged;
                entry.fireEventsOfCachedProperties(out bYAchsenChanged);
                // OR-ing means a single changed entry is enough to trigger updateYAxes.
                bUpdateYAxes |= bYAchsenChanged;
                // Dummy entries have no node and fixed names, so only node entries need their name
                // bindings refreshed.
                if (entry.treeNode != null)
                {
                    ((FrameworkElement)m_treeNodeGraphDict[entry.treeNode]).GetBindingExpression(CGraph.graphNameProperty).UpdateTarget();
                    ((FrameworkElement)m_treeNodeGraphDict[entry.treeNode]).GetBindingExpression(CGraph.graphShortNameProperty).UpdateTarget();
                }
            }
            if (bUpdateYAxes)
            {
                updateYAxes();
            }
        }
        /// <summary>
        /// Recreates every entry from the tab's child nodes. Existing graphs, and thus their data,
        /// are kept for nodes that are still listed, and graphs are created for new ones. The
        /// selection is restored because the entries are new objects. The later steps depend on
        /// this order: removeUnusedGraphs needs the new m_listDataDict, updateYAxes needs the
        /// surviving graphs, and the value table rows follow the final list.
        /// </summary>
        internal void rebuildList()
        {
            // The selection is copied into an array before SelectedItems is cleared, so it can be
            // restored after the list is refilled.
            CTrendViewerEntry[] selectedItems = new CTrendViewerEntry[m_ctrlLegendListView.SelectedItems.Count];
            m_ctrlLegendListView.SelectedItems.CopyTo(selectedItems, 0);
            m_ctrlLegendListView.SelectedItems.Clear();

            m_listData.Clear();
            m_listDataDict.Clear();
            foreach (IBaseTreeNode treeNode in tabHeaderItem.treeNode.childNodes)
            {
                // Invalid nodes get no entry, so removeUnusedGraphs below removes any graph they
                // had.
                if (isValidTreeNode(treeNode))
                {
                    CTrendViewerEntry entry = new CTrendViewerEntry();
                    entry.treeNode = treeNode;
                    // Hidden valid nodes still get a graph and settings in the steps below.
                    // Because they are not in m_listDataDict, removeUnusedGraphs removes that
                    // graph again, but the settings remain.
                    if (entry.treeNode.isItemVisible)
                    {
                        m_listData.Add(entry);
                        m_listDataDict.Add(treeNode, entry);
                    }

                    // Graphs already present are reused so that their collected points survive the
                    // rebuild.
                    if (!m_treeNodeGraphDict.ContainsKey(treeNode))
                    {
                        addNewGraph(treeNode);
                    }
                    
                    // Stored settings overwrite any direct change to the graph on every rebuild,
                    // so styling only lasts once it is written to m_graphSettingsDict, as
                    // editGraphProperties does on OK.
                    if (m_editingTreeNode != treeNode)
                    {
                        m_graphSettingsDict[treeNode].applyToGraph(m_treeNodeGraphDict[treeNode]);
                    }
                    
                    // The entry shares the node's existing legend item instead of creating a new
                    // one.
                    entry.legendItem = m_legendItemDict[treeNode];
                    ((FrameworkElement)m_treeNodeGraphDict[entry.treeNode]).GetBindingExpression(CGraph.graphNameProperty).UpdateTarget();
                    ((FrameworkElement)m_treeNodeGraphDict[entry.treeNode]).GetBindingExpression(CGraph.graphShortNameProperty).UpdateTarget();

                    // Matched by tree node, not by entry, because the entries were just recreated.
                    foreach (CTrendViewerEntry selectedEntry in selectedItems)
                    {
                        if (entry.treeNode == selectedEntry.treeNode)
                        {
                            m_ctrlLegendListView.SelectedItems.Add(entry);
                            break;
                        }
                    }
                }
            }

            // Dummy entries are the same objects across rebuilds, so the selection is matched by
            // reference.
            foreach (CTrendViewerEntry dummyEntry in m_dummyEntryList)
            {
                m_listData.Add(dummyEntry);

                foreach (CTrendViewerEntry selectedEntry in selectedItems)
                {
                    if (dummyEntry == selectedEntry)
                    {
                        m_ctrlLegendListView.SelectedItems.Add(dummyEntry);
                        break;
                    }
                }
            }

            removeUnusedGraphs();
            updateYAxes();
            // The sampler is given every child node of the tab, hidden ones included. Which graphs
            // receive values is decided by the targets set in updateYAxes.
            m_sampler.updateSubscriptions(tabHeaderItem.treeNode.childNodes);
            updateDataTableRows();
        }

        /// <summary>
        /// Copies the window's optimisation flag into the data core of each listed graph, node and
        /// dummy entries alike.
        /// </summary>
        internal void updateOptimizationSetting()
        {
            foreach (CTrendViewerEntry entry in m_listData)
            {
                ((COptimizingLoggingDataCore)getGraphFromEntry(entry).dataCore).isOptimizationEnabled = trendViewerAddOnWindow.isOptimizationEnabled;
            }
        }

        /// <summary>
        /// Creates a graph for a node and registers it in m_treeNodeGraphDict, m_parameterGraphDict
        /// and m_legendItemDict, adding default settings if none are stored. The graph gets no y
        /// axis here; updateYAxes assigns one.
        /// </summary>
        private void addNewGraph(IBaseTreeNode a_node)
        {
            CPointLineGraph pointLineGraph = new CPointLineGraph();

            // The precision defaults to that of the current database table. Value parameters
            // override it with one unit of their last decimal place; for example, 2 decimal places
            // give 1 / 10^2 = 0.01.
            double precision = trendViewerAddOnWindow.database.currentMainTable.precision;

            if (a_node.treeItemParameter is IBaseValueParameter)
            {
                precision = 1.0 / Math.Pow(10.0, (a_node.treeItemParameter as IBaseValueParameter).getDecimalPlaces());
            }

            pointLineGraph.dataCore = new COptimizingLoggingDataCore()
            {
                precision = precision,
                isOptimizationEnabled = trendViewerAddOnWindow.isOptimizationEnabled
            };
            pointLineGraph.xAxeCore = m_xAxe.axeCore;
            pointLineGraph.fixedXFormatString = "0.000";

            // "0" stays the y format for non-value (combo) parameters. Value parameters convert
            // their C-style format conversion into a .NET format string.
            pointLineGraph.fixedYFormatString = "0";
            if (a_node.treeItemParameter is IBaseValueParameter)
            {
                pointLineGraph.fixedYFormatString = CAnsiCFormatter.getNETFormatString((a_node.treeItemParameter as IBaseValueParameter).formatConversion);
            }

            // No legend item type is set on the on-screen graph; the legend list view shows the
            // CPointLineGraphSimpleLegendItem created below. The print copy sets a type instead.
            pointLineGraph.legendItemType = null;
            m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Add(pointLineGraph);

            m_treeNodeGraphDict.Add(a_node, pointLineGraph);
            // The list for a parameter id is created when the first graph of that parameter is
            // added.
            if (!m_parameterGraphDict.ContainsKey(a_node.treeItemParameter.id))
            {
                m_parameterGraphDict.Add(a_node.treeItemParameter.id, new List<CPointLineGraph>(1));
            }
            m_parameterGraphDict[a_node.treeItemParameter.id].Add(pointLineGraph);

            // Both names are bound to the parameter through converters. updateList and rebuildList
            // call UpdateTarget on these bindings to refresh them.
            Binding nameBinding = new Binding();
            nameBinding.Source = a_node.treeItemParameter;
            nameBinding.Converter = new CParameterToNameConverter();
            pointLineGraph.SetBinding(CGraph.graphNameProperty, nameBinding);

            Binding shortNameBinding = new Binding();
            shortNameBinding.Source = a_node.treeItemParameter;
            shortNameBinding.Converter = new CParameterToShortNameConverter();
            pointLineGraph.SetBinding(CGraph.graphShortNameProperty, shortNameBinding);

            m_legendItemDict.Add(a_node, new CPointLineGraphSimpleLegendItem(pointLineGraph));

            // Settings outlive the graph, so a node whose graph was removed and re-created keeps
            // its earlier styling.
            if (!m_graphSettingsDict.ContainsKey(a_node))
            {
                CTrendViewerGraphProperties settings = generateDefaultGraphSettings(a_node);
                m_graphSettingsDict.Add(a_node, settings);
            }
        }

        /// <summary>
        /// Default styling: a solid line, the window's default point style, and a colour. The
        /// colour is the parameter's defaultColor decoded as ARGB, or the next table colour when
        /// that value is 0. For example, with the counter at 7 the graph gets DarkGreen and the
        /// counter wraps to 8 % 8 = 0.
        /// </summary>
        private CTrendViewerGraphProperties generateDefaultGraphSettings(IBaseTreeNode a_node)
        {
            CTrendViewerGraphProperties settings = new CTrendViewerGraphProperties();
            settings.dashStyle = DashStyle.SOLID;
            settings.drawPointStyle = m_trendViewerAddOnWindow.defaultDrawPointStyle;
            ITV4Parameter param = a_node.treeItemParameter as ITV4Parameter;

            if (param.defaultColor == 0)
            {
                settings.drawPointColor = DEFAULT_COLOR_TABLES[m_nColorCounter];
                m_nColorCounter++;
                m_nColorCounter %= DEFAULT_COLOR_TABLES.Length;
            }
            else
            {
                // Bits 31–24 give alpha, 23–16 red, 15–8 green and 7–0 blue, the inverse of
                // toArgb; for example, 0xFF0000FF gives opaque blue.
                settings.drawPointColor = Color.FromArgb(
                    (byte)((param.defaultColor >> 24) & 0xff),
                    (byte)((param.defaultColor >> 16) & 0xff),
                    (byte)((param.defaultColor >> 8) & 0xff),
                    (byte)((param.defaultColor) & 0xff));
            }

            // The line brush uses the same colour as the points.
            settings.foreground = new SolidColorBrush(settings.drawPointColor);
            return settings;
        }

        /// <summary>
        /// Removes the graph, its per-parameter listing and its legend item for every node that has
        /// no entry. The nodes are collected first because the dictionary cannot change while it is
        /// being enumerated. Settings in m_graphSettingsDict are left in place.
        /// </summary>
        private void removeUnusedGraphs()
        {
            List<IBaseTreeNode> removableNodes = new List<IBaseTreeNode>();

            foreach (KeyValuePair<IBaseTreeNode, CPointLineGraph> nodeGraph in m_treeNodeGraphDict)
            {
                if (!m_listDataDict.ContainsKey(nodeGraph.Key))
                {
                    removableNodes.Add(nodeGraph.Key);
                }
            }

            foreach (IBaseTreeNode removableNode in removableNodes)
            {
                m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Remove(m_treeNodeGraphDict[removableNode]);
                m_parameterGraphDict[removableNode.treeItemParameter.id].Remove(m_treeNodeGraphDict[removableNode]);
                // An emptied list is removed, so updateYAxes no longer registers any sampler
                // target for that parameter id.
                if (m_parameterGraphDict[removableNode.treeItemParameter.id].Count == 0)
                {
                    m_parameterGraphDict.Remove(removableNode.treeItemParameter.id);
                }
                m_treeNodeGraphDict.Remove(removableNode);
                m_legendItemDict.Remove(removableNode);
            }
        }
        /// <summary>
        /// Moves the event subscriptions from the previous window to the new one and stops online
        /// sampling before leaving the previous window. The new window's resource manager then
        /// translates the control and sets the language of the value table and graph panel.
        /// Assigning the same window again does nothing.
        /// </summary>
        internal CTrendViewerAddOnWindow trendViewerAddOnWindow
        {
            get { return m_trendViewerAddOnWindow; }
            set
            {
                if (value == m_trendViewerAddOnWindow) return;
                if (m_trendViewerAddOnWindow != null)
                {
                    m_trendViewerAddOnWindow.applicationRemoteControl.allChangedEvent -= applicationRemoteControl_allChangedEvent;
                    m_trendViewerAddOnWindow.applicationRemoteControl.parametersRebuildAndTreeVisualsEvent -= applicationRemoteControl_listViewRebuildAndTreeVisualsEvent;
                    stopOnline();
                }
                if (value != null)
                {
                    value.applicationRemoteControl.allChangedEvent += applicationRemoteControl_allChangedEvent;
                    value.applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += applicationRemoteControl_listViewRebuildAndTreeVisualsEvent;

                    value.rm.translateControl(this);
                    m_ctrlValueTable.setLanguage(value.rm.currentLanguage);
                    m_ctrlIGfWPF.language = value.rm.currentLanguage;

                    updateDataTableRows();
                }

                m_trendViewerAddOnWindow = value;
            }
        }
        /// <summary>
        /// Its treeNode's children are the nodes this tab shows; rebuildList, updateOrRebuild and
        /// the drag checks all read it.
        /// </summary>
        internal CTabHeaderItem tabHeaderItem { get; set; }

        /// <summary>
        /// Handles the drop on the communication thread. Copy adds the dropped nodes to this tab.
        /// Move reorders this tab's nodes relative to the entry under the pointer, or passes a null
        /// target when dropped on empty space. Copy is tested first, so a drag that allows both is
        /// treated as a copy.
        /// </summary>
        private void m_ctrlLegendListView_Drop(object sender, DragEventArgs e)
        {
            MethodInvoker mi = delegate
            {
                // eventuell wurde EventRouting Strtegy auf Tunnel gesetzt und
                // das Event muss garnicht mehr behandelt werden
                e.Handled = true;

                // Nothing is reported as done unless one of the branches below takes over.
                e.Effects = DragDropEffects.None;

                if ((e.AllowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy)
                {
                    // Copy
                    IList<IBaseTreeNode> dropNodes = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
                    // addTreeNodes ignores null, which is what the cast yields when the data is
                    // not a node list.
                    this.addTreeNodes(dropNodes);
                }
                else if ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move)
                {
                    // Move
                    IList<IBaseTreeNode> dropNodes = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
                    if (dropNodes != null)
                    {
                        ListViewItem foundListViewItem = CVisualExtention.getVisualParentByType(e.OriginalSource as Visual, typeof(ListViewItem)) as ListViewItem;
                        if (foundListViewItem != null)
                        {
                            CTrendViewerEntry dropListBoxEntry = foundListViewItem.Content as CTrendViewerEntry;
                            trendViewerAddOnWindow.applicationRemoteControl.reorderVirtualTreeNodes(dropNodes, dropListBoxEntry.treeNode);
                        }
                        else
                        {
                            trendViewerAddOnWindow.applicationRemoteControl.reorderVirtualTreeNodes(dropNodes, null);
                        }
                        // Clearing all y axes means updateYAxes, when it next runs, creates them
                        // anew with fresh ranges instead of widening the old ones.
                        this.m_ctrlIGfWPF.YAxes.Clear();
                        trendViewerAddOnWindow.applicationRemoteControl.fireEvents();
                    }
                }
            };

            trendViewerAddOnWindow.applicationRemoteControl.beginExecuteDelegateInCommunicationThread(mi);
        }

        /// <summary>
        /// Adds each valid node under this tab as a singleton virtual node, passing true in the
        /// last argument only for the final node. Events are then fired once, so the list refresh
        /// follows the whole batch.
        /// </summary>
        internal void addTreeNodes(IList<IBaseTreeNode> a_nodes)
        {
            if (a_nodes != null)
            {
                var filteredNodes = from node in a_nodes
                                    where isValidTreeNode(node)
                                    select node;

                foreach (IBaseTreeNode node in filteredNodes)
                {
                    trendViewerAddOnWindow.applicationRemoteControl.addVirtualTreeNode(tabHeaderItem.treeNode, node, CTrendViewerDirectoryType.singelton, node == filteredNodes.Last());
                }

                trendViewerAddOnWindow.applicationRemoteControl.fireEvents();
            }
        }

        /// <summary>
        /// Decides the allowed effect and marks the insertion point while dragging. Copy is allowed
        /// only if every visible dragged node is valid; hidden nodes do not block it. Move also
        /// requires every visible node to be a child of this tab. The item under the pointer is
        /// tinted at its top edge and the item above it at its bottom edge, marking the gap between
        /// them.
        /// </summary>
        private void m_ctrlLegendListView_Draging(object sender, DragEventArgs e)
        {
            // Highlights from the previous drag-over event are cleared first, since each event
            // sets them anew.
            removeHoverItem();

            e.Effects = DragDropEffects.None;

            if ((e.AllowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy)
            {
                IList<IBaseTreeNode> dragNodes = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
                if (dragNodes != null)
                {
                    e.Effects = DragDropEffects.Copy;

                    foreach (IBaseTreeNode node in dragNodes)
                    {
                        if ((node.isItemVisible) && (!isValidTreeNode(node)))
                        {
                            e.Effects = DragDropEffects.None;
                            break;
                        }
                    }
                }
            }
            else if ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move)
            {
                IList<IBaseTreeNode> dragNodes = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
                if (dragNodes != null)
                {
                    e.Effects = DragDropEffects.Move;

                    foreach (IBaseTreeNode node in dragNodes)
                    {
                        if (node.isItemVisible)
                        {
                            if (!isValidTreeNode(node))
                            {
                                e.Effects = DragDropEffects.None;
                                break;
                            }
                            else if (node.parentDirectoryTreeNode != this.tabHeaderItem.treeNode)
                            {
                                e.Effects = DragDropEffects.None;
                                break;
                            }
                        }
                    }

                    if (e.Effects == DragDropEffects.Move)
                    {
                        ListViewItem foundListViewItem = CVisualExtention.getVisualParentByType(e.OriginalSource as Visual, typeof(ListViewItem)) as ListViewItem;
                        if (foundListViewItem != null)
                        {
                            m_dragHoverItemBottom = foundListViewItem;
                            m_dragHoverItemBottom.Background = getTopDragHoverBrush();

                            int nIndex = m_ctrlLegendListView.ItemContainerGenerator.IndexFromContainer(m_dragHoverItemBottom);
                            // The first item has no item above it, so only its own top edge is
                            // marked.
                            if (nIndex > 0)
                            {
                                m_dragHoverItemTop = m_ctrlLegendListView.ItemContainerGenerator.ContainerFromIndex(nIndex - 1) as ListViewItem;
                                if (m_dragHoverItemTop != null)
                                {
                                    m_dragHoverItemTop.Background = getBottomDragHoverBrush();
                                }
                            }
                        }
                        else
                        {
                            // Over empty space the drop goes to the end, so the last item is
                            // marked at its bottom edge.
                            m_dragHoverItemBottom = m_ctrlLegendListView.ItemContainerGenerator.ContainerFromItem(m_listData[m_listData.Count - 1]) as ListViewItem;
                            if (m_dragHoverItemBottom != null)
                            {
                                m_dragHoverItemBottom.Background = getBottomDragHoverBrush();
                            }
                        }
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Accepts only parameter nodes under an individual directory that are neither string
        /// parameters nor action or execute parameters. Value parameters must also have a format
        /// conversion, which addNewGraph turns into the y format string. Other parameter kinds,
        /// such as combo parameters, pass.
        /// </summary>
        private bool isValidTreeNode(IBaseTreeNode a_node)
        {
            if (a_node.treeItemType != TTreeItemTypes.cParameter)
            {
                return false;
            }

            if (!a_node.parentDirectoryTreeNode.treeItemDirectory.individualFlag)
            {
                return false;
            }

            if (a_node.treeItemParameter is IBaseStringParameter)
            {
                return false;
            }
            if ((a_node.treeItemParameter.actionFlag) || (a_node.treeItemParameter.executeFlag))
            {
                return false;
            }

            if (a_node.treeItemParameter is IBaseValueParameter)
            {
                if (String.IsNullOrEmpty((a_node.treeItemParameter as IBaseValueParameter).formatConversion))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True only between a left press that reached listViewItem_PreviewMouseLeftButtonDown and
        /// the next release. MouseMove starts a drag only while it is set.
        /// </summary>
        private bool m_bValidDragStart;

        private void m_ctrlLegendListView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_bValidDragStart = false;
        }

        private void m_ctrlLegendListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Preview events tunnel from the outer element inward, so this list-level reset runs
            // before a handler on an element inside the list, such as
            // listViewItem_PreviewMouseLeftButtonDown, which can then set the flag again.
            m_bValidDragStart = false;
        }

        Point m_dragStartPoint;
        private void listViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_dragStartPoint = e.GetPosition(m_ctrlLegendListView);
            m_bValidDragStart = true;
        }

        /// <summary>
        /// Starts a move drag of the selected node entries once the pointer has moved beyond the
        /// system's minimum drag distance from the press point. Dummy entries are left out, and a
        /// selection of only dummy entries starts nothing. Because the operation is a move, a drop
        /// back on this list takes the Move branch of the drop handler.
        /// </summary>
        private void m_ctrlLegendListView_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.LeftButton == MouseButtonState.Pressed) && (m_bValidDragStart))
            {
                if ((Math.Abs(m_dragStartPoint.X - e.GetPosition(m_ctrlLegendListView).X) > SystemParameters.MinimumHorizontalDragDistance) ||
                    (Math.Abs(m_dragStartPoint.Y - e.GetPosition(m_ctrlLegendListView).Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    if (m_ctrlLegendListView.SelectedItems.Count > 0)
                    {
                        List<IBaseTreeNode> dragNodes = new List<IBaseTreeNode>(m_ctrlLegendListView.SelectedItems.Count);
                        foreach (CTrendViewerEntry entry in m_ctrlLegendListView.SelectedItems)
                        {
                            if (entry.treeNode != null)
                            {
                                dragNodes.Add(entry.treeNode);
                            }
                        }
                        
                        if (dragNodes.Count == 0) return;

                        trendViewerAddOnWindow.applicationRemoteControl.doDragNDrop(
                            m_ctrlLegendListView,
                            dragNodes,
                            TDragOperation.move);
                        removeHoverItem();
                    }
                }
            }
        }

        /// <summary>
        /// Vertical gradient that stays the light control colour down to 70% of the height and
        /// turns light blue at the bottom, marking an item's bottom edge.
        /// </summary>
        private System.Windows.Media.Brush getBottomDragHoverBrush()
        {
            return new LinearGradientBrush(new GradientStopCollection(
                new GradientStop[]
                {
                    new GradientStop(SystemColors.ControlLightLightColor, 0.0),
                    new GradientStop(SystemColors.ControlLightLightColor, 0.7),
                    new GradientStop(Colors.LightBlue, 1.0),
                })) { StartPoint = new Point(0.0, 0.0), EndPoint = new Point(0.0, 1.0) };
        }

        /// <summary>
        /// Same stops with start and end swapped, so the blue band sits at the item's top edge.
        /// </summary>
        private System.Windows.Media.Brush getTopDragHoverBrush()
        {
            return new LinearGradientBrush(new GradientStopCollection(
                new GradientStop[]
                {
                    new GradientStop(SystemColors.ControlLightLightColor, 0.0),
                    new GradientStop(SystemColors.ControlLightLightColor, 0.7),
                    new GradientStop(Colors.LightBlue, 1.0),
                })) { StartPoint = new Point(0.0, 1.0), EndPoint = new Point(0.0, 0.0) };
        }

        /// <summary>
        /// Clearing the local value, rather than setting a brush, restores whatever background the
        /// item's style provides.
        /// </summary>
        private void removeHoverItem()
        {
            if (m_dragHoverItemTop != null)
            {
                m_dragHoverItemTop.ClearValue(ListViewItem.BackgroundProperty);
                m_dragHoverItemTop = null;
            }
            if (m_dragHoverItemBottom != null)
            {
                m_dragHoverItemBottom.ClearValue(ListViewItem.BackgroundProperty);
                m_dragHoverItemBottom = null;
            }
        }

        private ListViewItem m_dragHoverItemTop;

        private ListViewItem m_dragHoverItemBottom;

        /// <summary>
        /// Sets up the time x axis with a default view of 0..100, the sampler bound to that axis,
        /// the grid, the first y axis and the x-mark foreground panel.
        /// </summary>
        private void initIGfWPF()
        {
            m_xAxe = new CTimeXAxe();
            m_xAxe.axeName = "t";
            m_xAxe.axeUnit = "d.hh:mm:ss.ms";
            m_xAxe.axeScrollMode = TAxeScrollMode.RIGHT_MOST;
            m_xAxe.defaultMin = 0.0;
            m_xAxe.defaultRange = 100.0;

            m_sampler = new CTrendViewerSampler(m_xAxe.axeCore) { invokeObject = new CWPFInvokeWrapper(this) };
            // When online starts, the comment becomes "t0=" followed by the start time and its
            // short date.
            m_sampler.onlineStartedEvent += (s, e) => comment = "t0=" + m_sampler.onlineStartTime.ToString("HH:mm:ss, " + m_sampler.onlineStartTime.ToShortDateString());
            // Sampler errors are reported through the window's online error flag.
            m_sampler.setOnlineError = hasError => trendViewerAddOnWindow.hasTrendViewerOnlineError = hasError;
            // In individual online mode the sampling-time enum value is used as seconds, and 90%
            // of it is accepted so timing jitter does not drop every other sample; e.g. a 10 s
            // interval accepts points at least 9 s apart.
            m_sampler.minimumSampleDistance = () =>
                trendViewerAddOnWindow.internalOnlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE && trendViewerAddOnWindow.samplingTime != TTrendViewerSamplingTimes.MAX
                ? (int)trendViewerAddOnWindow.samplingTime * 0.9 : 0.0;

            m_ctrlIGfWPF.toolbar.isXLockVisible = false;
            m_ctrlIGfWPF.toolbar.isZoomAllVisible = false;
            m_ctrlIGfWPF.XAxes.Add(m_xAxe);

            // The grid follows the x axis now; updateYAxes binds it to the first y axis.
            m_grid = new CGrid { xAxeCore = m_xAxe.axeCore };
            // The list is still empty here, so this adds the placeholder "¶" axis, and YAxes[0]
            // exists for the grid.
            updateYAxes();

            m_ctrlIGfWPF.backgroundMainGraphPanel.Children.Add(m_grid);

            // Graphs are added to this panel later; addNewGraph and addDummyParameter both use
            // foregroundMainGraphPanel.
            m_ctrlIGfWPF.foregroundMainGraphPanel = new CXMarkMainGraphPanel();

            m_ctrlLineGraphImage.Source = (ImageSource)m_ctrlIGfWPF.FindResource("LineGraphImage");
            m_ctrlValueTableImage.Source = (ImageSource)m_ctrlIGfWPF.FindResource("ValueTableImage");
        }

        private void DeleteCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled only while something is selected.
            e.CanExecute = m_ctrlLegendListView.SelectedItems.Count > 0;
        }

        private void DeleteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            deleteSelectedEntries();
        }

        /// <summary>
        /// Runs on the communication thread. Dummy entries are removed locally from all four dummy
        /// collections. Node entries are deleted through the remote control and their settings
        /// dropped, so a node added again gets default styling. Events are then fired and the list
        /// rebuilt.
        /// </summary>
        private void deleteSelectedEntries()
        {
            MethodInvoker mi = delegate
            {
                foreach (CTrendViewerEntry entry in m_ctrlLegendListView.SelectedItems)
                {
                    if (entry.treeNode == null)
                    {
                        m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Remove(m_dummyGraphsDict[entry]);
                        m_dummyGraphsDict.Remove(entry);
                        m_dummyEntryList.Remove(entry);
                        m_dummyRangesDict.Remove(entry);
                    }
                    else
                    {
                        trendViewerAddOnWindow.applicationRemoteControl.deleteVirtualTreeNode(entry.treeNode);
                        m_graphSettingsDict.Remove(entry.treeNode);
                    }
                }

                trendViewerAddOnWindow.applicationRemoteControl.fireEvents();
                rebuildList();
            };

            trendViewerAddOnWindow.applicationRemoteControl.beginExecuteDelegateInCommunicationThread(mi, null);
        }
        private void ListViewItem_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The entry comes from the item that was double-clicked, not from the current
                // selection.
                CTrendViewerEntry entry = m_ctrlLegendListView.ItemContainerGenerator.ItemFromContainer(sender as ListViewItem) as CTrendViewerEntry;
                editGraphProperties(entry);
            }
        }

        /// <summary>
        /// The dialog edits the graph live. A snapshot taken before it opens is reapplied on
        /// cancel, and on OK the graph's new state is stored as the node's settings so rebuilds
        /// keep it. Dummy entries keep their changes only on the graph itself. m_editingTreeNode is
        /// set for the duration so rebuildList leaves this graph alone.
        /// </summary>
        private void editGraphProperties(CTrendViewerEntry a_entry)
        {
            m_editingTreeNode = a_entry.treeNode;
            CPointLineGraph graph = getGraphFromEntry(a_entry);

            CPointLineGraphPropertiesDlg patternSetDlg = new CPointLineGraphPropertiesDlg();
            patternSetDlg.graph = graph;
            patternSetDlg.Owner = Application.Current.MainWindow;
            patternSetDlg.rm = trendViewerAddOnWindow.rm;

            CTrendViewerGraphProperties props = CTrendViewerGraphProperties.createFromGraph(graph);

            // A null dialog result counts as cancel.
            if (patternSetDlg.ShowDialog().GetValueOrDefault() == false)
            {
                props.applyToGraph(graph);
            }
            else
            {
                if (a_entry.treeNode != null)
                {
                    m_graphSettingsDict[a_entry.treeNode] = CTrendViewerGraphProperties.createFromGraph(graph);
                }
            }
            m_editingTreeNode = null;
        }

        /// <summary>
        /// Retranslates the control, rebuilds the entries (which also refreshes the name bindings),
        /// and switches the language of the value table and graph panel.
        /// </summary>
        internal void signalChangedLanguage()
        {
            trendViewerAddOnWindow.rm.translateControl(this);
            rebuildList();
            m_ctrlValueTable.setLanguage(trendViewerAddOnWindow.rm.currentLanguage);
            m_ctrlIGfWPF.language = trendViewerAddOnWindow.rm.currentLanguage;
        }

        private void m_ctrlDeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            trendViewerAddOnWindow.deleteTrendViewer(tabHeaderItem);
        }

        private void m_ctrlLoadMenuItem_Click(object sender, RoutedEventArgs e)
        {
            trendViewerAddOnWindow.loadGraph();
        }

        private void m_ctrlSaveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Writes the tab as a log file; errors are shown through the message box provider that
            // the database holds under "MessageBoxProvider".
            SaveFileDialog saveFileDlg = new SaveFileDialog();
            saveFileDlg.Filter = "*.log|*.log";

            if (saveFileDlg.ShowDialog().GetValueOrDefault() == true)
            {
                try
                {
                    CTurboDataSet ds = new CTurboDataSet();
                    saveThisControlToDataset(ds);
                    ds.saveXml(saveFileDlg.FileName);
                }
                catch (Exception ex)
                {
                    (trendViewerAddOnWindow.database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(trendViewerAddOnWindow.rm.getString("strErrorSaveFile"), ex.Message, trendViewerAddOnWindow.rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                }
            }
        }

        /// <summary>
        /// Writes the tab as a trend log (see CTrendViewerLogFile): the comment, the x axis, and
        /// for each entry its graph's name, unit, styling, y axis and points.
        /// </summary>
        internal void saveThisControlToDataset(CTurboDataSet a_ds)
        {
            // The panel's first x axis is m_xAxe, added in initIGfWPF.
            CTrendViewerLogFile logFile = new CTrendViewerLogFile() { comment = comment, xAxeCore = m_ctrlIGfWPF.XAxes[0].axeCore };
            foreach (CTrendViewerEntry entry in m_listData)
            {
                CPointLineGraph graph = getGraphFromEntry(entry);
                // Null for numeric axes; only fixed combo axes have a CPureFixedAxeCore.
                CPureFixedAxeCore fixedAxeCore = graph.yAxeCore.pureAxeCore as CPureFixedAxeCore;
                logFile.graphs.Add(new CTrendViewerLogGraph()
                {
                    name = graph.graphName,
                    unit = entry.unit,
                    lineColor = toArgb((graph.foreground as SolidColorBrush).Color),
                    pointColor = toArgb(graph.drawPointColor),
                    drawPointStyle = graph.drawPointStyle,
                    dashStyle = graph.dashStyle,
                    // a combo axis holds its texts in the order m_comboValuesDicts numbers them
                    comboValues = fixedAxeCore == null ? null : fixedAxeCore.items,
                    fixedYFormatString = graph.fixedYFormatString,
                    yAxeCore = graph.yAxeCore,
                    dataCore = graph.dataCore
                });
            }
            logFile.save(a_ds);
        }

        /// <summary>
        /// Packs the colour into 32 bits in A, R, G, B order, reversing the unpacking in
        /// generateDefaultGraphSettings; for example, opaque red (255, 255, 0, 0) gives 0xFFFF0000.
        /// </summary>
        private static uint toArgb(Color a_color)
        {
            return ((uint)a_color.A << 24) | ((uint)a_color.R << 16) | ((uint)a_color.G << 8) | a_color.B;
        }

        /// <summary>
        /// Entries without a node are looked up by the entry itself, others by their node; an
        /// unregistered entry makes the dictionary throw KeyNotFoundException.
        /// </summary>
        private CPointLineGraph getGraphFromEntry(CTrendViewerEntry a_entry)
        {
            if (a_entry.treeNode == null)
            {
                return m_dummyGraphsDict[a_entry];
            }
            else
            {
                return m_treeNodeGraphDict[a_entry.treeNode];
            }
        }

        /// <summary>
        /// Builds a separate CIGfWPF for printing, with the tab name as title. It copies the x
        /// axis, each y axis, the grids and the graphs, then adds the comment and hands the result
        /// to the remote control's printFrameworkElement. The graph copies share the original data
        /// cores, so the points are not duplicated. Copies find their y axis through getYAxeIndex,
        /// which relies on the copied axes being added in the same order as the originals.
        /// </summary>
        private void m_ctrlPrintMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CIGfWPF ctrlOutPut = new CIGfWPF();
            ctrlOutPut.toolbar.Visibility = Visibility.Collapsed;

            ctrlOutPut.titleElement = new TextBlock()
            {
                Text = tabHeaderItem.name,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 14,
                FontWeight = FontWeights.Heavy,
                Margin = new Thickness(5)
            };
            ctrlOutPut.legendAreaWidth = GridLength.Auto;
            // A 50-unit empty border at the top of the legend area, above the printed legend
            // items.
            ctrlOutPut.legendAreaStackPanel.Children.Add(new Border() { Height = 50 });

            CTimeXAxe xAxeCopy = new CTimeXAxe();
            xAxeCopy.keepScalesSmall = false;
            xAxeCopy.axeCore = CAxeCore.createFromIAxeCore(m_xAxe.axeCore);
            xAxeCopy.axeScrollMode = TAxeScrollMode.EXTENDABLE;

            ctrlOutPut.XAxes.Add(xAxeCopy);

            // Create scaling copy
            foreach (CYAxe yAxe in m_ctrlIGfWPF.YAxes)
            {
                // Fixed combo axes are rebuilt from their item texts and step width, because they
                // carry labels that a plain core copy would not.
                if (yAxe is CFixedYAxe)
                {
                    CFixedYAxe fixedAxe = yAxe as CFixedYAxe;
                    CPureFixedAxeCore fixedAxeCore = fixedAxe.axeCore.pureAxeCore as CPureFixedAxeCore;
                    CFixedYAxe axeCopy = new CFixedYAxe(
                        fixedAxeCore.items,
                        fixedAxeCore.stepWidth);

                    axeCopy.axeScrollMode = TAxeScrollMode.EXTENDABLE;
                    axeCopy.absoluteMin = fixedAxeCore.absoluteMin;
                    axeCopy.absoluteRange = fixedAxeCore.absoluteRange;
                    axeCopy.currentMin = fixedAxeCore.currentMin;
                    axeCopy.currentRange = fixedAxeCore.currentRange;
                    axeCopy.minimumRange = fixedAxeCore.minimumRange;
                    axeCopy.yAxePlacement = yAxe.yAxePlacement;
                    axeCopy.keepScalesSmall = true;

                    ctrlOutPut.YAxes.Add(axeCopy);
                }
                else
                {
                    CYAxe yAxeCopy = new CYAxe();
                    yAxeCopy.axeCore = CAxeCore.createFromIAxeCore(yAxe.axeCore);
                    yAxeCopy.axeScrollMode = TAxeScrollMode.EXTENDABLE;
                    yAxeCopy.yAxePlacement = yAxe.yAxePlacement;
                    yAxeCopy.keepScalesSmall = true;
                    ctrlOutPut.YAxes.Add(yAxeCopy);
                }
            }

            // Create grid and attach it to new scaling info
            foreach (UIElement child in m_ctrlIGfWPF.backgroundMainGraphPanel.Children)
            {
                if (child is CGrid)
                {
                    CGrid grid = child as CGrid;
                    CGrid gridCopy = new CGrid();
                    gridCopy.foreground = grid.foreground;
                    gridCopy.showXGrid = grid.showXGrid;
                    gridCopy.showYGrid = grid.showYGrid;

                    gridCopy.xAxeCore = xAxeCopy.axeCore;
                    gridCopy.yAxeCore = ctrlOutPut.YAxes[getYAxeIndex(grid)].axeCore;
                    ctrlOutPut.backgroundMainGraphPanel.Children.Add(gridCopy);
                }
            }

            // Create graphs and attach them to new scaling info
            foreach (CPointLineGraph graph in m_ctrlIGfWPF.foregroundMainGraphPanel.Children)
            {
                CPointLineGraph graphCopy = new CPointLineGraph();
                // Unlike the on-screen graphs, the printed graphs get a legend item type, so the
                // printout shows its own legend.
                graphCopy.legendItemType = typeof(CPointLineGraphSimpleLegendItem);
                graphCopy.foreground = graph.foreground;
                graphCopy.drawPointColor = graph.drawPointColor;
                graphCopy.drawPointStyle = graph.drawPointStyle;
                graphCopy.dashStyle = graph.dashStyle;
                graphCopy.graphName = graph.graphName;
                graphCopy.graphShortName = graph.graphShortName;
                graphCopy.dataCore = graph.dataCore;

                graphCopy.xAxeCore = xAxeCopy.axeCore;
                graphCopy.yAxeCore = ctrlOutPut.YAxes[getYAxeIndex(graph)].axeCore;
                ctrlOutPut.foregroundMainGraphPanel.Children.Add(graphCopy);
            }

            // The comment is printed as a bordered block in the legend area, styled like the
            // on-screen comment border.
            if (!String.IsNullOrEmpty(comment))
            {
                Border border = new Border
                {
                    BorderBrush = m_ctrlCommentBorder.BorderBrush,
                    BorderThickness = m_ctrlCommentBorder.BorderThickness,
                    MinWidth = 70,
                    Margin = new Thickness(5, 30, 5, 0),
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Padding = new Thickness(3)
                };
                TextBlock textBlock = new TextBlock
                {
                    Text = comment,
                    TextWrapping = m_ctrlCommentTextBlock.TextWrapping
                };
                border.Child = textBlock;
                ctrlOutPut.legendAreaStackPanel.Children.Add(border);
            }

            trendViewerAddOnWindow.applicationRemoteControl.printFrameworkElement(ctrlOutPut);
        }

        /// <summary>
        /// Returns the position in YAxes of the axis whose core the content uses, or -1 when none
        /// matches.
        /// </summary>
        private int getYAxeIndex(CAxeBoundGraphPanelContent a_axeBoundContent)
        {
            int nResult = 0;
            foreach (CYAxe yAxe in m_ctrlIGfWPF.YAxes)
            {
                if (yAxe.axeCore == a_axeBoundContent.yAxeCore)
                {
                    return nResult;
                }
                nResult++;
            }
            return -1;
        }

        /// <summary>
        /// Adds a graph loaded from a log file, with no tree node behind it. NaN in a range
        /// argument means the value was not given. The y range is stored as combo texts, as the
        /// given absolute range, or as the min and max of the visible points. The x axis takes the
        /// given range or is fitted to the last point. rebuildList then lists the entry and assigns
        /// its y axis.
        /// </summary>
        internal void addDummyParameter(
            string a_strName,
            string a_strShortName,
            string a_strUnit,
            Color a_lineColor,
            Color a_pointColor,
            TDrawPointStyles a_drawPointStyle,
            DashStyle a_dashStyle,
            CLoggingDataCore a_dataCore,
            string[] a_strComboboxValues,
            string a_strFixedYFormatString,
            double a_fXAbsoluteMin,
            double a_fXAbsoluteRange,
            double a_fXCurrentMin,
            double a_fXCurrentRange,
            double a_fYAbsoluteMin,
            double a_fYAbsoluteRange,
            double a_fYCurrentMin,
            double a_fYCurrentRange)
        {
            CPointLineGraph graph = new CPointLineGraph { fixedYFormatString = a_strFixedYFormatString, fixedXFormatString = "0.000" };
            graph.xAxeCore = m_xAxe.axeCore;
            graph.legendItemType = null;
            graph.drawPointStyle = a_drawPointStyle;
            graph.drawPointColor = a_pointColor;
            graph.foreground = new SolidColorBrush(a_lineColor);
            graph.dashStyle = a_dashStyle;
            graph.graphName = a_strName;
            graph.dataCore = a_dataCore;
            // The short name falls back to the full name.
            if (String.IsNullOrEmpty(a_strShortName))
            {
                graph.graphShortName = a_strName;
            }
            else
            {
                graph.graphShortName = a_strShortName;
            }

            m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Add(graph);

            CTrendViewerEntry entry = new CTrendViewerEntry();
            entry.unit = a_strUnit;
            entry.legendItem = new CPointLineGraphSimpleLegendItem(graph);
            entry.treeNode = null;

            m_dummyGraphsDict.Add(entry, graph);

            m_dummyEntryList.Add(entry);

            if (a_strComboboxValues == null)
            {
                double[] minMaxArray = new double[2];
                // Without a stored y range, the min and max of the visible points are used. No
                // visible points give 0..100, and a single value v gives v−50..v+50; for example,
                // all points at 20 give −30..70.
                if ((double.IsNaN(a_fYAbsoluteMin)) || (double.IsNaN(a_fYAbsoluteRange)))
                {
                    minMaxArray[0] = double.MaxValue;
                    minMaxArray[1] = double.MinValue;
                    foreach (TGraphPoint point in a_dataCore.graphPoints)
                    {
                        if (point.isVisible)
                        {
                            if (point.y < minMaxArray[0])
                            {
                                minMaxArray[0] = point.y;
                            }
                            if (point.y > minMaxArray[1])
                            {
                                minMaxArray[1] = point.y;
                            }
                        }
                    }
                    if (minMaxArray[0] == double.MaxValue)
                    {
                        minMaxArray[0] = 0;
                    }
                    if (minMaxArray[1] == double.MinValue)
                    {
                        minMaxArray[1] = 100;
                    }

                    if (minMaxArray[0] == minMaxArray[1])
                    {
                        minMaxArray[0] -= 50;
                        minMaxArray[1] += 50;
                    }
                }
                else
                {
                    // Shrinks the given range R to R/1.1 around its centre, so that the 5% margin
                    // updateValueEntryYAxe adds on each side brings it back to the given range.
                    // For example, min 0 and range 110 become 5..105, and 5% of 100 on both sides
                    // restores 0..110.
                    double fYAbsoluteMax = a_fYAbsoluteRange + a_fYAbsoluteMin;
                    double fYRange = a_fYAbsoluteRange;
                    a_fYAbsoluteMin += (fYRange - fYRange / 1.1) / 2.0;
                    fYAbsoluteMax -= (fYRange - fYRange / 1.1) / 2.0;

                    minMaxArray[0] = a_fYAbsoluteMin;
                    minMaxArray[1] = fYAbsoluteMax;
                }

                m_dummyRangesDict.Add(entry, minMaxArray);
            }
            else
            {
                m_dummyRangesDict.Add(entry, a_strComboboxValues);
            }

            if ((!double.IsNaN(a_fXAbsoluteMin)) && (!double.IsNaN(a_fXAbsoluteRange)))
            {
                m_xAxe.absoluteMin = a_fXAbsoluteMin;
                m_xAxe.absoluteRange = a_fXAbsoluteRange;
            }
            else
            {
                // Without a given x range, both ranges are reset to 1.0 and
                // CTrendViewerSampler.checkMaxXAxe is called with the last point's x. With no
                // points and no given range, the axis keeps its ranges.
                if (a_dataCore.graphPoints.Count > 0)
                {
                    m_xAxe.currentRange = 1.0;
                    m_xAxe.absoluteRange = 1.0;
                    
                    CTrendViewerSampler.checkMaxXAxe(m_xAxe.axeCore, a_dataCore.graphPoints[a_dataCore.graphPoints.Count - 1].x);
                }
            }

            if ((!double.IsNaN(a_fXCurrentMin)) && (!double.IsNaN(a_fXCurrentRange)))
            {
                m_xAxe.currentMin = a_fXCurrentMin;
                m_xAxe.currentRange = a_fXCurrentRange;
            }
            else
            {
                // The current view defaults to the whole absolute range.
                m_xAxe.currentMin = m_xAxe.absoluteMin;
                m_xAxe.currentRange = m_xAxe.absoluteRange;
            }

            // The resulting view becomes the default, which clearData later restores.
            m_xAxe.defaultMin = m_xAxe.currentMin;
            m_xAxe.defaultRange = m_xAxe.currentRange;

            rebuildList();

            // Applied after rebuildList because the graph only gets its y axis there.
            if ((!double.IsNaN(a_fYCurrentMin)) && (!double.IsNaN(a_fYCurrentRange)))
            {
                graph.yAxeCore.currentMin = a_fYCurrentMin;
                graph.yAxeCore.currentRange = a_fYCurrentRange;
            }
        }


        /// <summary>
        /// Assigns every listed graph a y axis, removes axes no entry uses, clamps the views, binds
        /// the grid to the first axis and re-registers the sampler targets. With an empty list,
        /// exactly one axis is kept, and its unit is set to the placeholder "¶" (or a placeholder
        /// axis is created). As a result, YAxes[0] always exists for the grid.
        /// </summary>
        private void updateYAxes()
        {
            if (m_listData.Count == 0)
            {
                if (m_ctrlIGfWPF.YAxes.Count == 0)
                {
                    addNewYAxe();
                }
                else
                {
                    while (m_ctrlIGfWPF.YAxes.Count > 1)
                    {
                        m_ctrlIGfWPF.YAxes.RemoveAt(m_ctrlIGfWPF.YAxes.Count - 1);
                    }

                    // "¶" marks the placeholder unit; updateValueEntryYAxe treats a matched axis
                    // carrying it as newly created.
                    m_ctrlIGfWPF.YAxes[0].axeUnit = "¶";
                }
            }
            else
            {
                foreach (CTrendViewerEntry entry in m_listData)
                {
                    if (entry.treeNode != null)
                    {
                        updateRealParameterEntryYAxe(entry);
                    }
                    else
                    {
                        updateDummyEntryYAxe(entry);
                    }
                }

                removeUnusedAxes();
            }

            checkYAxesCurrentRanges();

            // The grid always follows the first y axis.
            m_grid.yAxeCore = m_ctrlIGfWPF.YAxes[0].axeCore;

            // The online samples go into the graphs of the parameters within their y axes as
            // they stand now.
            m_sampler.clearTargets();
            foreach (KeyValuePair<int, IList<CPointLineGraph>> parameterGraphs in m_parameterGraphDict)
            {
                foreach (CPointLineGraph graph in parameterGraphs.Value)
                {
                    m_sampler.addTarget(parameterGraphs.Key, graph.dataCore, graph.yAxeCore);
                }
            }
        }

        /// <summary>
        /// Value parameters go onto numeric axes and every other parameter kind onto fixed combo
        /// axes.
        /// </summary>
        private void updateRealParameterEntryYAxe(CTrendViewerEntry a_entry)
        {
            if (a_entry.treeNode.treeItemParameter is IBaseValueParameter)
            {
                updateValueEntryYAxe(a_entry);
            }
            else
            {
                updateComboParameterEntryYAxe(a_entry);
            }
        }

        /// <summary>
        /// The axis kind follows the type stored in m_dummyRangesDict: double[] for numeric,
        /// string[] for combo.
        /// </summary>
        private void updateDummyEntryYAxe(CTrendViewerEntry a_entry)
        {
            if (m_dummyRangesDict[a_entry] is double[])
            {
                updateValueEntryYAxe(a_entry);
            }
            else
            {
                updateComboParameterEntryYAxe(a_entry);
            }
        }

        /// <summary>
        /// Gets the item texts from the parameter's linked table, or from the stored texts for a
        /// dummy entry. The first fixed axis whose text set matches exactly is reused; otherwise a
        /// new fixed axis is appended and used.
        /// </summary>
        private void updateComboParameterEntryYAxe(CTrendViewerEntry a_entry)
        {
            string[] strParameterItems;
            if (a_entry.treeNode != null)
            {
                IBaseComboParameter parameter = a_entry.treeNode.treeItemParameter as IBaseComboParameter;
                strParameterItems = parameter.getLinkedTable().getCurrentNameColumn(parameter.id, parameter.getValueColumn(), parameter.getNameColumn(), parameter.rangeString);
            }
            else
            {
                strParameterItems = m_dummyRangesDict[a_entry] as string[];
            }

            CFixedYAxe found = null;
            foreach (CYAxe yAxe in m_ctrlIGfWPF.YAxes)
            {
                CFixedYAxe fixedAxe = yAxe as CFixedYAxe;
                if (fixedAxe != null)
                {
                    CPureFixedAxeCore fixedAxeCore = fixedAxe.axeCore.pureAxeCore as CPureFixedAxeCore;
                    if (isComboParameterCompatibleWithFixedAxeCore(fixedAxeCore, strParameterItems))
                    {
                        found = fixedAxe;
                        break;
                    }
                }
            }

            if (found == null)
            {
                addNewFixedYAxe(strParameterItems);
                found = m_ctrlIGfWPF.YAxes[m_ctrlIGfWPF.YAxes.Count - 1] as CFixedYAxe;
            }

            (getGraphFromEntry(a_entry)).yAxeCore = found.axeCore;
        }

        /// <summary>
        /// True when every non-null text is already on the axis and the count of distinct non-null
        /// texts equals the axis item count, so order and duplicates do not matter. For example, an
        /// axis {"Off","On"} matches {"On","Off","On"} but not {"On"} or {"On","Off","Auto"}.
        /// </summary>
        private bool isComboParameterCompatibleWithFixedAxeCore(CPureFixedAxeCore a_pureFixedAxeCore, string[] strParameterItems)
        {
            int nNewItemsCount = 0;
            HashSet<string> itemsList = new HashSet<string>();

            foreach (string newItem in strParameterItems)
            {
                if (newItem != null)
                {
                    if (!m_comboValuesDicts[a_pureFixedAxeCore].ContainsKey(newItem))
                    {
                        return false;
                    }
                    else
                    {
                        if (!itemsList.Contains(newItem))
                        {
                            nNewItemsCount++;
                            itemsList.Add(newItem);
                        }
                    }
                }
            }

            return nNewItemsCount == a_pureFixedAxeCore.items.Length;
        }

        /// <summary>
        /// Scans the visible points of all graphs for the parameter id. It returns true only when
        /// the max found is strictly above the min, so no points or a single repeated value give
        /// false.
        /// </summary>
        private bool findMinMaxInParameterData(int a_nParameterID, out double a_fMin, out double a_fMax)
        {
            a_fMin = double.MaxValue;
            a_fMax = double.MinValue;
            bool bResult = false;
            foreach (CPointLineGraph graph in m_parameterGraphDict[a_nParameterID])
            {
                foreach (TGraphPoint point in graph.dataCore.graphPoints)
                {
                    if (point.isVisible)
                    {
                        if (point.y > a_fMax)
                        {
                            a_fMax = point.y;
                        }
                        if (point.y < a_fMin)
                        {
                            a_fMin = point.y;
                        }
                    }
                    bResult = a_fMax > a_fMin;
                }
            }
            return bResult;
        }

        /// <summary>
        /// Finds the numeric axis with the entry's unit or adds a new one, then computes a range to
        /// cover. For a dummy entry this is the stored min/max. For a node, it is the parameter
        /// limits converted from raw, widened by the data. The range is padded by 5% on each side.
        /// A new axis takes it as its absolute range, while an existing axis only grows. Without a
        /// usable range, the parameter's default range, when present, becomes the axis range.
        /// </summary>
        private void updateValueEntryYAxe(CTrendViewerEntry a_entry)
        {
            CYAxe axe = null;
            foreach (CYAxe yAxe in m_ctrlIGfWPF.YAxes)
            {
                if (!(yAxe is CFixedYAxe))
                {
                    if (yAxe.axeUnit == a_entry.unit)
                    {
                        axe = yAxe;
                        break;
                    }
                }
            }

            bool bAxeRecreated = false;
            if (axe == null)
            {
                addNewYAxe();
                axe = m_ctrlIGfWPF.YAxes[m_ctrlIGfWPF.YAxes.Count - 1];
                axe.axeUnit = a_entry.unit;
                bAxeRecreated = true;
            }
            else
            {
                // A matched placeholder axis is treated as new, so its ranges are replaced rather
                // than widened.
                if (axe.axeUnit == "¶")
                {
                    axe.axeUnit = "";
                    bAxeRecreated = true;
                }
            }

            bool hasDefaultRange = false;
            double fDefaultMin = double.NaN;
            double fDefaultMax = double.NaN;
            if (a_entry.treeNode == null)
            {
                hasDefaultRange = true;
                double[] dummyRanges = m_dummyRangesDict[a_entry] as double[];
                fDefaultMin = dummyRanges[0];
                fDefaultMax = dummyRanges[1];
            }
            else
            {
                IBaseValueParameter parameter = a_entry.treeNode.treeItemParameter as IBaseValueParameter;
                // Limits are only used when both lie strictly inside the decimal range; limits at
                // or beyond it leave the parameter without a default range.
                if ((parameter.minValue > (double)decimal.MinValue) && (parameter.maxValue < (double)decimal.MaxValue))
                {
                    hasDefaultRange = true;
                    // Limits are raw values converted to processed units. The "r" format passes
                    // the exact double as text, and a NaN result disables the range.
                    TConvertInResult result = parameter.getProcessedFromRaw(parameter.minValue.ToString("r"));
                    if (double.IsNaN(result.convertedValue))
                    {
                        hasDefaultRange = false;
                    }
                    else
                    {
                        fDefaultMin = result.convertedValue;
                    }
                    result = parameter.getProcessedFromRaw(parameter.maxValue.ToString("r"));
                    if (double.IsNaN(result.convertedValue))
                    {
                        hasDefaultRange = false;
                    }
                    else
                    {
                        fDefaultMax = result.convertedValue;
                    }
                }

                double fMin;
                double fMax;
                // The collected data widens the limits; with no usable limits, the data range
                // alone is used.
                if (findMinMaxInParameterData(parameter.id, out fMin, out fMax))
                {
                    if (hasDefaultRange)
                    {
                        if (fMin < fDefaultMin)
                        {
                            fDefaultMin = fMin;
                        }
                        if (fMax > fDefaultMax)
                        {
                            fDefaultMax = fMax;
                        }
                    }
                    else
                    {
                        hasDefaultRange = true;
                        fDefaultMin = fMin;
                        fDefaultMax = fMax;
                    }
                }
                CAnsiCFormatter.getNETFormatString(parameter.formatConversion);
            }

            // An empty or inverted range, for example limits both at 5 with no differing data, is
            // treated as no range, which avoids a zero-width axis.
            if (fDefaultMin >= fDefaultMax)
            {
                hasDefaultRange = false;
            }

            if (hasDefaultRange)
            {
                // For example, 0..100 has a range of 100, so a 5-unit margin on each side gives
                // −5..105.
                double fRange = fDefaultMax - fDefaultMin;
                fDefaultMin -= fRange * 0.05;
                fDefaultMax += fRange * 0.05;

                // A new or placeholder axis takes the padded range as its absolute range. Its
                // default and current views come from the parameter's default range when
                // available; otherwise a node entry keeps the axis's existing defaults.
                if (bAxeRecreated)
                {
                    axe.absoluteMin = fDefaultMin;
                    axe.absoluteRange = fDefaultMax - fDefaultMin;
                    if (a_entry.treeNode != null)
                    {
                        double fDefaultRangeMin;
                        double fDefaultRangeRange;
                        if (getDefaultRanges(a_entry, out fDefaultRangeMin, out fDefaultRangeRange))
                        {
                            axe.defaultMin = fDefaultRangeMin;
                            axe.defaultRange = fDefaultRangeRange;
                        }
                    }
                    else
                    {
                        axe.defaultMin = axe.absoluteMin;
                        axe.defaultRange = axe.absoluteRange;
                    }
                    axe.currentMin = axe.defaultMin;
                    axe.currentRange = axe.defaultRange;
                }
                else
                {
                    // An existing axis only grows. For example, an axis of −5..105 meeting −10..50
                    // gets absoluteMin −10 and range 115.
                    if (fDefaultMin < axe.absoluteMin)
                    {
                        double diff = axe.absoluteMin - fDefaultMin;
                        axe.absoluteMin -= diff;
                        axe.absoluteRange += diff;
                    }
                    if (fDefaultMax > axe.absoluteMin + axe.absoluteRange)
                    {
                        double diff = fDefaultMax - (axe.absoluteMin + axe.absoluteRange);
                        axe.absoluteRange += diff;
                    }
                    if (a_entry.treeNode != null)
                    {
                        double fDefaultRangeMin;
                        double fDefaultRangeRange;
                        if (getDefaultRanges(a_entry, out fDefaultRangeMin, out fDefaultRangeRange))
                        {
                            // Parameter defaults can only widen the shared default view, and each
                            // widening also resets the current view to it.
                            if (fDefaultRangeMin < axe.defaultMin)
                            {
                                double diff = axe.defaultMin - fDefaultRangeMin;
                                axe.defaultMin -= diff;
                                axe.defaultRange += diff;
                                axe.currentMin = axe.defaultMin;
                                axe.currentRange = axe.defaultRange;
                            }

                            if (fDefaultRangeMin + fDefaultRangeRange > axe.defaultMin + axe.defaultRange)
                            {
                                double diff = (fDefaultRangeMin + fDefaultRangeRange) - (axe.defaultMin + axe.defaultRange);
                                axe.defaultRange += diff;
                                axe.currentRange = axe.defaultRange;
                            }
                        }
                    }
                }
            }
            else
            {
                // With no usable range, a node's default range, when present, becomes both the
                // default and absolute range. In every case the current view is reset to the
                // default.
                if (a_entry.treeNode != null)
                {
                    double fDefaultRangeMin;
                    double fDefaultRangeRange;
                    if (getDefaultRanges(a_entry, out fDefaultRangeMin, out fDefaultRangeRange))
                    {
                        axe.defaultMin = fDefaultRangeMin;
                        axe.defaultRange = fDefaultRangeRange;
                        axe.absoluteMin = axe.defaultMin;
                        axe.absoluteRange = axe.defaultRange;
                    }
                }

                axe.currentMin = axe.defaultMin;
                axe.currentRange = axe.defaultRange;
            }

            (getGraphFromEntry(a_entry)).yAxeCore = axe.axeCore;
        }

        /// <summary>
        /// Converts the parameter's raw defaultRangeMin and defaultRangeMax to processed units,
        /// returning false if any step yields NaN. Otherwise it returns the min lowered by 5% and
        /// the range enlarged by 10%; for example, 0..200 gives min −10 and range 220.
        /// </summary>
        private static bool getDefaultRanges(CTrendViewerEntry a_entry, out double fDefaultMin, out double fDefaultRange)
        {
            ITV4Parameter param = a_entry.treeNode.treeItemParameter as ITV4Parameter;
            fDefaultMin = param.defaultRangeMin;
            fDefaultRange = double.NaN;
            double fDefaultAxeMax = param.defaultRangeMax;

            if (double.IsNaN(fDefaultMin))
            {
                return false;
            }

            if (double.IsNaN(fDefaultAxeMax))
            {
                return false;
            }

            fDefaultMin = (param as IBaseValueParameter).getProcessedFromRaw(fDefaultMin.ToString("r")).convertedValue;
            if (double.IsNaN(fDefaultMin))
            {
                return false;
            }

            fDefaultAxeMax = (param as IBaseValueParameter).getProcessedFromRaw(fDefaultAxeMax.ToString("r")).convertedValue;
            if (double.IsNaN(fDefaultAxeMax))
            {
                return false;
            }

            double fRange = fDefaultAxeMax - fDefaultMin;
            double fOffset = fRange * 0.05;
            fDefaultMin -= fOffset;
            fDefaultRange = fRange + 2.0 * fOffset;

            return true;
        }

        /// <summary>
        /// Removes every axis that no listed graph uses, along with a fixed axis's text map.
        /// Decrementing i after RemoveAt keeps the next axis from being skipped.
        /// </summary>
        private void removeUnusedAxes()
        {
            for (int i = 0; i < m_ctrlIGfWPF.YAxes.Count; i++)
            {
                CYAxe axe = m_ctrlIGfWPF.YAxes[i];
                bool bFound = false;
                foreach (CTrendViewerEntry entry in m_listData)
                {
                    if ((getGraphFromEntry(entry)).yAxeCore == axe.axeCore)
                    {
                        bFound = true;
                        break;
                    }
                }
                if (!bFound)
                {
                    if (m_ctrlIGfWPF.YAxes[i] is CFixedYAxe)
                    {
                        m_comboValuesDicts.Remove(m_ctrlIGfWPF.YAxes[i].axeCore.pureAxeCore as CPureFixedAxeCore);
                    }

                    m_ctrlIGfWPF.YAxes.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Clamps each axis's view in order: the range first to at least minimumRange and at most
        /// absoluteRange, then the min shifted inside the absolute bounds. For example, absolute
        /// 0..100 with current min 90 and range 30 moves the min to 70.
        /// </summary>
        private void checkYAxesCurrentRanges()
        {
            foreach (CYAxe axe in m_ctrlIGfWPF.YAxes)
            {
                if (axe.currentRange < axe.minimumRange)
                {
                    axe.currentRange = axe.minimumRange;
                }
                if (axe.currentRange > axe.absoluteRange)
                {
                    axe.currentRange = axe.absoluteRange;
                }
                if (axe.currentMin < axe.absoluteMin)
                {
                    axe.currentMin = axe.absoluteMin;
                }
                if (axe.currentMin + axe.currentRange > axe.absoluteMin + axe.absoluteRange)
                {
                    axe.currentMin = axe.absoluteMin + axe.absoluteRange - axe.currentRange;
                }
            }
        }

        /// <summary>
        /// Placeholder numeric axis covering 0..100 plus 5 on each side (min −5, range 110), with a
        /// minimum zoom range of 0.01 and the "¶" unit that marks it as unused.
        /// </summary>
        private void addNewYAxe()
        {
            IList<CYAxe> yAxe = m_ctrlIGfWPF.YAxes;
            CYAxe newAxe = new CYAxe();
            newAxe.minimumRange = 0.01;
            newAxe.absoluteMin = -5;
            newAxe.absoluteRange = (100 + 10);
            newAxe.currentMin = -5;
            newAxe.currentRange = (100 + 10);
            newAxe.defaultMin = -5;
            newAxe.defaultRange = (100 + 10);
            newAxe.axeUnit = "¶";
            yAxe.Add(newAxe);
        }

        /// <summary>
        /// Numbers the distinct non-null texts 0, 1, 2 … in order of first appearance, and pads one
        /// step on each side. For example, three texts sit at 0, 1 and 2, and the axis spans −1
        /// with range 4, i.e. −1..3. The text map is stored for
        /// isComboParameterCompatibleWithFixedAxeCore.
        /// </summary>
        private void addNewFixedYAxe(string[] a_strParameterItems)
        {
            List<string> items = new List<string>();
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            foreach (string item in a_strParameterItems)
            {
                if (item != null)
                {
                    if (!dictionary.ContainsKey(item))
                    {
                        dictionary.Add(item, items.Count);
                        items.Add(item);
                    }
                }
            }

            CFixedYAxe fixedAxe = new CFixedYAxe(items.ToArray(), 1.0);
            fixedAxe.absoluteMin = -1;
            fixedAxe.absoluteRange = items.Count + 1;
            fixedAxe.currentMin = -1;
            fixedAxe.currentRange = items.Count + 1;
            fixedAxe.minimumRange = 1;
            fixedAxe.defaultMin = -1;
            fixedAxe.defaultRange = items.Count + 1;
            fixedAxe.keepScalesSmall = false;
            fixedAxe.isArrowVisible = true;
            fixedAxe.yAxePlacement = TYAxePlacement.Right;
            m_ctrlIGfWPF.YAxes.Add(fixedAxe);

            m_comboValuesDicts.Add(fixedAxe.axeCore.pureAxeCore as CPureFixedAxeCore, dictionary);
        }

        private void m_ctrlEditTrendItemMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (m_ctrlLegendListView.SelectedItem != null)
            {
                CTrendViewerEntry entry = m_ctrlLegendListView.SelectedItem as
CTrendViewerEntry;
                editGraphProperties(entry);
            }
        }

        private void m_ctrlDeleteTrendItemMenuItem_Click(object sender, RoutedEventArgs e)
        {
            deleteSelectedEntries();
        }

        /// <summary>
        /// Delete needs any selection, while Edit needs a SelectedItem, which is the one entry the
        /// editor opens.
        /// </summary>
        private void m_ctrlLegendListViewContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            m_ctrlDeleteTrendItemMenuItem.IsEnabled = m_ctrlLegendListView.SelectedItems.Count > 0;
            m_ctrlEditTrendItemMenuItem.IsEnabled = m_ctrlLegendListView.SelectedItem != null;
        }

        /// <summary>
        /// Creates default settings on first request; like addNewGraph, this can use up the next
        /// colour from the table.
        /// </summary>
        internal CTrendViewerGraphProperties getGraphSettings(IBaseTreeNode a_TreeNode)
        {
            if (!m_graphSettingsDict.ContainsKey(a_TreeNode))
            {
                m_graphSettingsDict.Add(a_TreeNode, generateDefaultGraphSettings(a_TreeNode));
            }
            return m_graphSettingsDict[a_TreeNode];
        }

        /// <summary>
        /// Data is cleared between starting the sampler and starting the timer, so a new session
        /// begins on empty graphs and the default x view.
        /// </summary>
        internal void startOnline()
        {
            m_sampler.start();
            clearData();
            m_onlineUpdateTimer.Start();
        }
        /// <summary>
        /// Also called when the control is moved to another window.
        /// </summary>
        internal void stopOnline()
        {
            m_sampler.stop();
            m_onlineUpdateTimer.Stop();
        }

        /// <summary>
        /// The value table gets one row per listed graph, in legend order.
        /// </summary>
        private void updateDataTableRows()
        {
            List<IValueTableGraph> graphList = new List<IValueTableGraph>(m_listData.Count);
            foreach (CTrendViewerEntry entry in m_listData)
            {
                CPointLineGraph graph = getGraphFromEntry(entry);
                graphList.Add(graph);
            }
            m_ctrlValueTable.refreshRows(graphList);
        }

        /// <summary>
        /// Empties the points of every listed graph, dummy ones included, and resets the x axis to
        /// its default view (0..100 from initIGfWPF, unless addDummyParameter changed it).
        /// </summary>
        internal void clearData()
        {
            foreach (CTrendViewerEntry entry in m_listData)
            {
                getGraphFromEntry(entry).dataCore.graphPoints.Clear();
                getGraphFromEntry(entry).dataUpdated();
            }
            m_xAxe.absoluteMin = m_xAxe.defaultMin;
            m_xAxe.absoluteRange = m_xAxe.defaultRange;
            m_xAxe.currentMin = m_xAxe.defaultMin;
            m_xAxe.currentRange = m_xAxe.defaultRange;
        }

        /// <summary>
        /// Re-derives each value-parameter graph's y format string from the parameter's current
        /// format conversion; dummy and combo entries keep their format strings.
        /// </summary>
        private void m_ctrlValueTable_refreshRowsEvent(object sender, EventArgs e)
        {
            if (m_listData == null)
            {
                return;
            }

            foreach (CTrendViewerEntry entry in m_listData)
            {
                CPointLineGraph graph = getGraphFromEntry(entry);
                if (entry.treeNode?.treeItemParameter is IBaseValueParameter param)
                {
                    graph.fixedYFormatString = CAnsiCFormatter.getNETFormatString(param.formatConversion);
                }
            }
        }
    }
}
