using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Events;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// @brief Usercontrol to handle the start parameter for a service for the Autotest Addon V2
    /// </summary>
    public partial class CPageTestParaStart : CPageBase
    {
        /// <summary>
        /// private members
        /// </summary>
        private ITestInstruction m_testInstruction = null;

        /// <summary>
        /// call chain: [1.] create instance of CAutoTestAddOnParameter
        /// </summary>
        /// <returns> parameter for start parameters </returns>
        protected override IAutoTestAddOnParameter CreateOneParameterFrom(CAutoTestAddOnBaseListViewEntry a_item)
        {
            IAutoTestAddOnParameter parameter = null;

            if (a_item != null && (a_item is IAutoTestAddOnListViewEntry))
            {
                IAutoTestAddOnListViewEntry itemEntry = (IAutoTestAddOnListViewEntry)a_item;

                // Entries without a tree node produce null, because the parameter ids and name are
                // read from that node.
                if (itemEntry.treeNode != null)
                {
                    parameter = new CStartParameterItem(a_item.baseParameter.TestInstruction, a_item.id, itemEntry.treeNode.treeItemParameter.id, itemEntry.treeNode.id, itemEntry.treeNode.treeItemParameter.name);
                }
            }

            return parameter;
        }

        /// <summary>
        /// call chain: [1.]
        /// </summary>
        /// <returns> parameter for start parameters </returns>
        protected override bool DoCheckNodes(object a_listNodes)
        {
            if (a_listNodes is System.Collections.Generic.List<IBaseTreeNode>)
            {
                System.Collections.Generic.List<IBaseTreeNode> tmpList = (System.Collections.Generic.List<IBaseTreeNode>)a_listNodes;
                string folderID = GetSpecialParameter(a_listNodes);

                if (!String.IsNullOrEmpty(folderID))
                {
                    // A directory that resolves to a reference folder is accepted whatever else
                    // the list holds.
                    return true;
                }
                else if (tmpList.Count == 1 && ((tmpList[0].treeItemType == TTreeItemTypes.cParameter) && (tmpList[0].isItemWriteable)))
                {
                    return true;
                }
            }
            else if (a_listNodes is System.Collections.Generic.List<CAutoTestAddOnBaseListViewEntry>)
            {
                System.Collections.Generic.List<CAutoTestAddOnBaseListViewEntry> tmpList = (System.Collections.Generic.List<CAutoTestAddOnBaseListViewEntry>)a_listNodes;

                // Entries dragged from a list view are checked against the current tree table, so
                // an entry whose tree id is unknown there is rejected.
                if (tmpList.Count == 1)
                {
                    IBaseTreeNode node = m_base_database.currentTreeTable.nodeDictionary.GetValueOrDefault(tmpList[0].baseParameter.treeId);
                    if ((node != null) &&  ((node.treeItemType == TTreeItemTypes.cParameter) && (node.isItemWriteable)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// call chain: [1.]
        /// </summary>
        protected override string GetSpecialParameter(object a_listNodes)
        {
            if (a_listNodes is System.Collections.Generic.List<IBaseTreeNode>)
            {
                System.Collections.Generic.List<IBaseTreeNode> lstItems = (System.Collections.Generic.List<IBaseTreeNode>)a_listNodes;

                // Only a single directory node can map to a reference folder; all other inputs
                // return null.
                if ((lstItems != null) && (lstItems.Count == 1) && (lstItems[0].treeItemType == TTreeItemTypes.cDirectory))
                {
                    CTV4DirectoryTreeNode tmpNode = (CTV4DirectoryTreeNode)lstItems[0];

                    // check, if this directory node is a reference, i.e. data is from another server database and repository
                    CDragDropFolderManager.CModule module = GetDragDropFolderManager(true).GetReferenceOfCurrentModul(m_base_database.moduleName);

                    if (module != null)
                    {
                        string refFolderID = module.GetDirectoryId(tmpNode.directoryID);

                        // An empty referenced folder id counts as no reference.
                        if (!String.IsNullOrEmpty(refFolderID))
                        {
                            return refFolderID;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// call chain: [1.]
        /// </summary>
        protected override void HandleAddTreeNodes(EAutoTestAddonParameterType a_ParaTyp, System.Collections.Generic.List<IBaseTreeNode> a_listTreeNode)
        {
            // This page only holds start parameters, so other parameter types are ignored.
            if (a_ParaTyp == EAutoTestAddonParameterType.StartParameter)
            {
                InsertTreeNodeList(m_ctrlStartListView, m_testInstruction.OListStartParam, a_ParaTyp, a_listTreeNode, true);
            }
        }

        /// <summary>
        /// call chain: [1.]
        /// </summary>
        protected override void UpdateLanguageListView()
        {
            if ((m_testInstruction != null) && (m_testInstruction.OListStartParam != null))
            {
                UpdateTranslateListView(m_ctrlStartListView, m_testInstruction.OListStartParam, EAutoTestAddonParameterType.StartParameter);
            }
        }

        /// <summary>
        /// Restore memmory after clear an item from a ListView
        /// 
        /// call chain: [1.]
        /// </summary>
        /// <param name="a_ListViewEntry"> Listview entry </param>
        protected override void ClearItem(CAutoTestAddOnBaseListViewEntry a_ListViewEntry)
        {
            CAutoTestAddOnBaseListViewEntry ListItem = a_ListViewEntry;

            // The entry is disposed before the base method clears it; a null entry is still passed
            // to the base method.
            if (a_ListViewEntry != null)
                ListItem.Dispose();

            base.ClearItem(a_ListViewEntry);
        }

        /// <summary>
        /// Konstructor
        /// </summary>
        public CPageTestParaStart()
        {
            Trace.WriteLine("CPageTestParaStart - Konstruktor: " + DateTime.Now.ToString("HH.mm.ss.fff"));
            InitializeComponent();
        }

        /// <summary>
        /// Clears the listview entries and cleans up the page
        /// </summary>
        public override void CleanUp(IEventsAutoTestAddOnV2 a_inst)
        {
            ClearItems(m_ctrlStartListView);

            base.CleanUp(a_inst);
        }

        /// <summary>
        /// Applies the data and fills the listview
        /// 
        /// call chain: [1.]
        /// </summary>
        public override bool ApplyData(IBaseDatabase a_database, Object a_data)
        {
            base.ApplyData(a_database, a_data);
            try
            { 
                m_testInstruction = a_data as ITestInstruction;

                // A non-instruction argument leaves m_testInstruction null, which throws here and
                // is caught, so the method returns false after the base data has already been
                // applied.
                foreach (IAutoTestAddOnParameter para in m_testInstruction.OListStartParam)
                {
                    IBaseTreeNode node = null;
                    
                    //Check if the id of the item exists
                    if (a_database.currentTreeTable.nodeDictionary.ContainsKey(para.treeId))
                        node = a_database.currentTreeTable.nodeDictionary[para.treeId];

                    //Add listentry even if the id is not correct, otherwise the item gets lost
                    m_ctrlStartListView.Items.Add(new CStartListViewEntry(node, (CStartParameterItem)para));
                }

                return true;
            }
            catch (Exception)
            {
            }
            
            return false;
        }

        /// <summary>
        /// Checks if the tree node is valid or invalid (wrong reference on other database)
        /// </summary>
        /// <returns></returns>
        public override System.Collections.Generic.List<int> CalcInvalidTreeNodes()
        {
            System.Collections.Generic.List<int> listInvalidNodes = new System.Collections.Generic.List<int>();

            foreach (CStartListViewEntry item in m_ctrlStartListView.Items)
            {
                if (item.isTreeNodeValid == false)
                {
                    listInvalidNodes.Add(item.parameter.itemId);
                }
            }
            return listInvalidNodes;
        }
        /// <summary>
        /// Is called when the object gets initialized
        /// 
        /// call chain: [1.]
        /// </summary>
        private void CPageBase_Loaded(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("CPageTestParaStart - Loaded: " + DateTime.Now.ToString("HH.mm.ss.fff"));
        }

        /// <summary>
        /// Displays a debug output when the context ends
        /// </summary>
        private void CPageBase_Unloaded(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("CPageTestParaStart - Unloaded: " + DateTime.Now.ToString("HH.mm.ss.fff"));
        }

        /// <summary>
        /// Is called when the object should gets initialized
        /// </summary>
        private void ComboBox_Initialized(object a_sender, EventArgs a_eventArgs)
        {
            ComboBox cmbBox = a_sender as ComboBox;
            IAutoTestAddOnListViewEntry itemEntry = cmbBox.Tag as IAutoTestAddOnListViewEntry;


            //Backup frameworkElement
            itemEntry.frameworkElement = cmbBox;

            //Get the corresponding parameter
            CComboParameter parameter = m_base_database.currentTreeTable.nodeDictionary.GetValueOrDefault(itemEntry.parameter.treeId)?.treeItemParameter as CComboParameter;
            // Without a combo parameter or linked table the combobox stays empty, so entries whose
            // tree id is missing from the current tree still load.
            if (parameter == null)
                return;

            //Get the corresponding linked table
            IBaseUserTable linkedTable = parameter.getLinkedTable();
            if (linkedTable == null)
                return;

            //Get the columns from the linked table (states of the parameter)
            string[] names = linkedTable.getCurrentNameColumn(parameter.id, parameter.getValueColumn(), parameter.getNameColumn(), parameter.rangeString);
            int[] iconIndexes = linkedTable.getAllIcons(parameter.id);


            //Fill the combobox
            for (int counter = 0; counter < names.Length; counter++)
            {
                // Empty names are skipped, so combobox positions can differ from linked-table
                // indexes once a gap occurs; the value for each item is read here using the table
                // index counter.
                if (!String.IsNullOrEmpty(names[counter]))
                {
                    //Create item
                    CComboBoxItem item = new CComboBoxItem();

                    item.index = linkedTable.getValueForIndex(parameter.id, parameter.getValueColumn(), counter).ToString();
                    item.name = names[counter];


                    //Look up the icon
                    if (iconIndexes != null && iconIndexes[counter] >= 0)
                    {
                        m_base_database.currentMainTable.getIconFilename(iconIndexes[counter]);
                    }


                    //Add item to the combobox
                    cmbBox.Items.Add(item);
                }
            }


            //Add the residual value at the end of the combobox
            CComboBoxItem raw_item = new CComboBoxItem();

            raw_item.index = itemEntry.rawValue;
            raw_item.name = $"RawValue: {itemEntry.rawValue}";


            //Adding the item
            cmbBox.Items.Add(raw_item);



            //Select the correct combobox item of the parameters
            SelectComboBoxItemByValue(cmbBox, itemEntry.rawValue);



            //Now the combobox is completly initialized
            cmbBox.SelectionChanged += this.ComboBox_SelectionChanged;
        }

        /// <summary>
        /// Is called when the selection from a combobox gets changed
        /// </summary>
        private void ComboBox_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
        {
            ComboBox cmbBox = (ComboBox)a_sender;
            IAutoTestAddOnListViewEntry itemEntry = (IAutoTestAddOnListViewEntry)cmbBox.Tag;
            // The residual raw-value entry is always appended last in ComboBox_Initialized, so the
            // final item is taken as the fallback before it is known which item is selected.
            CComboBoxItem residualComboBoxItem = (CComboBoxItem)cmbBox.Items[cmbBox.Items.Count - 1];

            //Get the corresponding parameter
            CComboParameter parameter = itemEntry.treeNode.treeItemParameter as CComboParameter;

            if (cmbBox.SelectedItem == null)
                return;

            //Check if the value can get parsed to a double
            string[] linkedParameter = parameter.getLinkedTable().getCurrentNameColumn(parameter.id, parameter.getValueColumn(), parameter.getNameColumn(), parameter.rangeString);
            double parsedValue = Double.NaN;
            
            int tableIndex = GetLinkedTableIndex(linkedParameter, cmbBox.SelectedIndex);
            if (tableIndex >= 0)
            {
                parsedValue = parameter.getLinkedTable().getValueForIndex(parameter.id, parameter.getValueColumn(), tableIndex);
            }

            //If the value could not be parsed to a double
            if (Double.IsNaN(parsedValue))
            {
                //Get the residualComboBoxItem
                residualComboBoxItem = cmbBox.SelectedItem as CComboBoxItem;

                //Only open it the first time
                if (a_selectionChangedEventArgs.RemovedItems.Count > 0)
                {
                    CEditStringDialog dialog = new CEditStringDialog();

                    //Set window parameters
                    dialog.Title = "Bearbeitungsdialog";
                    dialog.stringValue = residualComboBoxItem.index;
                    dialog.Owner = Application.Current.MainWindow;

                    //Open window
                    if (dialog.ShowDialog() == true)
                    {
                        residualComboBoxItem.index = dialog.stringValue;
                        residualComboBoxItem.name = "RawValue: " + dialog.stringValue;
                    }
                }


                //Set the changed value
                itemEntry.rawValue = residualComboBoxItem.index;
            }
            else
            {
                itemEntry.rawValue = parameter.getLinkedTable().getValueForIndex(parameter.id, parameter.getValueColumn(), tableIndex).ToString();
            }

            //Refreshes the entry in the combobox
            residualComboBoxItem.name = "RawValue: " + itemEntry.rawValue;
            // Refresh is needed because the item objects are changed in place and the combobox
            // would otherwise keep showing the old captions.
            cmbBox.Items.Refresh();

            //Set that event/selection happend
            a_selectionChangedEventArgs.Handled = true;
        }

        /// <summary>
        /// Maps a combobox position to the linked-table index, skipping empty names; -1 if none
        /// </summary>
        internal static int GetLinkedTableIndex(string[] a_names, int a_comboIndex)
        {
            int position = 0;
            for (int counter = 0; counter < a_names.Length; counter++)
            {
                if (!String.IsNullOrEmpty(a_names[counter]))
                {
                    if (position == a_comboIndex)
                        return counter;
                    position++;
                }
            }
            return -1;
        }

        /// <summary>
        /// Is called when a combobox item is clicked
        /// </summary>
        private void ComboBoxItem_PreviewMouseDown(object a_sender, MouseButtonEventArgs a_mouseButtonEventArgs)
        {
            ComboBoxItem comboBoxItem = (ComboBoxItem)a_sender;
            CComboBoxItem item = (CComboBoxItem)comboBoxItem.Content;
            ComboBox cmbBox = ItemsControl.ItemsControlFromItemContainer(comboBoxItem) as ComboBox;
            IAutoTestAddOnListViewEntry itemEntry = (IAutoTestAddOnListViewEntry)cmbBox.Tag;


            //Get the corresponding parameter
            CComboParameter parameter = itemEntry.treeNode.treeItemParameter as CComboParameter;

            //Only open the dialog, if the it's the RawValue item (Last item)
            string[] linkedNames = parameter.getLinkedTable().getCurrentNameColumn(parameter.id, parameter.getValueColumn(), parameter.getNameColumn(), parameter.rangeString);
            int tableIndex = GetLinkedTableIndex(linkedNames, cmbBox.SelectedIndex);
            double parsedValue = (tableIndex >= 0) ? parameter.getLinkedTable().getValueForIndex(parameter.id, parameter.getValueColumn(), tableIndex) : Double.NaN;

            // The dialog opens only when the clicked item is already the selected one and it has
            // no numeric value, so clicking the selected raw entry again lets it be re-edited;
            // picking a new item is left to SelectionChanged.
            if (((item == (CComboBoxItem)cmbBox.SelectedItem) && (Double.IsNaN(parsedValue))))
            {
                CEditStringDialog dialog = new CEditStringDialog();

                //Set window parameters
                dialog.Title = "Bearbeitungsdialog";
                dialog.stringValue = item.index;
                dialog.Owner = Application.Current.MainWindow;

                //Open window
                if (dialog.ShowDialog() == true)
                {
                    item.index = dialog.stringValue;
                    item.name = "RawValue: " + dialog.stringValue;

                    //Set the changed value
                    itemEntry.rawValue = item.index;

                    //Refreshes the entry in the combobox
                    cmbBox.Items.Refresh();
                }
            }
        }

        /// <summary>
        /// Is called when one item of the listview gets deleted
        /// call chain: [1.] KeyDown
        /// </summary>
        private void ListViewItem_KeyDown(object a_sender, KeyEventArgs a_keyEventArgs)
        {
            if (a_sender == null)
            {
                return;
            }

            // Delete removes the selected entries from both the list view and the instruction's
            // start parameter list so the two stay in step.
            if (a_keyEventArgs.Key == Key.Delete)
            {
                removeSelectedItemListView(m_ctrlStartListView, m_testInstruction.OListStartParam, EAutoTestAddonParameterType.StartParameter);
            }
        }

        /// <summary>
        /// Is called when the left mouse button is pressed on an item of the listview
        /// call chain: [1.] PreviewMouseLeftButtonDown
        /// </summary>
        private void ListViewItem_PreviewMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_mouseButtonEventArgs)
        {
            ListViewItem item = (ListViewItem)a_sender;
            ListView ownerListView = ItemsControl.ItemsControlFromItemContainer(item) as ListView;

            // evaluate start position of the potential drag operation
            m_dragStartPoint = a_mouseButtonEventArgs.GetPosition(ownerListView);
            m_dragStartListView = ownerListView;
        }

        /// <summary>
        /// Is called when the left mouse button is up
        /// </summary>
        private void ListView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the button ends any potential drag, so the next move without a fresh press
            // does not start one.
            m_dragStartListView = null;
            m_IsDragHandled = false;
        }

        /// <summary>
        /// Is called when the mouse of the ListView is moving
        /// 
        /// call chain: [1.] MouseMove
        /// </summary>
        private void ListView_MouseMove(object a_sender, MouseEventArgs a_mouseEventArgs)
        {
           a_mouseEventArgs.Handled = DoMouseMove (a_sender, a_mouseEventArgs);
        }

        /// <summary>
        /// Is called when an item is dragged over the listview
        /// 
        /// call chain: [1.] DragOver
        /// </summary>
        private void ListView_DragOver(object a_sender, DragEventArgs a_dragEventArgs)
        {
            a_dragEventArgs.Effects = DragDropEffects.None;
            
            // The outcome of the drag-over is set by DoDragOver; the effect is first reset to None
            // so the drop is refused unless that call allows it.
            var lvListView = FindAnchestor<ListView>((DependencyObject)a_dragEventArgs.OriginalSource, null);

            if (lvListView != null)
            {
                lvListView.Items.Count.ToString();
            }

            a_dragEventArgs.Handled = DoDragOver(a_sender, a_dragEventArgs);
        }

        /// <summary>
        /// Is called when an item is dropped on the ListView
        ///
        /// call chain: [1.] Drop
        /// </summary>
        private void ListView_Drop(object a_sender, DragEventArgs a_dragEventArgs)
        {
            // The drop inserts into the same list view and start parameter list that Delete
            // removes from.
            a_dragEventArgs.Handled = DoDrop(m_ctrlStartListView, m_testInstruction.OListStartParam, EAutoTestAddonParameterType.StartParameter, a_sender, a_dragEventArgs, true);
        }

        /// <summary>
        /// Is called when a textbox text gets changed
        /// 
        /// call chain: [1.] TextChange
        /// </summary>
        private void ValueTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs)
        {
            TextBox textBox = (TextBox)a_sender;

            IAutoTestAddOnListViewEntry item = (IAutoTestAddOnListViewEntry)textBox.Tag;

            try
            {
                // The setter may throw on text it cannot accept; the red background marks the
                // invalid input while the user is still typing.
                item.processedValue = textBox.Text;
                textBox.Background = Brushes.White;
            }
            catch
            {
                textBox.Background = Brushes.Red;
            }
        }

        private void ValueTextBox_LostFocus(object a_sender, RoutedEventArgs a_routedEventArgse)
        {
            TextBox textBox = (TextBox)a_sender;

            IAutoTestAddOnListViewEntry item = (IAutoTestAddOnListViewEntry)textBox.Tag;
            try
            {
                // The value is written again when focus leaves, and only then is the user told
                // about an invalid value, so no message box interrupts typing.
                item.processedValue = textBox.Text;
            }
            catch
            {
                MessageBox.Show("Ungültiger Wert eingegeben, bitte ändern");
            }
        }

    }
}
