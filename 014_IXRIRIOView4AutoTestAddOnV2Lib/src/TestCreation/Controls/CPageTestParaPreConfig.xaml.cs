/*
 * Backs a WPF page that lists the configuration parameters of one test instruction and lets the
 * user edit their values. ApplyData fills the list view from the instruction's configuration
 * parameter list and pairs each parameter with its node from the database's current tree table.
 * Drag, drop and Delete handlers change the list view and that same list together through
 * base-class helpers. Value cells are text boxes, whose text is written into the entry, or combo
 * boxes filled from the parameter's linked table plus a trailing raw-value item that opens an edit
 * dialog. ApplyData must run before any handler that reads the test instruction or the base
 * database.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Controls;
using System;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Events;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// CPageTestParaPreConfig.xaml.cs
    /// Code behind Datei für XAML UI des CPageTestPreConfig
    /// Diese Seite dient zum Vorkonfigurieren von Testparmetern aus der Baumstruktur und dem Editieren von Werten
    /// </summary>
    public partial class CPageTestParaPreConfig : CPageBase
    {
        /// <summary>
        /// Test instruction whose OListConfigureParam feeds the list view. It stays null until
        /// ApplyData runs. The Delete, drop and add-tree-node handlers read its list without a null
        /// check.
        /// </summary>
        private ITestInstruction m_testInstruction;

        public CPageTestParaPreConfig()
        {
            // Logs the construction time as hours.minutes.seconds.milliseconds. It can be compared
            // with the Loaded and Unloaded traces below.
            Trace.WriteLine("CPageTestParaPreConfig - Konstruktor: " + System.DateTime.Now.ToString("HH.mm.ss.fff"));
            InitializeComponent();
        }

        /// <summary>
        /// reinigt alle UI Elemente
        /// </summary>
        /// <param name="a_inst"></param>
        /// <remarks>CPageTestParaPreConfig</remarks>
        public override void CleanUp(IEventsAutoTestAddOnV2 a_inst)
        {
            // Empties the configuration list view through the base helper before the base cleanup
            // runs.
            ClearItems(m_ctrlConfigurationListView);
            base.CleanUp(a_inst);
        }

        /// <summary>
        /// Setzt das Control und das Database Objekt und füllt das Control mit Daten
        /// </summary>
        /// <param name="a_database">Datenbank</param>
        /// <param name="a_data">Daten (Liste der ConfigurationParameterItems)</param>
        /// <returns>Erfolg?</returns>
        /// <remarks>CPageTestParaPreConfig</remarks>
        public override bool ApplyData(IBaseDatabase a_database, object a_data)
        {
            // The base call runs first, so m_base_database is set before the combo and drag
            // handlers use it.
            base.ApplyData(a_database, a_data);
            try
            {
                // The 'as' cast yields null for any other data type. The next line then throws,
                // the catch swallows the exception, and the method returns false.
                m_testInstruction = (a_data as TestData.ITestInstruction);
                // Entries are added in list order. If an exception occurs partway through, the
                // entries added so far stay in the view.
                foreach (CConfigurationParameterItem l_configuratioParameter in m_testInstruction.OListConfigureParam)
                {
                    IBaseTreeNode l_node = null;
                    // A tree id that is missing from the current tree leaves the node null. The
                    // entry is still added, so the user sees the parameter and
                    // CalcInvalidTreeNodes can report it.
                    if (a_database.currentTreeTable.nodeDictionary.ContainsKey(l_configuratioParameter.treeId))
                    {
                        l_node = a_database.currentTreeTable.nodeDictionary[l_configuratioParameter.treeId];
                    }
                    m_ctrlConfigurationListView.Items.Add(new CConfigurationListViewEntry(l_node, l_configuratioParameter));
                }
                return true;
            }
            catch (Exception)
            { }
            return (false);
        }

        /// <summary>
        /// Berechnet die ungültigen Treenodes indem sie prüft, ob der Knoten im currentTreevorhanden ist.
        /// </summary>
        /// <returns>Liste aller ungültigen TreeNodes</returns>
        public override List<int> CalcInvalidTreeNodes()
        {
            // Collects the itemId of every entry whose tree node the entry reports as invalid. If
            // no entry is invalid, the result is an empty list.
            List<int> l_invalidTreeNodes = new List<int>();
            foreach (CConfigurationListViewEntry l_configEntry in m_ctrlConfigurationListView.Items)
            {
                if (!l_configEntry.isTreeNodeValid)
                {
                    l_invalidTreeNodes.Add(l_configEntry.parameter.itemId);
                }
            }
            return l_invalidTreeNodes;
        }

        /// <summary>
        /// ehemals CPageHeader => CPageTestParaPreConfig [OK]
        /// </summary>
        protected override IAutoTestAddOnParameter CreateOneParameterFrom(CAutoTestAddOnBaseListViewEntry a_item)
        {
            // Stays null, and null is returned, when the item is null, is not an
            // IAutoTestAddOnListViewEntry, or has no tree node.
            CConfigurationParameterItem l_configParameter = null;
            if ((a_item != null) && (a_item is IAutoTestAddOnListViewEntry))
            {
                IAutoTestAddOnListViewEntry l_configListViewEntry = (IAutoTestAddOnListViewEntry)a_item;
                if (l_configListViewEntry.treeNode != null)
                {
                    // Configuration entries take their item and tree ids from their base parameter
                    // and use the entry's own name. Any other entry takes its ids and name from
                    // the tree node and the node's parameter.
                    if (l_configListViewEntry is CConfigurationListViewEntry)
                    {
                        CAutoTestBasisParameter basisParameter = ((CConfigurationListViewEntry)l_configListViewEntry).GetBaseParameter;
                        // The test instruction comes from the dragged item's base parameter, and
                        // a_item.id is used as the new parameter's id in both branches.
                        l_configParameter = new CConfigurationParameterItem(a_item.baseParameter.TestInstruction, a_item.id,
                                                                           basisParameter.itemId, basisParameter.treeId,
                                                                           ((CConfigurationListViewEntry)l_configListViewEntry).name);
                    }
                    else
                    {
                        l_configParameter = new CConfigurationParameterItem(a_item.baseParameter.TestInstruction, a_item.id,
                                                                           l_configListViewEntry.treeNode.treeItemParameter.id,
                                                                           l_configListViewEntry.treeNode.id,
                                                                           l_configListViewEntry.treeNode.treeItemParameter.name);
                    }
                }
            }
            return l_configParameter;
        }

        /// <summary>
        /// DoCheckNodes: Prüft ob Node(s) zulässig ist -> Parameter !
        /// ehemals CPageHeader => CPageTestParaPreConfig [OK]
        /// </summary>
        protected override bool DoCheckNodes(object a_listNodes)
        {
            // Stays false for null input and for any object that is neither of the two list types
            // below, so such drops are refused.
            bool l_processNodes = false;
            if (a_listNodes != null)
            {
                // Tree-node lists come from the tree view. A single directory node that maps to a
                // drag-drop folder id is accepted as a whole; otherwise every node must be a
                // parameter.
                if (a_listNodes is List<IBaseTreeNode>)
                {
                    // Liste von IBaseTreeNode<-- 
                    if (!string.IsNullOrEmpty(GetSpecialParameter(a_listNodes)))
                    {
                        l_processNodes = true;
                    }
                    else
                    {
                        //Prüft auf gleiche TreeItemTypes
                        foreach (IBaseTreeNode l_node in (List<IBaseTreeNode>)a_listNodes)
                        {
                            // One non-parameter node rejects the whole list. For example,
                            // [parameter, directory] gives no special parameter because the count
                            // is 2, and then fails here on the directory. An empty list passes and
                            // returns true.
                            if (l_node.treeItemType != TTreeItemTypes.cParameter)
                            {
                                return false;
                            }
                        }
                        l_processNodes = true;
                    }
                }
                else if (a_listNodes is List<CAutoTestAddOnBaseListViewEntry>)
                {
                    // Liste von CAutoTestAddOnBaseListViewEntry <--
                    foreach (CAutoTestAddOnBaseListViewEntry l_item in (List<CAutoTestAddOnBaseListViewEntry>)a_listNodes)
                    {
                        // Prüfen, ob Treenode im CurrentNode-Dictionary von der aktuellen Dataset enthalten ist.
                        IBaseTreeNode l_node = m_base_database.currentTreeTable.nodeDictionary.GetValueOrDefault(l_item.baseParameter.treeId);
                        // GetValueOrDefault returns null for an unknown tree id, so a stale entry
                        // fails here instead of throwing.
                        if ((l_node == null) || (l_node.treeItemType != TTreeItemTypes.cParameter))
                        {
                            return false;
                        }
                    }
                    l_processNodes = true;
                }
            }
            return (l_processNodes);
        }

        /// <summary>
        /// Original / fremblatt => CPageHeader / CPageReportHeader
        /// </summary>
        /// <param name="a_listNodes"></param>
        /// <returns></returns>
        protected override string GetSpecialParameter(object a_listNodes)
        {
            List<IBaseTreeNode> l_listTreeNode = (a_listNodes as List<IBaseTreeNode>);
            // Only a list holding exactly one directory node qualifies. Any other list returns
            // null.
            if ((l_listTreeNode != null) && (l_listTreeNode.Count == 1) && (l_listTreeNode[0].treeItemType == TTreeItemTypes.cDirectory))
            {
                // The direct cast requires that directory nodes in this tree are
                // CTV4DirectoryTreeNode instances.
                CTV4DirectoryTreeNode l_directoryTreeNode = (CTV4DirectoryTreeNode)l_listTreeNode[0];
                // Looks up the drag-drop folder settings for the current database module. The true
                // argument is passed to the base-class getter.
                CDragDropFolderManager.CModule l_dragdropModule = GetDragDropFolderManager(true).GetReferenceOfCurrentModul(m_base_database.moduleName);
                if (l_dragdropModule != null)
                {
                    // Maps the directory id to a parameter string. An empty or null result falls
                    // through to the null return, so the caller treats the node as an ordinary
                    // one.
                    string l_parameter = l_dragdropModule.GetDirectoryId(l_directoryTreeNode.directoryID);
                    if (!(string.IsNullOrEmpty(l_parameter)))
                    {
                        return (l_parameter);
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// // HandleAddTreeNodes => Testpara / Report (CPageHeader/CPageReportHeader) => Hier Testpara
        /// </summary>
        /// <param name="a_ParaTyp"></param>
        /// <param name="a_listTreeNode"></param>
        protected override void HandleAddTreeNodes(EAutoTestAddonParameterType a_ParaTyp, List<IBaseTreeNode> a_listTreeNode) 
        {
            // Only configuration parameters are inserted into this page's list view and
            // instruction list. Other parameter types are ignored.
            switch (a_ParaTyp)
            {
                case EAutoTestAddonParameterType.ConfigurationParameter:
                    InsertTreeNodeList(m_ctrlConfigurationListView, m_testInstruction.OListConfigureParam, a_ParaTyp, a_listTreeNode, false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// UpdateLanguageListView => hier Testparameter / Report
        /// </summary>
        protected override void UpdateLanguageListView()
        {
            // Both guards are needed because the language can change before ApplyData has set the
            // instruction or its list.
            if (m_testInstruction != null)
            {
                if (m_testInstruction.OListConfigureParam != null)
                {
                    UpdateTranslateListView(m_ctrlConfigurationListView, m_testInstruction.OListConfigureParam, EAutoTestAddonParameterType.ConfigurationParameter);
                }
            }
        }

        /// <summary>
        /// ClearItem => hier Testparameter
        /// </summary>
        /// <param name="a_ListViewEntry"></param>
        protected override void ClearItem(CAutoTestAddOnBaseListViewEntry a_ListViewEntry)
        {
            // Each entry is disposed before the base removes it. The cast means every entry passed
            // here must implement IDisposable, or an InvalidCastException is thrown.
            if (a_ListViewEntry != null)
            {
                ((IDisposable)a_ListViewEntry).Dispose();
            }
            base.ClearItem(a_ListViewEntry);
        }

        // Raises the CPageBase.Loaded event when a System.Windows.FrameworkElement has been constructed and added to the object tree.
        private void CPageBase_Loaded(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("CPageTestParaPreConfig - Loaded: " + System.DateTime.Now.ToString("HH.mm.ss.fff"));
        }

        // Raises the CPageBase.Unloaded event when this System.Windows.FrameworkElement is no longer connected to a main object tree.
        private void CPageBase_Unloaded(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("CPageTestParaPreConfig - Unloaded: " + System.DateTime.Now.ToString("HH.mm.ss.fff"));
        }

        /// <summary>
        /// Tritt ein, sobald die Werteliste des Combobox-Elements initialisiert wurde (nicht gefüllt/geladen, nicht ausgewählt, nicht angeklickt).
        /// (Quelle: https://learn.microsoft.com/de-de/dotnet/api/system.windows.controls.combobox.initialized?view=windowsdesktop-8.0)
        /// Inhalt: https://www.dotnetperls.com/combobox-wpf
        /// </summary>
        /// <param name="a_sender">XAML-Schablone für diese ComboBox: cell2 der Config-ListView</param>
        /// <param name="a_eventArgs"></param>
        /// <remarks>CPageTestParaPreConfig</remarks>
        private void ComboBox_Initialized(object a_sender, EventArgs a_eventArgs)
        {
            ComboBox l_comboBox = a_sender as ComboBox;
            // The combo box's Tag carries its row's list view entry. Storing the combo box back on
            // the entry links the row data to this control.
            IAutoTestAddOnListViewEntry l_entry = l_comboBox.Tag as IAutoTestAddOnListViewEntry;
            l_entry.frameworkElement = l_comboBox;
            // A missing tree node or a non-combo parameter gives null. The combo box then stays
            // empty and no SelectionChanged handler is attached.
            CComboParameter l_comboParameter = m_base_database.currentTreeTable.nodeDictionary.GetValueOrDefault(l_entry.parameter.treeId)?.treeItemParameter as CComboParameter;
            if (l_comboParameter == null)
            {
                return;
            }
            IBaseUserTable l_table = l_comboParameter.getLinkedTable();
            if (l_table == null)
            {
                return;
            }
            // Speicherung aller Werte / Inhalte (.index, .name) in Liste
            string[] l_nameRanges = l_table.getCurrentNameColumn(l_comboParameter.id,
                                                                 l_comboParameter.getValueColumn(),
                                                                 l_comboParameter.getNameColumn(),
                                                                 l_comboParameter.rangeString);
            int[] l_iconIDs = l_table.getAllIcons(l_comboParameter.id);

            // Mit Items füllen
            for (int l_iCounter = 0; l_iCounter < l_nameRanges.Length; ++l_iCounter)
            {
                if (!string.IsNullOrEmpty(l_nameRanges[l_iCounter]))
                {
                    // The item's index holds the table value as a string, and that string is what
                    // later becomes the entry's raw value.
                    CComboBoxItem l_comboBoxItem = new CComboBoxItem()
                    {
                        index = l_table.getValueForIndex(l_comboParameter.id,
                                                         l_comboParameter.getValueColumn(), l_iCounter).ToString(),
                        name = l_nameRanges[l_iCounter]
                    };
                    // The icon array is indexed by the same counter, so when it is present it must
                    // be at least as long as the name array.
                    if ((l_iconIDs != null) && l_iconIDs[l_iCounter] >= 0)
                    {
                        string l_iconPath = m_base_database.currentMainTable.getIconFilename(l_iconIDs[l_iCounter]);
                    }
                    l_comboBox.Items.Add(l_comboBoxItem);
                }
            }
            // The last item always holds the entry's current raw value. This lets a value that is
            // not in the table still be shown and edited.
            l_comboBox.Items.Add(new CComboBoxItem() { index = l_entry.rawValue, name = "RawValue: " + l_entry.rawValue });
            // The matching item is selected before the handler is attached, so this initial
            // selection neither writes the raw value nor opens the dialog.
            SelectComboBoxItemByValue(l_comboBox, l_entry.rawValue);
            // füge EventHandler nach dem Umgang mit ComboBoxItems an, um nur Interaktionen auf geöffneten CAutotestaddon zu betrachten
            l_comboBox.SelectionChanged += new SelectionChangedEventHandler(ComboBox_SelectionChanged);
        }

        /// <summary>
        /// Tritt ein, sobald ein anderes Combobox-Objekt ausgewählt wird oder eines Ausgewählt wird, was nicht vorhanden ist.
        /// </summary>
        /// <remarks>CPageTestParaPreConfig</remarks>
        /// <param name="a_sender">XAML-Schablone für diese ComboBox</param>
        /// <param name="a_selectionChangedEventArgs"></param>
        private void ComboBox_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
        {
            // The casts assume the sender is a combo box built by ComboBox_Initialized, with a
            // list view entry in its Tag.
            ComboBox l_comboBox = (ComboBox)a_sender;
            IAutoTestAddOnListViewEntry l_entry = (IAutoTestAddOnListViewEntry)l_comboBox.Tag;
            // Starts as the trailing raw-value item. When a table value is chosen, this item's
            // label is rewritten below to show the new raw value.
            var l_comboBoxItem = (CComboBoxItem)l_comboBox.Items[l_comboBox.Items.Count - 1];
            CComboParameter l_comboParameter = l_entry.treeNode.treeItemParameter as CComboParameter;
            // The return comes before the linked table is read, so an empty selection causes no
            // table access and no change to the raw value.
            if (l_comboBox.SelectedItem == null)
            {// Bei ComboBox-Inhalteerneuerung könnte der davorige (noch aktive) Eintrag deaktiviert sein.
                return;
            }
            // The name list is re-read so that the selected combo position can be translated into
            // a table position, since ComboBox_Initialized skipped the empty names.
            string[] l_nameRanges = l_comboParameter.getLinkedTable().getCurrentNameColumn(l_comboParameter.id,
                                                             l_comboParameter.getValueColumn(),
                                                             l_comboParameter.getNameColumn(),
                                                             l_comboParameter.rangeString);


            double l_selectedValue = double.NaN;
            int l_tableIndex = CPageTestParaStart.GetLinkedTableIndex(l_nameRanges, l_comboBox.SelectedIndex);
            // An item past the table names, such as the trailing raw-value item, leaves the value
            // NaN and takes the raw-value path.
            if (l_tableIndex >= 0)
            {
                l_selectedValue = l_comboParameter.getLinkedTable().getValueForIndex(l_comboParameter.id,
                            l_comboParameter.getValueColumn(), l_tableIndex);
            }
            if (double.IsNaN(l_selectedValue))
            {// nicht in Index vorhanden
                // On the raw-value path, the item that is actually selected is the one that gets
                // edited.
                l_comboBoxItem = l_comboBox.SelectedItem as CComboBoxItem;
                // Prüfung auf Option Hinzufügen ggf. Editdialog anzeigen
                if (a_selectionChangedEventArgs.RemovedItems.Count > 0)
                {
                    CEditStringDialog l_editDialog = new CEditStringDialog
                    {
                        Title = "Bearbeitungsdialog",
                        stringValue = l_comboBoxItem.index,
                        Owner = Application.Current.MainWindow
                    };

                    // ShowDialog returns true only on confirmation. On cancel, the item keeps its
                    // old index, and that index is still written to the raw value below.
                    if (l_editDialog.ShowDialog() == true)
                    {
                        l_comboBoxItem.index = l_editDialog.stringValue;
                        l_comboBoxItem.name = "RawValue: " + l_editDialog.stringValue;
                    }
                }
                l_entry.rawValue = l_comboBoxItem.index;
            }
            else
            {
                // A table row was chosen, so its value, converted to a string, becomes the entry's
                // raw value.
                l_entry.rawValue = l_comboParameter.getLinkedTable().getValueForIndex(l_comboParameter.id,
                            l_comboParameter.getValueColumn(), l_tableIndex).ToString();
            }
            l_comboBoxItem.name = "RawValue: " + l_entry.rawValue;
            // Refresh redraws the items so the changed RawValue label appears in the list.
            l_comboBox.Items.Refresh();
            // Marks the routed event as handled for handlers further along its route, such as
            // those on the enclosing list view.
            a_selectionChangedEventArgs.Handled = true;
        }

        /// <summary>
        /// Tritt ein, sobald (letztes) Comboboxelement ausgewählt wird
        /// </summary>
        /// <remarks>CPageTestParaPreConfig</remarks>
        /// <param name="a_sender">XAML-Schablone für diese CComboBoxItem</param>
        /// <param name="a_mouseButtonEventArgs"></param>
        private void ComboBoxItem_PreviewMouseDown(object a_sender, MouseButtonEventArgs a_mouseButtonEventArgs)
        {
            // Clicking the item that is already selected does not raise SelectionChanged. This
            // handler covers that case so the raw value can be edited again.
            var l_currentCB = (ComboBoxItem)a_sender;
            CComboBoxItem l_currentItem = (CComboBoxItem)l_currentCB.Content;
            ComboBox l_comboBox = ItemsControl.ItemsControlFromItemContainer(l_currentCB) as ComboBox;
            IAutoTestAddOnListViewEntry l_entry = (IAutoTestAddOnListViewEntry)l_comboBox.Tag;
            CComboParameter l_comboParameter = l_entry.treeNode.treeItemParameter as CComboParameter;
            string[] l_nameRanges = l_comboParameter.getLinkedTable().getCurrentNameColumn(l_comboParameter.id,
                                                             l_comboParameter.getValueColumn(),
                                                             l_comboParameter.getNameColumn(),
                                                             l_comboParameter.rangeString);
            // Uses the current selection, not the clicked item, to decide whether the selection
            // lies outside the table values.
            int l_tableIndex = CPageTestParaStart.GetLinkedTableIndex(l_nameRanges, l_comboBox.SelectedIndex);
            double l_selectedValue = (l_tableIndex >= 0) ? l_comboParameter.getLinkedTable().getValueForIndex(l_comboParameter.id,
                                l_comboParameter.getValueColumn(), l_tableIndex) : double.NaN;
            // The dialog opens only when the clicked item is the selected one and that selection
            // has no table value, which in practice is the trailing raw-value item.
            if ((l_currentItem == l_comboBox.SelectedItem) && double.IsNaN(l_selectedValue))
            {
                CEditStringDialog l_editDialog = new CEditStringDialog
                {
                    Title = "Bearbeitungsdialog",
                    stringValue = l_currentItem.index,
                    Owner = Application.Current.MainWindow
                };

                if (l_editDialog.ShowDialog() == true)
                {
                    l_currentItem.index = l_editDialog.stringValue;
                    l_currentItem.name = "RawValue: " + l_editDialog.stringValue;
                    // Unlike SelectionChanged, the raw value changes here only when the dialog is
                    // confirmed.
                    l_entry.rawValue = l_currentItem.index;
                    l_comboBox.Items.Refresh();
                }
            }
        }

        #region ConfigurationParameter (Auflösung der Editier und Removeregeln für dieses spezielle Control)
        /// <summary>
        /// Event bei Druck auf eine Taste im TestConfigurationParameter ListView
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_keyEventArgs"></param>
        /// <remarks>CPageTestParaPreConfig</remarks>
        private void ListViewItem_KeyDown(object a_sender, KeyEventArgs a_keyEventArgs)
        {
            // A null sender is ignored before the key is inspected.
            if (a_sender == null) return;
            switch (a_keyEventArgs.Key)
            {
                case Key.Delete:
                       // Delete removes the selected rows from the list view and their parameters
                       // from the instruction's configuration list through the base helper.
                       removeSelectedItemListView(m_ctrlConfigurationListView, m_testInstruction.OListConfigureParam,
                                                 EAutoTestAddonParameterType.ConfigurationParameter);
                    break;
                // Standard
                default:
                    break;
            }
        }

        private void ListViewItem_PreviewMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_mouseButtonEventArgs)
        {
            // Records where the press happened, relative to the enclosing list view, and which
            // list view it was. The base drag code reads these fields when the mouse moves.
            var l_listViewItem = (ListViewItem)a_sender;
            var l_listView = ItemsControl.ItemsControlFromItemContainer(l_listViewItem) as ListView;
            m_dragStartPoint = a_mouseButtonEventArgs.GetPosition(l_listView);
            m_dragStartListView = l_listView;
        }
        /// <summary>
        /// Callback Event, wenn PreviewMouseUp auf dem Test ConfigurationParameter ListView stattfindet.
        /// </summary>
        /// <param name="sender">Absender</param>
        /// <param name="e">EventArgs</param>
        /// <remarks>ListView_PreviewMouseUp<br/>CPageTestParaPreConfig</remarks>
        private void ListView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the button clears the drag origin and the handled flag, so the next mouse
            // move starts no drag until a new press is recorded.
            m_dragStartListView = null;
            m_IsDragHandled = false;
        }
        #endregion
        #region ConfigurationParameter (Auflösung der Dragregeln für dieses spezielle Control)
        private void ListView_MouseMove(object a_sender, MouseEventArgs a_mouseEventArgs)
        {
            // Marks the event handled when the base helper reports that it handled the move.
            a_mouseEventArgs.Handled = DoMouseMove(a_sender, a_mouseEventArgs);
        }

        private void ListView_DragOver(object a_sender, DragEventArgs a_dragEventArgs)
        {
            a_dragEventArgs.Handled = DoDragOver(a_sender, a_dragEventArgs);
        }

        private void ListView_Drop(object a_sender, DragEventArgs a_dragEventArgs)
        {
            // Dropping on the list view itself passes both the control and the instruction's list,
            // so the view and the data are updated together.
            a_dragEventArgs.Handled = DoDrop(m_ctrlConfigurationListView, m_testInstruction.OListConfigureParam, EAutoTestAddonParameterType.ConfigurationParameter,
                a_sender, a_dragEventArgs, false);
        }

        private void ListViewItem_DragOver(object sender, DragEventArgs e)
        {
            DoDragOverItem(sender, e);
        }

        private void ListViewItem_DragLeave(object sender, DragEventArgs e)
        {
            DoDragLeaveItem(sender, e);
        }

        private void ListViewItem_DragEnter(object sender, DragEventArgs e)
        {
            // Entering a row shows a dark blue insert mark so the user can see where the drop will
            // land.
            DoDragEnterItem(sender, e, Colors.DarkBlue, typeof(CInsertMarkAdorner));
        }

        private void ListViewItem_Drop(object a_sender, DragEventArgs a_dragEventArgs)
        {
            // Dropping onto a row uses the row as the insertion target and updates the same
            // control and list as a list view drop.
            a_dragEventArgs.Handled = DoDropItem(m_ctrlConfigurationListView, m_testInstruction.OListConfigureParam,
                                                     EAutoTestAddonParameterType.ConfigurationParameter, a_sender, a_dragEventArgs);
        }
        #endregion
        #region ConfigurationParameter (Auflösung der TextBox-Events für den TestParaValue)
        /// <summary>
        /// Event bei Änderungen im TextBox
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_textChangedEventArgs"></param>
        private void ValueTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs)
        {
            // The text box's Tag carries the row's entry, and each keystroke writes the text
            // straight into the entry.
            TextBox l_textBox = (TextBox)a_sender;
            IAutoTestAddOnListViewEntry l_configListViewEntry = (IAutoTestAddOnListViewEntry)l_textBox.Tag;
            try
            {
                // If the entry's setter throws on the text, the catch turns the box red. The next
                // accepted text turns it white again.
                l_configListViewEntry.processedValue = l_textBox.Text;
                l_textBox.Background = Brushes.White;
            }
            catch
            {
                l_textBox.Background = Brushes.Red;
            }
        }

        private void ValueTextBox_LostFocus(object a_sender, RoutedEventArgs a_routedEventArgse)
        {
            TextBox l_textBox = (TextBox)a_sender;
            // This cast requires the Tag to be a CConfigurationListViewEntry, which is narrower
            // than the interface used in the TextChanged handler.
            CConfigurationListViewEntry l_configListViewEntry = (CConfigurationListViewEntry)l_textBox.Tag;
            try
            {
                // The value is written again on leaving the box. A rejected value is reported with
                // a message box instead of being shown only as a colour.
                l_configListViewEntry.processedValue = l_textBox.Text;
            }
            catch
            {
                MessageBox.Show("Ungültiger Wert eingegeben, bitte ändern");
            }
        }
        /// <summary>
        /// Event bei Änderungen im TextBox
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_textChangedEventArgs"></param>
        /// <remarks>CrossReferenceValueTextBox_TextChanged<br/>CPageTestParaPreConfig</remarks>
        private void CrossReferenceValueTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs)
        {
            TextBox l_textBox = (TextBox)a_sender;
            CConfigurationListViewEntry l_configListViewEntry = (CConfigurationListViewEntry)l_textBox.Tag;
            try
            {
                // The cross-reference text is written into the entry on each change, and the
                // background marks whether the setter accepted it.
                l_configListViewEntry.crossReferenceParameter = l_textBox.Text;
                l_textBox.Background = Brushes.White;
            }
            catch
            {
                l_textBox.Background = Brushes.Red;
            }
        }

        /// <summary>
        /// Event bei Änderungen im TextBox
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_routedEventArgs"></param>
        /// <remarks>CrossReferenceValueTextBox_LostFocus<br/>CPageTestParaPreConfig</remarks>
        private void CrossReferenceValueTextBox_LostFocus(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            TextBox l_textBox = (TextBox)a_sender;
            CConfigurationListViewEntry l_configListViewEntry = (CConfigurationListViewEntry)l_textBox.Tag;
            try
            {
                // Leaving the cross-reference box repeats the assignment and shows a message box
                // if the setter throws.
                l_configListViewEntry.crossReferenceParameter = l_textBox.Text;
            }
            catch
            {
                MessageBox.Show("Ungültiger Wert eingegeben, bitte ändern");
            }
        }
        #endregion
    }
}
