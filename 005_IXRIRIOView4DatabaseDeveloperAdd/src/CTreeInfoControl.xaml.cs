/*
 * A dockable WPF panel that shows diagnostic details about the host's current directory tree node
 * and lets a developer set per-node overrides for visibility, readability, writability and
 * locking. setDatabase gets the remote control from the database and subscribes to its change
 * events, and each of those events calls updateInfo. updateInfo binds the current node as
 * DataContext and refreshes the check boxes, the ID texts, the buttons for overridden hooks and
 * both dependency lists. For database versions above 4.0 it registers each visited node in a
 * dictionary whose values the combo boxes write and the four override handlers read. setDatabase
 * must run before updateInfo, because updateInfo reads the database without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.SSGUIF;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using Primitives = System.Windows.Controls.Primitives;

namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
    /// <summary>
    /// Interaction logic for CTreeInfoControl.xaml
    /// </summary>
    public partial class CTreeInfoControl : UserControl, IAddOnWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every instance of the panel reports the same identifier through guid.
        /// </summary>
        private static Guid m_guid = new Guid("9CB268C3-948F-400d-9B6F-BF4778E4D825");

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public CTreeInfoControl()
        {
            // Builds the XAML tree, so the named controls that updateInfo and the handlers use
            // exist only after this call.
            InitializeComponent();
        }

        /// <summary>
        /// Subscribed to parametersRebuildAndTreeVisualsEvent in setDatabase; it refreshes the
        /// whole panel.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void viewChangeManager_listViewRebuildAndTreeVisuals(object sender, EventArgs e)
        {
            updateInfo();
        }

        /// <summary>
        /// Subscribed to allChangedEvent in setDatabase.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void viewChangeManager_allChanged(object sender, EventArgs e)
        {
            updateInfo();
        }

        /// <summary>
        /// 
        /// </summary>
        public Guid guid
        {
            get { return m_guid; }
        }

        /// <summary>
        /// 
        /// </summary>
        public TDockSituations defaultDock
        {
            get { return TDockSituations.dockLeft; }
        }

        /// <summary>
        /// 
        /// </summary>
        public TDockSituations allowedDocking
        {
            // Docking is allowed on the left and top. The default is the left.
            get { return TDockSituations.dockLeft | TDockSituations.dockTop; }
        }

        /// <summary>
        /// 
        /// </summary>
        public Guid mergeWithWindow
        {
            get { return Guid.Empty; }
        }

        /// <summary>
        /// 
        /// </summary>
        public int order
        {
            get { return 1001; }
        }

        /// <summary>
        /// 
        /// </summary>
        public object frameworkElement
        {
            // The panel itself is the element handed to the host.
            get { return this; }
        }

        /// <summary>
        /// 
        /// </summary>
        public String windowTitle
        {
            get { return "Baum Info"; }
        }

        /// <summary>
        /// 
        /// </summary>
        public TSize requestedSize
        {
            get { return new TSize(200, 600); }
        }

        /// <summary>
        /// 
        /// </summary>
        public event EventHandler? visiblityRequestedEvent;

        /// <summary>
        /// Null until setDatabase runs; the handlers below dereference it with the null-forgiving
        /// operator.
        /// </summary>
        private IApplicationRemoteControl? m_applicationRemoteControl;

        /// <summary>
        /// Assigned in setDatabase; updateInfo, functionButton_Click and updateTreeDepList rely on
        /// it being set.
        /// </summary>
        private IBaseDatabase? m_database;

        #region INotifyPropertyChanged Members

        /// <summary>
        /// 
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        #endregion

        //Ein array von 4 INTEGER-WERTEN;
        //Sichtbar		( 0=not set 1=visible 2=invisible)
        //Lesbar 		( 0=not set 1=readable 2=unreadable)
        //Scheibbar 	( 0=not set 1=writable 2=unwritable)
        //Locked
        private readonly Dictionary<IBaseDirectoryTreeNode,int[]> m_overrideDict = new Dictionary<IBaseDirectoryTreeNode, int[]>();

        /// <summary>
        /// 
        /// </summary>
        /// <param name="aBaseDatabase"></param>
        internal void setDatabase(IBaseDatabase aBaseDatabase)
        {
            // The `as` cast yields null when the value is missing or of another type, and the next
            // line then throws before m_database is assigned.
            m_applicationRemoteControl = aBaseDatabase.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            m_applicationRemoteControl!.allChangedEvent += viewChangeManager_allChanged;
            m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += viewChangeManager_listViewRebuildAndTreeVisuals;
            m_applicationRemoteControl!.currentDirectoryChangedEvent += m_applicationRemoteControl_currentDirectoryChangedEvent;
            // Must be stored before the updateInfo call below, which reads the database version.
            m_database = aBaseDatabase;
            updateInfo();
        }

        /// <summary>
        /// Refreshes the panel whenever the host switches to another directory.
        /// </summary>
        private void m_applicationRemoteControl_currentDirectoryChangedEvent(object? sender, EventArgs e)
        {
            updateInfo();
        }

        /// <summary>
        /// 
        /// </summary>
        public void updateInfo()
        {
            // For version 4.1 or 5.0 the tree check boxes and flags panel are hidden and the
            // override combo boxes stay; for 4.0 or lower the combo panels are hidden instead.
            // Nothing here makes a control visible again, so the XAML default decides what the
            // other branch shows.
            if (m_database!.databaseVersion.Major > 4 ||
                (m_database.databaseVersion.Major == 4 && m_database.databaseVersion.Minor > 0))
            {
                m_ctrlTreeLockedCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlTreeReadCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlTreeWriteCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlTreeVisibleCheckBox.Visibility = Visibility.Collapsed;

                m_ctrlFlagsStackPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                m_ctrlVisibileOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlReadOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlWriteOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlLockedOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
            }

            // The database has already been dereferenced above, so this guard only covers a
            // missing remote control.
            if (m_applicationRemoteControl == null)
                return;

            IBaseDirectoryTreeNode? baseDirectoryTreeNode = m_applicationRemoteControl.currentDirectory;

            // With no current directory the panel keeps showing whatever it showed before.
            if (baseDirectoryTreeNode == null)
                return;

            // Set before the combo boxes are touched below, because their SelectionChanged
            // handlers look up the override entry through DataContext.
            this.DataContext = baseDirectoryTreeNode;

            if (m_database.databaseVersion.Major > 4 ||
                (m_database.databaseVersion.Major == 4 && m_database.databaseVersion.Minor > 0))
            {
                // The ContainsKey test means the four override handlers are attached only once per
                // node, however often the node is revisited. The cast throws if the node does not
                // implement ITV4TreeNode.
                if (!(m_overrideDict.ContainsKey(baseDirectoryTreeNode)))
                {
                    ((ITV4TreeNode) baseDirectoryTreeNode).isItemVisibleOverrideEvent +=
                        CTreeInfoControl_isItemVisibleOverrideEvent;
                    ((ITV4TreeNode) baseDirectoryTreeNode).isItemReadableOverrideEvent +=
                        CTreeInfoControl_isItemReadableOverrideEvent;
                    ((ITV4TreeNode) baseDirectoryTreeNode).isItemWriteableOverrideEvent +=
                        CTreeInfoControl_isItemWriteableOverrideEvent;
                    ((ITV4TreeNode) baseDirectoryTreeNode).isItemLockedOverrideEvent +=
                        CTreeInfoControl_isItemLockedOverrideEvent;

                    // Zero in every slot means "not set", so the override handlers leave results
                    // unchanged until a combo box is changed.
                    m_overrideDict.Add(baseDirectoryTreeNode,new int[] {0,0,0,0});
                }

                // Setting SelectedIndex can raise the SelectionChanged handlers below. Because
                // DataContext is already this node, they write the stored value back into the same
                // entry.
                m_ctrlVisibileOverrideCombobox.SelectedIndex = m_overrideDict[baseDirectoryTreeNode][0];
                m_ctrlReadOverrideCombobox.SelectedIndex = m_overrideDict[baseDirectoryTreeNode][1];
                m_ctrlWriteOverrideCombobox.SelectedIndex = m_overrideDict[baseDirectoryTreeNode][2];
                m_ctrlLockedOverrideCombobox.SelectedIndex = m_overrideDict[baseDirectoryTreeNode][3];
            }
            
            // Forces each binding to re-read the node, so the boxes follow the current state even
            // if it changed without a notification. GetBindingExpression returns null when
            // IsChecked has no binding, so every box listed here needs one in the XAML.
            m_ctrlTreeVisibleCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();
            m_ctrlTreeReadCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();
            m_ctrlTreeWriteCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();
            m_ctrlTreeLockedCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();

            m_ctrlDirectoryVisibleCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();
            m_ctrlDirectoryReadCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();
            m_ctrlDirectoryWriteCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();
            m_ctrlDirectoryLockedCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();

            m_ctrlIndividualCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();

            m_ctrlRealVisibleCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();
            m_ctrlRealReadCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();
            m_ctrlRealWriteCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();
            m_ctrlRealLockedCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();

            m_ctrlIsInvalidCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();
            m_ctrlHasErrorCheckBox.GetBindingExpression(Primitives.ToggleButton.IsCheckedProperty).UpdateTarget();

            // Supplies both the name text and the type that is searched for overridden hooks.
            IBaseDirectory? treeItemDirectory = baseDirectoryTreeNode.treeItemDirectory;

            m_ctrlItemIDTextBlock.Text = "Item ID: " + baseDirectoryTreeNode.directoryID;
            m_ctrlTIDTextBlock.Text = "TID: " + baseDirectoryTreeNode.id;
            m_ctrlNextIDTextBlock.Text = "Next ID: " + m_database.currentTreeTable.getNextIDOfNode(baseDirectoryTreeNode);

            // A node with no parent shows dashes instead of an ID.
            if (baseDirectoryTreeNode.parentDirectoryTreeNode != null)
            {
                m_ctrlParentIDTextBlock.Text = "Parent ID: " + baseDirectoryTreeNode.parentDirectoryTreeNode.id;
            }
            else
            {
                m_ctrlParentIDTextBlock.Text = "Parent ID: ---";
            }

            // The jump button is offered only for virtual linked nodes; its click handler opens
            // the linked node.
            if (baseDirectoryTreeNode is CVirtualLinkedDirectoryTreeNode)
            {
                m_ctrlVirtualLinkedDirectoryButton.Visibility = Visibility.Visible;
            }
            else
            {
                m_ctrlVirtualLinkedDirectoryButton.Visibility = Visibility.Collapsed;
            }

            m_ctrlHelpTextBlock.Text = "Help: \"" + baseDirectoryTreeNode.help + "\"";
            m_ctrlNameTextBlock.Text = "Name: \"" + treeItemDirectory.name + "\"";

            //update overwritten Funktionen
            m_ctrlFunctionsStackPanel.Children.Clear();

            // Each name is looked up by reflection, and a button is added only where the
            // directory's own type declares it.
            string[] asSuchFunctionen = new[] { "preRead", "postRead", "preWrite", "postWrite", "preEdit", "postEdit" };

            foreach (string s in asSuchFunctionen)
            {
                addOverwrittenFunctionButton(s, treeItemDirectory);
            }

            //Abhängigkeiten Visualisierung
            updateDepList();
            // Both dependency lists read DataContext, so they are refreshed last, after the
            // current node has been bound.
            updateTreeDepList();
        }

        /// <summary>
        /// Maps slot 0 of the node's entry onto the event result: 0 leaves it untouched, 1 forces
        /// true, and any other value forces false. For an entry {2,0,1,0}, visibility becomes
        /// false, readability is untouched and writability becomes true. A node without an entry is
        /// left alone.
        /// </summary>
        private void CTreeInfoControl_isItemVisibleOverrideEvent(object? sender, CIsItemOverrideEventArgs e)
        {
            if (!(m_overrideDict.ContainsKey((IBaseDirectoryTreeNode) sender!)))
                return;

            int value = m_overrideDict[(IBaseDirectoryTreeNode) sender!][0];

            if (value == 0)
                return;

            if (value == 1)
            {
                e.result = true;
                return;
            }

            e.result = false;
        }

        /// <summary>
        /// Same mapping as the visibility handler, using slot 1.
        /// </summary>
        private void CTreeInfoControl_isItemReadableOverrideEvent(object ?sender, CIsItemOverrideEventArgs e)
        {
            if (!(m_overrideDict.ContainsKey((IBaseDirectoryTreeNode) sender!)))
                return;

            int value = m_overrideDict[(IBaseDirectoryTreeNode) sender!][1];

            if (value == 0)
                return;

            if (value == 1)
            {
                e.result = true;
                return;
            }

            e.result = false;
        }

        /// <summary>
        /// Same mapping, using slot 2.
        /// </summary>
        private void CTreeInfoControl_isItemWriteableOverrideEvent(object? sender, CIsItemOverrideEventArgs e)
        {
            if (!(m_overrideDict.ContainsKey((IBaseDirectoryTreeNode) sender!)))
                return;

            int value = m_overrideDict[(IBaseDirectoryTreeNode) sender!][2];

            if (value == 0)
                return;

            if (value == 1)
            {
                e.result = true;
                return;
            }

            e.result = false;
        }

        /// <summary>
        /// Same mapping, using slot 3.
        /// </summary>
        private void CTreeInfoControl_isItemLockedOverrideEvent(object ?sender, CIsItemOverrideEventArgs e)
        {
            if (!(m_overrideDict.ContainsKey((IBaseDirectoryTreeNode) sender!)))
                return;

            int value = m_overrideDict[(IBaseDirectoryTreeNode) sender!][3];

            if (value == 0)
                return;

            if (value == 1)
            {
                e.result = true;
                return;
            }

            e.result = false;
        }

        /// <summary>
        /// The combo index is stored directly as the override code, so index 0, 1 or 2 becomes not
        /// set, true or false. invalidateAll and fireEvents then make the host re-evaluate with the
        /// new value. The indexer throws if the node was never registered, which only happens on
        /// versions 4.0 and lower, where these combos are hidden.
        /// </summary>
        private void m_ctrlVisibileOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext == null)
                return;

            m_overrideDict[(IBaseDirectoryTreeNode) this.DataContext][0] = m_ctrlVisibileOverrideCombobox.SelectedIndex;

            m_applicationRemoteControl!.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// Same as the visibility combo, writing slot 1.
        /// </summary>
        private void m_ctrlReadOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext == null)
                return;

            m_overrideDict[(IBaseDirectoryTreeNode) this.DataContext][1] = m_ctrlReadOverrideCombobox.SelectedIndex;

            m_applicationRemoteControl!.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// Same as the visibility combo, writing slot 2.
        /// </summary>
        private void m_ctrlWriteOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext == null)
                return;

            m_overrideDict[(IBaseDirectoryTreeNode) this.DataContext][2] = m_ctrlWriteOverrideCombobox.SelectedIndex;

            m_applicationRemoteControl!.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// Same as the visibility combo, writing slot 3.
        /// </summary>
        private void m_ctrlLockedOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext == null)
                return;

            m_overrideDict[(IBaseDirectoryTreeNode) this.DataContext][3] = m_ctrlLockedOverrideCombobox.SelectedIndex;

            m_applicationRemoteControl!.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        private void addOverwrittenFunctionButton(String asFunction, IBaseDirectory treeItemDirectory)
        {
            // Uses the runtime type, so hooks declared on a subclass are found. GetMethod with
            // only a name finds public methods; the null-forgiving use below throws if none
            // exists. It also throws AmbiguousMatchException when several public overloads share
            // the name.
            var type = treeItemDirectory.GetType();
            MethodInfo? methodInfo = type.GetMethod(asFunction);

            //Declaringtype prüfen,sonst werden abgeleitete Methoden auch angezeigt.
            if (methodInfo!.DeclaringType == type)
            {
                // The MethodInfo is kept in Tag so the click handler can invoke it without looking
                // it up again.
                var button = new Button();

                button.Margin = new Thickness(2);
                button.Content = asFunction + "()";
                button.HorizontalAlignment = HorizontalAlignment.Right;
                button.Tag = methodInfo;
                button.Click += functionButton_Click;
                m_ctrlFunctionsStackPanel.Children.Add(button);
            }
        }

        /// <summary>
        /// The hook runs on the directory that is current at click time, which is not necessarily
        /// the one that built the button.
        /// </summary>
        private void functionButton_Click(object sender, RoutedEventArgs e)
        {
            IBaseDirectoryTreeNode baseDirectoryTreeNode = m_applicationRemoteControl!.currentDirectory!;
            IBaseDirectory treeItemDirectory = baseDirectoryTreeNode.treeItemDirectory;

            //Local copy necessary for lambda functions!
            Button localSender = (Button) sender;

            // The `as` cast yields null for a button without a MethodInfo tag; the lambda then
            // dereferences it anyway.
            var mInfo = localSender.Tag as MethodInfo ;

            // The delay invoker passes its delayed-operations object as the single argument. The
            // hook's return value is cast to IActionResult, and the cast to CTV4BaseDatabase
            // throws for any other database implementation.
            object? invokeResult = ((CTV4BaseDatabase) m_database!).
                delayMethodInvoker.invokeActionMethod(l_delayedOperations => (IActionResult) 
                    mInfo!.Invoke(treeItemDirectory, new object[] { l_delayedOperations })!);

            // A null result means nothing is shown; any other result is shown as its ToString
            // text.
            if (invokeResult!=null)
            {
                CMessageBox.Show("Ergebnis:" + invokeResult.ToString()!);
            }
        }

        /// <summary>
        /// Triggered by a binding data transfer: pushes pending host events, then redraws the panel
        /// so all fields match.
        /// </summary>
        private void fireEvents(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            m_applicationRemoteControl!.fireEvents();
            updateInfo();
        }

        private void m_ctrlVirtualLinkedDirectoryButton_Click(object sender, RoutedEventArgs e)
        {
            // Reads the current directory again rather than DataContext, so it acts on whatever
            // the host shows now.
            IBaseTreeNode? baseDirectoryTreeNode = m_applicationRemoteControl!.currentDirectory;

            if (baseDirectoryTreeNode == null)
                return;

            if (baseDirectoryTreeNode is CVirtualLinkedDirectoryTreeNode)
            {
                ITV4DirectoryTreeNode linkedTreeNode=
                    ((CVirtualLinkedDirectoryTreeNode) baseDirectoryTreeNode).linkedTreeNode;
                // Navigates the host to the link target; the resulting directory change refreshes
                // this panel through its event handler.
                m_applicationRemoteControl.openDirectory(linkedTreeNode);
            }
        }

        /// <summary>
        /// Returns without change before any node is bound. When the resolve box is checked the
        /// flag is RESOLVE_H_PATCH_ONLY, otherwise NONE. Each dependent parameter is shown as its
        /// decimal ID, the ID as eight lowercase hex digits, and its name, so ID 255 named "x"
        /// becomes "255(0x000000ff):x". A null selection in the source combo throws on ToString.
        /// </summary>
        private void updateDepList()
        {
            if (!(this.DataContext is IBaseTreeNode baseTreeNode))
                return;

            IBaseDirectory treeItemDirectory = baseTreeNode.treeItemDirectory;

            TDependencyResolveFlags flags = TDependencyResolveFlags.NONE;

            if (m_ctrlResolveAllCheckBox.IsChecked==true)
                flags = TDependencyResolveFlags.RESOLVE_H_PATCH_ONLY;

            m_ctrlDirectDependentParameters.ItemsSource =
                treeItemDirectory.
                    getDependentParameters(m_ctrlDepSourceCombobox.SelectedItem.ToString()!, flags).
                    Select(p => p.id.ToString() + "(0x" + p.id.ToString("x8") + "):" + p.name);
        }

        /// <summary>
        /// Like updateDepList, but asks the current tree table for dependencies of the node's tree
        /// ID rather than asking the directory.
        /// </summary>
        private void updateTreeDepList()
        {
            if (!(this.DataContext is IBaseTreeNode baseTreeNode))
                return;

            TDependencyResolveFlags flags = TDependencyResolveFlags.NONE;

            if (m_ctrlTreeResolveAllCheckBox.IsChecked==true)
                flags = TDependencyResolveFlags.RESOLVE_H_PATCH_ONLY;

            m_ctrlTreeDirectDependentParameters.ItemsSource =
                m_database!.
                    currentTreeTable.
                    getDependentParameters(m_ctrlTreeDepSourceCombobox.SelectedItem.ToString()!, baseTreeNode.id, flags).
                    Select(p => p.id.ToString() + "(0x" + p.id.ToString("x8") + "):" + p.name);
        }

        /// <summary>
        /// Changing the dependency source reloads only the directory list.
        /// </summary>
        private void m_ctrlDepSourceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateDepList();
        }

        /// <summary>
        /// Changing the tree source reloads only the tree list.
        /// </summary>
        private void m_ctrlTreeDepSourceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateTreeDepList();
        }

        /// <summary>
        /// Toggling the tree resolve flag reloads the tree list with the new flag.
        /// </summary>
        private void m_ctrlTreeResolveAllCheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            updateTreeDepList();
        }

        /// <summary>
        /// Toggling the resolve flag reloads the directory list with the new flag.
        /// </summary>
        private void m_ctrlResolveAllCheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            updateDepList();
        }
    }
}
