/*
 * Shows a detail panel for one tree node of a parameter database and lets the user inspect it and
 * act on it. After setDatabase hooks the remote-control events, each selection, hover, directory,
 * all-changed or rebuild notification leads to updateInfo. updateInfo picks a node via getNode,
 * makes it the DataContext and fills the text blocks, checkbox bindings, dependency lists, array
 * table and hook buttons. For databases newer than 4.0 the panel also keeps a tri-state override
 * per node for visible, readable, writeable and locked, and answers the node's override events
 * from m_overrideDict. Other handlers jump to nodes by tree or item ID, edit the raw value, invoke
 * parameter hooks through the database's delayed invoker, report changes with a call stack, and
 * copy the node's ID and full name to the clipboard.
 */
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SSGUIF;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
    /// <summary>
    /// Interaction logic for CParameterInfoControl.xaml
    /// </summary>
    public partial class CParameterInfoControl : UserControl, IAddOnWindow, INotifyPropertyChanged
    {
        #region private fields/properties

        /// <summary>
        /// Fixed identifier returned by the guid property; it is static, so all instances share it.
        /// </summary>
        static private Guid m_guid = new Guid("7743654E-4097-46dc-A5AB-F633EC80CBA4");
        private IApplicationRemoteControl m_applicationRemoteControl;
        private IBaseDatabase m_database;
        /// <summary>
        /// Set while updateInfo assigns the monitor checkbox, so the Checked and Unchecked handlers
        /// skip subscribing or unsubscribing for that assignment.
        /// </summary>
        private bool m_bInUpdateInfo;
        /// <summary>
        /// Last non-null hover node seen by getNode. It keeps the panel on that node after the
        /// pointer leaves; the directory, all-changed and rebuild handlers clear it.
        /// </summary>
        private IBaseTreeNode m_lastHoverTreeNode;
        /// <summary>
        /// Override states per node, in the order visible, readable, writeable, locked. Each value
        /// is a combobox index: 0 means no override, 1 forces true and any other value forces
        /// false. A key being present also marks that the four override handlers are already
        /// attached to that node.
        /// </summary>
        private Dictionary<IBaseTreeNode, int[]> m_overrideDict = new Dictionary<IBaseTreeNode, int[]>();
        /// <summary>
        /// Nodes whose change events currently go to showCallStack; updateInfo reads it to set the
        /// monitor checkbox.
        /// </summary>
        private List<IBaseTreeNode> m_monitoredTreeNodes = new List<IBaseTreeNode>();
        /// <summary>
        /// One identifier per control instance, passed to every flashTreeNodes call this panel
        /// makes.
        /// </summary>
        private readonly Guid m_flashGUID = Guid.NewGuid();

        #endregion private fields/properties

        #region ctor + event handler

        /// <summary>
        /// Only builds the visual tree; updateInfo returns early until setDatabase has supplied the
        /// remote control.
        /// </summary>
        public CParameterInfoControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Forgetting the remembered hover node before refreshing keeps a node from the previous
        /// directory from staying on display.
        /// </summary>
        private void applicationControlManager_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            m_lastHoverTreeNode = null;
            updateInfo();
        }

        /// <summary>
        /// Same reset-and-refresh as the directory handler, for the all-changed notification.
        /// </summary>
        private void allChanged(object sender, EventArgs e)
        {
            m_lastHoverTreeNode = null;
            updateInfo();
        }

        /// <summary>
        /// Same reset-and-refresh, for the rebuild of parameters and tree visuals.
        /// </summary>
        private void listViewRebuildAndTreeVisuals(object sender, EventArgs e)
        {
            m_lastHoverTreeNode = null;
            updateInfo();
        }

        #endregion ctor + event handler

        #region IAddOnWindow-Member

        /// <summary>
        /// guid for the window as unique identifier
        /// </summary>
        public Guid guid
        {
            get { return m_guid; }
        }

        /// <summary>
        /// defaultDock                = right side
        /// </summary>
        public TDockSituations defaultDock
        {
            get { return TDockSituations.dockRight; }
        }

        /// <summary>
        /// allowed dockings of the window
        /// </summary>
        public TDockSituations allowedDocking
        {
            // Flag combination: the window may float or dock on the right, which matches
            // defaultDock.
            get { return TDockSituations.floating | TDockSituations.dockRight; }
        }

        /// <summary>
        /// not default docked in window
        /// </summary>
        public Guid mergeWithWindow
        {
            get { return Guid.Empty; }
        }

        /// <summary>
        /// order of the window
        /// </summary>
        public int order
        {
            get { return 1002; }
        }

        /// <summary>
        /// frame-element of window
        /// </summary>
        public object frameworkElement
        {
            get { return this; }
        }

        /// <summary>
        /// Title of Window as header/tab-name
        /// </summary>
        public string windowTitle
        {
            get { return "Parameter Info"; }
        }

        /// <summary>
        /// information for the window's default size if opened
        /// </summary>
        public TSize requestedSize
        {
            get { return new TSize(200, 600); }
        }

        /// <summary>
        /// occurs if visibilty of window will be changed
        /// </summary>
        public event EventHandler visiblityRequestedEvent;

        #endregion IAddOnWindow-Member

        public event PropertyChangedEventHandler PropertyChanged;

        #region internal functions

        /// <summary>
        /// setting the database for the window, the database has to be set one time during lifetime
        /// some important informations will be read from the database, e.g. ApplicationControlManager
        /// </summary>
        /// <param name="a_database"></param>
        internal void setDatabase(IBaseDatabase a_database)
        {
            // The remote control is read from the database's additional values under a fixed key;
            // every later handler relies on it. Each call to setDatabase adds another set of the
            // five subscriptions below.
            m_applicationRemoteControl = a_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            // Three of these handlers also forget the last hover node; the hover and selection
            // handlers only refresh.
            m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += listViewRebuildAndTreeVisuals;
            m_applicationRemoteControl.allChangedEvent += allChanged;
            m_applicationRemoteControl.currentDirectoryChangedEvent += applicationControlManager_currentDirectoryChangedEvent;
            m_applicationRemoteControl.currentHoverTreeNodeChangedEvent += m_applicationRemoteControl_currentHoverTreeNodeChangedEvent;
            m_applicationRemoteControl.currentSelectedTreeNodesChangedEvent += m_applicationRemoteControl_currentSelectedTreeNodesChangedEvent;

            // Stored after subscribing; updateInfo then draws the panel for whatever node is
            // current.
            m_database = a_database;
            updateInfo();
        }

        private void m_applicationRemoteControl_currentSelectedTreeNodesChangedEvent(object sender, EventArgs e)
        {
            updateInfo();
        }

        private void m_applicationRemoteControl_currentHoverTreeNodeChangedEvent(object sender, EventArgs e)
        {
            updateInfo();
        }

        /// <summary>
        /// Rebuilds the whole panel from the current node. Version-dependent controls are set
        /// first. More than one selected node gives an empty panel with a multi-selection label,
        /// and no valid node gives an empty panel. A non-parameter node still gets its tree data
        /// but stops before the parameter section.
        /// </summary>
        internal void updateInfo()
        {
            // Runs even before the remote control is known, so the version-dependent visibility is
            // right as soon as a database is set.
            checkNewDatabaseVersion();

            if (m_applicationRemoteControl == null)
            {
                return;
            }

            IBaseTreeNode information = null;

            // With several nodes selected the panel cannot show a single one, so it is emptied and
            // the override panels that updateEmptyInfo may just have shown are hidden again.
            if (m_applicationRemoteControl.currentSelectedTreeNodes.Count > 1)
            {
                updateEmptyInfo();
                m_ctrlTIDTextBlock.textBoxInfo = "Mehrfachauswahl";
                m_ctrlTIDTextBlock.Text = "";

                m_ctrlVisibileOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlReadOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlWriteOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlLockedOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlCopyTreeItemButton.Visibility = Visibility.Collapsed;
                m_ctrlArrayInfoTextBlock.Text = "";
                m_ctrlArrayContentListView.ItemsSource = null;
                return;
            }

            information = getNode();

            if (information == null)
            {
                updateEmptyInfo();
                return;
            }

            // Non-parameter nodes are cleared first and then refilled with the node-level data
            // below; the early return further down skips the parameter section.
            if (information.treeItemType != TTreeItemTypes.cParameter)
            {
                updateEmptyInfo();
            }

            m_ctrlCopyTreeItemButton.Visibility = Visibility.Visible;

            // The guard keeps the IsChecked assignment from running the monitor handlers, which
            // would subscribe or unsubscribe the node again.
            m_bInUpdateInfo = true;
            m_ctrlMonitorParameterChangesCheckBox.IsEnabled = true;
            m_ctrlMonitorParameterChangesCheckBox.IsChecked = m_monitoredTreeNodes.Contains(information);
            m_bInUpdateInfo = false;

            // The checkbox bindings below read from this node, and the dependency and array
            // helpers fetch the node back from DataContext.
            DataContext = information;

            // Version test: 4.1 or 5.0 passes, while 4.0 or 3.9 does not. Only these newer
            // databases use the override comboboxes.
            if (m_database.databaseVersion.Major > 4 || (m_database.databaseVersion.Major == 4 && m_database.databaseVersion.Minor > 0))
            {
                // The node's four override events are subscribed only the first time it is shown,
                // so no handler is attached twice. The new entry starts at 0 in every slot,
                // meaning no override.
                if (!m_overrideDict.ContainsKey(information))
                {
                    ((ITV4TreeNode)information).isItemVisibleOverrideEvent += CParameterInfoControl_isItemVisibleOverrideEvent;
                    ((ITV4TreeNode)information).isItemReadableOverrideEvent += CParameterInfoControl_isItemReadableOverrideEvent;
                    ((ITV4TreeNode)information).isItemWriteableOverrideEvent += CParameterInfoControl_isItemWriteableOverrideEvent;
                    ((ITV4TreeNode)information).isItemLockedOverrideEvent += CParameterInfoControl_isItemLockedOverrideEvent;
                    m_overrideDict.Add(information, new int[] { 0, 0, 0, 0 });
                }

                // Restores the stored states into the comboboxes. If an index differs from the
                // current one, the SelectionChanged handlers run, write the same value back, and
                // then invalidate and fire events.
                m_ctrlVisibileOverrideCombobox.SelectedIndex = m_overrideDict[information][0];
                m_ctrlReadOverrideCombobox.SelectedIndex = m_overrideDict[information][1];
                m_ctrlWriteOverrideCombobox.SelectedIndex = m_overrideDict[information][2];
                m_ctrlLockedOverrideCombobox.SelectedIndex = m_overrideDict[information][3];
            }

            // Assigning the same node to DataContext again does not refresh bindings, so each
            // checkbox is told to re-read its bound value from the node.
            m_ctrlTreeVisibleCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlTreeReadCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlTreeWriteCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlTreeLockedCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();

            m_ctrlParameterVisibleCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlParameterReadCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlParameterWriteCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlParameterLockedCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();

            m_ctrlActionCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlCommunicationCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlExecuteCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();

            m_ctrlKeepUnchangedByLoadingDefaultCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlInvalidCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlLowerLimitCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlUpperLimitTextBlock.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlModifiedCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlInfoCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlDirectCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();

            m_ctrlRealVisibleCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlRealReadCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlRealWriteCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlRealLockedCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();

            m_ctrlParameterExpander.Visibility = Visibility.Visible;
            m_ctrlEffetiveExpander.Visibility = Visibility.Visible;

            // The tree ID goes into the box's info part and its editable text is cleared, so the
            // box is ready to take an ID to jump to.
            m_ctrlTIDTextBlock.textBoxInfo = information.id.ToString();
            m_ctrlTIDTextBlock.Text = "";
            m_ctrlParentIDTextBlock.Text = "Parent ID: " + information.parentTreeNode.id.ToString();
            // The next ID comes from the current tree table rather than from the node itself.
            m_ctrlNextIDTextBlock.Text = "Next ID:" + m_database.currentTreeTable.getNextIDOfNode(information).ToString();
            m_ctrlParentDirectroyIDTextBlock.Text = "ParentDirID: " + information.parentDirectoryTreeNode.id.ToString();

            // Only virtual linked nodes offer the button that jumps to the node they link to.
            if (information is CVirtualLinkedParameterTreeNode)
            {
                m_ctrlVirtualLinkedParameterButton.Visibility = Visibility.Visible;
            }
            else
            {
                m_ctrlVirtualLinkedParameterButton.Visibility = Visibility.Collapsed;
            }

            // Everything below needs a parameter, so other node types end here with the parameter
            // section hidden.
            if (information.treeItemType != TTreeItemTypes.cParameter)
            {
                m_ctrlParameterExpander.Visibility = Visibility.Collapsed;
                return;
            }
            m_ctrlParameterExpander.Visibility = Visibility.Visible;

            m_ctrlFullNameTextBlock.Text = "FullName:" + ((ITV4TreeNode)information).fullName;

            IBaseParameter parameter = information.treeItemParameter;

            // Item IDs appear in decimal and as eight-digit hex; for example, 255 becomes
            // 255(0x000000ff).
            m_ctrlItemIDTextBlock.textBoxInfo = parameter.id.ToString() + "(0x" + parameter.id.ToString("x8") + ")";
            m_ctrlItemIDTextBlock.Text = "";
            m_ctrlHelpTextBlock.Text = "Help: \"" + information.help + "\"";
            m_ctrlNameTextBlock.Text = "Name: \"" + parameter.name + "\"";
            m_ctrlShortNameTextBlock.Text = "ShortName: \"" + parameter.shortName + "\"";
            m_ctrlUnitTextBlock.Text = "Unit: \"" + parameter.unit + "\"";
            m_ctrlCommentTextBlock.Text = "Comment: \"" + parameter.comment + "\"";
            // Skipped while the user is typing in the box, so a refresh triggered by the edit does
            // not overwrite the text being entered.
            if (!m_ctrlRawValueTextBox.IsFocused)
            {
                // A null value shows a placeholder and disables the box, so the placeholder cannot
                // be typed over and written back as a value.
                if (parameter.Value == null)
                {
                    m_ctrlRawValueTextBox.Text = "{null}";
                    m_ctrlRawValueTextBox.IsEnabled = false;
                }
                else
                {
                    m_ctrlRawValueTextBox.Text = parameter.Value;
                    m_ctrlRawValueTextBox.IsEnabled = true;
                }
            }
            m_ctrlProcValueTextBlock.Text = "ProcValue: \"" + parameter.getProcessed() + "\"";
            m_ctrlRangeTextBlock.Text = "Range:" + parameter.rangeString;
            // These casts require the parameter object to also implement IParameterLayout and
            // derive from CBaseParameter.
            m_ctrlDefaultRangeTextBlock.Text = "DefaultRange:" + ((IParameterLayout)parameter).defaultRangeMin.ToString() + ".." + ((IParameterLayout)parameter).defaultRangeMax.ToString();
            m_ctrlIconIndexTextBlock.Text = "IconIndex: " + parameter.iconIndex.ToString();
            m_ctrlStatusTextBlock.Text = "Status: " + ((CBaseParameter)parameter).parameterFlags.ToString();
            m_ctrlHasCommEntriesTextBlock.Text = "hasComm.Entries: " + parameter.hasCommunicationEntries.ToString();
            m_ctrlIsDefaultConstTextBlock.Text = "isDefaultConst: " + parameter.isDefaultValueConst.ToString();

            m_ctrlDatasourceTextBlock.Text = "Datasource: " + parameter.parameterSource.ToString();

            if (string.IsNullOrEmpty(parameter.errorMessage))
            {
                m_ctrlErrorMessageTextBlock.Text = "ErrorMessage: {Empty}";
            }
            else
            {
                m_ctrlErrorMessageTextBlock.Text = "ErrorMessage: \"" + parameter.errorMessage + "\"";
            }

            if (parameter.communicationItem == null)
            {
                m_ctrlCommunicationItemTextBox.Text = "{null}";
            }
            else
            {
                m_ctrlCommunicationItemTextBox.Text = parameter.communicationItem;
            }
            // The default color is an ARGB value packed into 32 bits; for example, 0x80FF4020
            // gives alpha 0x80, red 0xFF, green 0x40 and blue 0x20.
            uint argb = (uint)((IParameterLayout)information.treeItemParameter).defaultColor;

            m_ctrlColorRectangle.Fill = new SolidColorBrush(Color.FromArgb((byte)((argb & 0xff000000) >> 24), (byte)((argb & 0x00ff0000) >> 16), (byte)((argb & 0x0000ff00) >> 8), (byte)(argb & 0x000000ff)));

            // Hook buttons are rebuilt on every refresh. Of the six hooks, only those the
            // parameter's own class declares get a button.
            m_ctrlFunctionsStackPanel.Children.Clear();
            string[] functionsS = new string[] { "preRead", "postRead", "preWrite", "postWrite", "preEdit", "postEdit" };

            foreach (string functionS in functionsS)
            {
                addOverwrittenFunctionButton(functionS, parameter);
            }

            // The edit button is always added, using the public method named edit that the runtime
            // type exposes.
            MethodInfo MethodInfo = parameter.GetType().GetMethod("edit");
            addFunctionButton("edit", MethodInfo);

            // These helpers read the node back from DataContext, so they must run after it was set
            // above.
            updateDepList();
            updateTreeDepList();
            updateArrayInfo();
        }

        /// <summary>
        /// Fills the array summary and, for arrays, one row per element. Elements come from the
        /// current parameter table at id + i * dimensionIDInc; for id 1000, dimension 3 and
        /// increment 16 that is 1000, 1016 and 1032.
        /// </summary>
        private void updateArrayInfo()
        {
            IBaseTreeNode information = DataContext as IBaseTreeNode;
            if (information == null)
            {
                return;
            }
            CBaseParameter parameter = information.treeItemParameter as CBaseParameter;
            if (parameter == null)
            {
                m_ctrlArrayInfoTextBlock.Text = "";
                m_ctrlArrayContentListView.ItemsSource = null;
                return;
            }
            m_ctrlArrayInfoTextBlock.Text = "Array:[" + parameter.dimension + "," + parameter.dimensionIDInc + "]";

            // A dimension of 1 is a plain parameter, so only the summary text is shown.
            if (parameter.dimension == 1)
            {
                m_ctrlArrayContentListView.ItemsSource = null;
                return;
            }
            List<CArrayInfoEntry> entries = new List<CArrayInfoEntry>();
            for (int i = 0; i < parameter.dimension; ++i)
            {
                IBaseParameter otherParameter = m_database.currentParameterTable.parameters[parameter.id + i * parameter.dimensionIDInc];
                entries.Add(new CArrayInfoEntry() { ID = otherParameter.id.ToString() + "(0x" + otherParameter.id.ToString("x8") + ")", Value = otherParameter.Value, ParameterSource = otherParameter.parameterSource.ToString() });
            }
            m_ctrlArrayContentListView.ItemsSource = entries;
        }

        /// <summary>
        /// One row of the array list view: ID holds the decimal and hex forms, and the other two
        /// hold the element's raw value and data source as text.
        /// </summary>
        public class CArrayInfoEntry
        {
            public string ID
            {
                get;
                set;
            }

            public string Value { get; set; }

            public string ParameterSource { get; set; }
        }

        /// <summary>
        /// Lists the parameters that depend on the shown parameter for the source chosen in the
        /// combobox. It resolves with FULL when the resolve-all box is checked and with NONE
        /// otherwise, and each entry reads like 255(0x000000ff):name.
        /// </summary>
        private void updateDepList()
        {
            IBaseTreeNode information = DataContext as IBaseTreeNode;
            if (information == null)
            {
                return;
            }
            IBaseParameter parameter = information.treeItemParameter;
            TDependencyResolveFlags flag = TDependencyResolveFlags.NONE;
            if (m_ctrlResolveAllCheckBox.IsChecked == true)
            {
                flag = TDependencyResolveFlags.FULL;
            }

            // The source name is the selected combobox item's ToString, so an item must be
            // selected when this runs.
            m_ctrlDirectDependentParameters.ItemsSource = parameter.getDependentParameters(m_ctrlDepSourceCombobox.SelectedItem.ToString(), flag).Select(p => p.id.ToString() + "(0x" + p.id.ToString("x8") + ")" + ":" + p.name);
        }

        /// <summary>
        /// Works like updateDepList, but the current tree table resolves the dependencies by the
        /// node's tree ID, driven by the tree combobox and checkbox.
        /// </summary>
        private void updateTreeDepList()
        {
            IBaseTreeNode information = DataContext as IBaseTreeNode;
            if (information == null)
            {
                return;
            }
            TDependencyResolveFlags flag = TDependencyResolveFlags.NONE;
            if (m_ctrlTreeResolveAllCheckBox.IsChecked == true)
            {
                flag = TDependencyResolveFlags.FULL;
            }

            m_ctrlTreeDirectDependentParameters.ItemsSource = m_database.currentTreeTable.getDependentParameters(m_ctrlTreeDepSourceCombobox.SelectedItem.ToString(), information.id, flag).Select(p => p.id.ToString() + "(0x" + p.id.ToString("x8") + ")" + ":" + p.name);
        }

        /// <summary>
        /// Answers the node's visible query. A node without an entry, or with state 0, leaves
        /// e.result untouched; state 1 sets true and any other state, for example 2, sets false.
        /// </summary>
        private void CParameterInfoControl_isItemVisibleOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            if (!m_overrideDict.ContainsKey((IBaseTreeNode)sender))
            {
                return;
            }
            int state = m_overrideDict[(IBaseTreeNode)sender][0];
            if (state == 0)
            {
                return;
            }
            e.result = (state == 1);
        }

        /// <summary>
        /// Same rule as the visible handler, using slot 1.
        /// </summary>
        private void CParameterInfoControl_isItemReadableOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            if (!m_overrideDict.ContainsKey((IBaseTreeNode)sender))
            {
                return;
            }
            int state = m_overrideDict[(IBaseTreeNode)sender][1];
            if (state == 0)
            {
                return;
            }
            e.result = (state == 1);
        }

        /// <summary>
        /// Same rule as the visible handler, using slot 2.
        /// </summary>
        private void CParameterInfoControl_isItemWriteableOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            if (!m_overrideDict.ContainsKey((IBaseTreeNode)sender))
            {
                return;
            }
            int state = m_overrideDict[(IBaseTreeNode)sender][2];
            if (state == 0)
            {
                return;
            }
            e.result = (state == 1);
        }

        /// <summary>
        /// Same rule as the visible handler, using slot 3.
        /// </summary>
        private void CParameterInfoControl_isItemLockedOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            if (!m_overrideDict.ContainsKey((IBaseTreeNode)sender))
            {
                return;
            }
            int state = m_overrideDict[(IBaseTreeNode)sender][3];
            if (state == 0)
            {
                return;
            }
            e.result = (state == 1);
        }

        /// <summary>
        /// Stores the chosen index for the shown node, then asks the remote control to invalidate
        /// everything and fire its events. The node must already have an entry, which updateInfo
        /// adds before it sets the combobox.
        /// </summary>
        private void m_ctrlVisibileOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            m_overrideDict[(IBaseTreeNode)DataContext][0] = m_ctrlVisibileOverrideCombobox.SelectedIndex;

            m_applicationRemoteControl.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// Same as the visible combobox, writing slot 1.
        /// </summary>
        private void m_ctrlReadOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }
            m_overrideDict[(IBaseTreeNode)DataContext][1] = m_ctrlReadOverrideCombobox.SelectedIndex;

            m_applicationRemoteControl.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// Same as the visible combobox, writing slot 2.
        /// </summary>
        private void m_ctrlWriteOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }
            m_overrideDict[(IBaseTreeNode)DataContext][2] = m_ctrlWriteOverrideCombobox.SelectedIndex;

            m_applicationRemoteControl.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// Same as the visible combobox, writing slot 3.
        /// </summary>
        private void m_ctrlLockedOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }
            m_overrideDict[(IBaseTreeNode)DataContext][3] = m_ctrlLockedOverrideCombobox.SelectedIndex;

            m_applicationRemoteControl.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// Switches controls by database version. Databases after 4.0 hide the tree flag checkboxes
        /// and the parameter visible and locked checkboxes, disable the parameter read and write
        /// checkboxes, and show the four override panels. Older databases only hide the override
        /// panels.
        /// </summary>
        private void checkNewDatabaseVersion()
        {
            if (m_database == null)
            {
                return;
            }

            if (m_database.databaseVersion.Major > 4 || (m_database.databaseVersion.Major == 4 && m_database.databaseVersion.Minor > 0))
            {
                m_ctrlTreeVisibleCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlTreeReadCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlTreeWriteCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlTreeLockedCheckBox.Visibility = Visibility.Collapsed;

                m_ctrlParameterVisibleCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlParameterReadCheckBox.IsEnabled = false;
                m_ctrlParameterWriteCheckBox.IsEnabled = false;
                m_ctrlParameterLockedCheckBox.Visibility = Visibility.Collapsed;

                m_ctrlVisibileOverrideComboboxStackPanel.Visibility = Visibility.Visible;
                m_ctrlReadOverrideComboboxStackPanel.Visibility = Visibility.Visible;
                m_ctrlWriteOverrideComboboxStackPanel.Visibility = Visibility.Visible;
                m_ctrlLockedOverrideComboboxStackPanel.Visibility = Visibility.Visible;

                return;
            }

            m_ctrlVisibileOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
            m_ctrlReadOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
            m_ctrlWriteOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
            m_ctrlLockedOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;

            return;
        }

        /// <summary>
        /// Change notifications for monitored nodes; each one opens a message box with the stack of
        /// the code that raised it.
        /// </summary>
        private void treeItemParameter_parameterFlagsChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            showCallStack("Parameter(PID=" + a_sender.id + ")-Flags haben sich geändert an:");
        }

        private void treeItemParameter_parameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            showCallStack("Parameter(PID=" + a_sender.id + ")-Wert hat sich geändert an:");
        }

        private void m_lastTreeNode_treeFlagsChangedEvent(IBaseTreeNode a_sender, EventArgs a_args)
        {
            showCallStack("Parameter-Tree-Flags(PID=" + a_sender.id + ") haben sich geändert an:");
        }

        /// <summary>
        /// Skipping two stack frames drops this method and the calling handler, so the trace starts
        /// where the change was raised. Long traces are cut to 2000 characters plus "...".
        /// </summary>
        private void showCallStack(string a_strMessage)
        {
            IMessageBoxProvider msgBoxProv = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");

            string strCallStack = (new StackTrace(2)).ToString();
            if (strCallStack.Length > 2000)
            {
                strCallStack = strCallStack.Substring(0, 2000) + "...";
            }
            msgBoxProv.Show(a_strMessage, strCallStack, "Änderungs-Info", ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Picks the node to show: exactly one selected node wins, otherwise the hover node,
        /// otherwise the remembered last hover. Returns null when the chosen node's ID is no longer
        /// in the current tree table's node dictionary.
        /// </summary>
        private IBaseTreeNode getNode()
        {
            IBaseTreeNode information = null;
            if (m_applicationRemoteControl.currentSelectedTreeNodes.Count == 1)
            {
                information = m_applicationRemoteControl.currentSelectedTreeNodes[0];
            }
            else
            {
                information = m_applicationRemoteControl.currentHoverTreeNode;
                if (information == null)
                {
                    information = m_lastHoverTreeNode;
                }
            }

            // Recorded whichever branch was taken, so a single selection does not stop the last
            // hover from being tracked.
            if (m_applicationRemoteControl.currentHoverTreeNode != null)
            {
                m_lastHoverTreeNode = m_applicationRemoteControl.currentHoverTreeNode;
            }

            if (information == null)
            {
                return null;
            }

            if (!m_database.currentTreeTable.nodeDictionary.ContainsKey(information.id))
            {
                return null;
            }

            return information;
        }

        /// <summary>
        /// Adds a button only when the overload taking a delayed-operation list is declared by the
        /// parameter's runtime type itself; inherited hooks get no button.
        /// </summary>
        private void addOverwrittenFunctionButton(string a_strFunction, IBaseParameter a_parameter)
        {
            Type ctrlType = a_parameter.GetType();
            MethodInfo MethodInfo = ctrlType.GetMethod(a_strFunction, new Type[] { typeof(IList<IDelayedOperation>) });
            if (MethodInfo.DeclaringType == ctrlType)
            {
                addFunctionButton(a_strFunction, MethodInfo);
            }
        }

        /// <summary>
        /// Each button carries its MethodInfo in Tag, and all of them share functionButton_Click.
        /// </summary>
        private void addFunctionButton(string a_strFunction, MethodInfo a_MethodInfo)
        {
            Button buttonAddFunction = new Button();
            buttonAddFunction.Margin = new Thickness(2);
            buttonAddFunction.Content = a_strFunction + "()";
            buttonAddFunction.HorizontalAlignment = HorizontalAlignment.Stretch;
            buttonAddFunction.Tag = a_MethodInfo;

            buttonAddFunction.Click += functionButton_Click;

            m_ctrlFunctionsStackPanel.Children.Add(buttonAddFunction);
        }

        /// <summary>
        /// The node is looked up again at click time, so the hook runs on the current node, which
        /// need not be the one the buttons were built for.
        /// </summary>
        private void functionButton_Click(object sender, RoutedEventArgs e)
        {
            IBaseTreeNode information = getNode();
            if (information == null)
            {
                return;
            }

            if (information.treeItemType != TTreeItemTypes.cParameter)
            {
                return;
            }

            IBaseParameter parameter = information.treeItemParameter;
            MethodInfo MethodInfo = ((Button)sender).Tag as MethodInfo;
            object result = null;
            // Hooks with a single parameter take the delayed-operation list and run as actions.
            // The two-parameter edit runs as an edit action on the node.
            if (MethodInfo.GetParameters().Length == 1)
            {
                // The return value of the invoked hook is cast to IActionResult, so one-argument
                // hooks must return that type.
                result = ((CTV4BaseDatabase)m_database).delayMethodInvoker.invokeActionMethod((d) =>
                {
                    return (IActionResult)MethodInfo.Invoke(parameter, new object[] { d });
                });
            }
            else
            {
                // Only the success member of the edit result is kept for display.
                result = ((CTV4BaseDatabase)m_database).delayMethodInvoker.invokeEditActionMethod((n, d) =>
                {
                    return (IEditActionResult)MethodInfo.Invoke(parameter, new object[] { n, d });
                }, information).success;
            }

            // Non-null results are shown in a message box; events are fired in either case.
            if (result != null)
            {
                CMessageBox.Show("Ergebnis:" + result.ToString());
            }

           m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// Resets the panel to blank. It re-runs the version check and clears DataContext, which
        /// the other helpers treat as having no node.
        /// </summary>
        private void updateEmptyInfo()
        {
            checkNewDatabaseVersion();
            DataContext = null;
            m_ctrlTIDTextBlock.textBoxInfo = "";
            m_ctrlTIDTextBlock.Text = "";
            m_ctrlParentIDTextBlock.Text = "Parent ID:";
            m_ctrlNextIDTextBlock.Text = "Next ID:";
            m_ctrlParentDirectroyIDTextBlock.Text = "ParentDir ID:";
            m_ctrlVirtualLinkedParameterButton.Visibility = Visibility.Collapsed;

            m_ctrlItemIDTextBlock.textBoxInfo = "";
            m_ctrlItemIDTextBlock.Text = "";
            m_ctrlHelpTextBlock.Text = "Help: ---";
            m_ctrlNameTextBlock.Text = "Name: ---";
            m_ctrlMonitorParameterChangesCheckBox.IsEnabled = false;

            m_ctrlParameterExpander.Visibility = Visibility.Collapsed;
            m_ctrlEffetiveExpander.Visibility = Visibility.Collapsed;
            m_ctrlCopyTreeItemButton.Visibility = Visibility.Collapsed;
            m_ctrlArrayContentListView.ItemsSource = null;
            m_ctrlArrayInfoTextBlock.Text = "";

            m_ctrlFunctionsStackPanel.Children.Clear();
        }

        #endregion internal functions

        /// <summary>
        /// Runs on a binding data transfer: after a bound control updates, events are fired and the
        /// panel is rebuilt from the node.
        /// </summary>
        private void fireEvents(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            m_applicationRemoteControl.fireEvents();
            updateInfo();
        }

        /// <summary>
        /// On Enter, scans the tree table's node list for the typed tree ID, opens the node's
        /// parent directory, clears the selection and flashes the node. A node without a parent
        /// directory only gets a message. The box is cleared either way; text that fails to parse
        /// shows ID 0 in the not-found message, because TryParse sets its output to 0 on failure.
        /// </summary>
        private void m_ctrlTIDTextBlock_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                int resultInt = -1;
                bool found = false;
                if (int.TryParse(m_ctrlTIDTextBlock.Text, out resultInt))
                {
                    foreach (IBaseTreeNode treeNode in m_database.currentTreeTable.nodeList)
                    {
                        if (treeNode.id == resultInt)
                        {
                            found = true;
                            if (treeNode.parentDirectoryTreeNode != null)
                            {
                                m_applicationRemoteControl.openDirectory(treeNode.parentDirectoryTreeNode);
                                m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                                m_applicationRemoteControl.flashTreeNodes(new CFlashInfo[] { new CFlashInfo(treeNode) }, m_flashGUID);
                            }
                            else
                            {
                                MessageBox.Show("Wurzel!");
                            }
                            break;
                        }
                    }
                }
                m_ctrlTIDTextBlock.Text = "";
                if (!found)
                {
                    MessageBox.Show("Es konnte kein TREE Eintrag mit der ID:" + resultInt + " in dieser Version gefunden werden.");
                }
            }
        }

        /// <summary>
        /// Accepts a decimal ID or a 0x-prefixed hex ID, so 0x1F and 31 both mean 31, and matches
        /// it against parameter IDs and directory IDs. The first node in list order that matches
        /// either kind is opened and flashed.
        /// </summary>
        private void m_ctrlItemIDTextBlock_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                int resultInt = -1;
                bool found = false;
                NumberStyles style = NumberStyles.Integer;
                string sValue = m_ctrlItemIDTextBlock.Text;
                // The ordinal check means only a lowercase 0x prefix switches to hex. The prefix
                // is removed because HexNumber parsing does not accept it.
                if (sValue.StartsWith("0x", StringComparison.Ordinal))
                {
                    style = NumberStyles.HexNumber;
                    sValue = sValue.Substring(2);
                }

                if (int.TryParse(sValue, style, CultureInfo.InvariantCulture, out resultInt))
                {
                    foreach (IBaseTreeNode treeNode in m_database.currentTreeTable.nodeList)
                    {
                        if (treeNode.treeItemType == TTreeItemTypes.cParameter && treeNode.treeItemParameter.id == resultInt)
                        {
                            m_applicationRemoteControl.openDirectory(treeNode.parentDirectoryTreeNode);
                            m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                            m_applicationRemoteControl.flashTreeNodes(new CFlashInfo[] { new CFlashInfo(treeNode) }, m_flashGUID);
                            found = true;
                            break;
                        }
                        else if (treeNode.treeItemType == TTreeItemTypes.cDirectory && ((IBaseDirectoryTreeNode)treeNode).directoryID == resultInt)
                        {
                            m_applicationRemoteControl.openDirectory(treeNode.parentDirectoryTreeNode);
                            m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                            m_applicationRemoteControl.flashTreeNodes(new CFlashInfo[] { new CFlashInfo(treeNode) }, m_flashGUID);
                            found = true;
                            break;
                        }
                    }
                }
                m_ctrlItemIDTextBlock.Text = "";
                if (!found)
                {
                    MessageBox.Show("Es konnte kein Parameter oder Directory Eintrag mit der ID:" + resultInt + " in dieser Version gefunden werden.");
                }
            }
        }

        /// <summary>
        /// Jumps from a virtual linked node to the node it links to, by opening that node's
        /// directory and making it the only selection.
        /// </summary>
        private void m_ctrlVirtualLinkedParameterButton_Click(object sender, RoutedEventArgs e)
        {
            IBaseTreeNode information = getNode();
            if (information == null)
            {
                return;
            }

            if (information is CVirtualLinkedParameterTreeNode)
            {
                IBaseTreeNode realLinkedTreeNode = ((CVirtualLinkedParameterTreeNode)information).linkedTreeNode;

                m_applicationRemoteControl.openDirectory(realLinkedTreeNode.parentDirectoryTreeNode);

                m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                m_applicationRemoteControl.currentSelectedTreeNodes.Add(realLinkedTreeNode);
            }
        }

        /// <summary>
        /// Writes each edit of the raw value box straight into the parameter, but only while the
        /// box has focus, so text set by updateInfo does not loop back. Events are fired and the
        /// panel is rebuilt after every change.
        /// </summary>
        private void m_ctrlRawValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            IBaseTreeNode information = getNode();
            if (information == null)
            {
                return;
            }

            if (m_ctrlRawValueTextBox.IsFocused)
            {
                information.treeItemParameter.Value = m_ctrlRawValueTextBox.Text;

                m_applicationRemoteControl.fireEvents();
                updateInfo();
            }
        }

        /// <summary>
        /// Starts monitoring the current node: its tree flag changes and, when it has a parameter,
        /// its value and flag changes each show a call stack. The guard skips this when updateInfo
        /// sets the checkbox.
        /// </summary>
        private void m_ctrlMonitorParameterChangesCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (m_bInUpdateInfo)
            {
                return;
            }

            IBaseTreeNode information = getNode();

            m_monitoredTreeNodes.Add(information);

            information.treeFlagsChangedEvent += m_lastTreeNode_treeFlagsChangedEvent;
            if (information.treeItemParameter != null)
            {
                information.treeItemParameter.parameterValueChangedEvent += treeItemParameter_parameterValueChangedEvent;
                information.treeItemParameter.parameterFlagsChangedEvent += treeItemParameter_parameterFlagsChangedEvent;
            }
        }

        /// <summary>
        /// Mirror of the Checked handler: removes the node and detaches the same three handlers.
        /// </summary>
        private void m_ctrlMonitorParameterChangesCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (m_bInUpdateInfo)
            {
                return;
            }

            IBaseTreeNode information = getNode();

            m_monitoredTreeNodes.Remove(information);

            information.treeFlagsChangedEvent -= m_lastTreeNode_treeFlagsChangedEvent;
            if (information.treeItemParameter != null)
            {
                information.treeItemParameter.parameterValueChangedEvent -= treeItemParameter_parameterValueChangedEvent;
                information.treeItemParameter.parameterFlagsChangedEvent -= treeItemParameter_parameterFlagsChangedEvent;
            }
        }

        /// <summary>
        /// The dependency lists are recomputed whenever their source or resolve-all choice changes.
        /// </summary>
        private void m_ctrlDepSourceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateDepList();
        }

        private void m_ctrlTreeDepSourceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateTreeDepList();
        }

        private void m_ctrlResolveAllCheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            updateDepList();
        }

        private void m_ctrlTreeResolveAllCheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            updateTreeDepList();
        }

        /// <summary>
        /// Copies the node's item ID and full name to the clipboard as XML from a data set with one
        /// table. The ID is the parameter ID for parameter nodes, the directory ID for directories
        /// and empty otherwise, written as eight-digit hex with a 0x prefix.
        /// </summary>
        private void m_ctrlCopyTreeItemButton_Click(object sender, RoutedEventArgs e)
        {
            CTurboDataSet ds = new CTurboDataSet();
            CTurboDataTable dt = new CTurboDataTable();
            dt.addColumn("Item ID");
            dt.addColumn("FullName");
            IBaseTreeNode treeItem = getNode();
            string itemID = "";
            if (treeItem.treeItemParameter != null)
            {
                itemID = "0x" + treeItem.treeItemParameter.id.ToString("x8");
            }
            else if (treeItem is IBaseDirectoryTreeNode)
            {
                itemID = "0x" + ((IBaseDirectoryTreeNode)treeItem).directoryID.ToString("x8");
            }
            dt.addRow(new string[] { itemID, ((ITV4TreeNode)treeItem).fullName });
            ds.addTable(dt);
            MemoryStream stream = new MemoryStream();
            ds.saveXml(stream);
            stream.Close();
            byte[] bytes = stream.GetBuffer();

            // Decodes the buffer as UTF-8 after dropping its first three bytes. The true argument
            // keeps the data on the clipboard after the application exits.
            Clipboard.SetDataObject(Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3), true);
        }
    }
}
