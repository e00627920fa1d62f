using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using IXRIRIO.TWizard.DataModel;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TWizard.Editor
{
    /// <summary>
    /// Interaction logic for CEditLayoutEntriesUserControl.xaml
    /// </summary>
    public partial class CEditLayoutEntriesUserControl : UserControl
    {
        #region Overloads

        static CEditLayoutEntriesUserControl()
        {
            currentLayoutTablePropery = DependencyProperty.Register("currentLayoutTable", typeof(CLayoutTable), typeof(CEditLayoutEntriesUserControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(currentLayoutTablePropertyChanged)));
            choiceModeProperty = DependencyProperty.Register("choiceMode", typeof(bool), typeof(CEditLayoutEntriesUserControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(choiceModePropertyChanged)));
        }

        /// <summary>
        /// called when the value of the currentLayoutTable property changes
        /// <param name="d">the dependency object that raised the property change</param>
        /// <param name="e">dependency property change event args</param>
        /// </summary>
        private static void currentLayoutTablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CEditLayoutEntriesUserControl)d).removeAllHighlights(e.OldValue as CLayoutTable);
            ((CEditLayoutEntriesUserControl)d).scrollToFirstItem();
        }
        /// <summary>
        /// called when the value of the choiceMode property changes
        /// <param name="d">the dependency object that raised the property change</param>
        /// <param name="e">dependency property change event args</param>
        /// </summary>
        private static void choiceModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CEditLayoutEntriesUserControl)d).onChoiceModeChanged();
        }

        /// <summary>
        /// called when the value of the choiceMode property changed
        /// </summary>
        private void onChoiceModeChanged()
        {
            // Columns are rebuilt from the named instances, so each column sits in the grid at
            // most once. Choice tables show ID and Default; other tables show Condition and Else.
            m_ctrlGridView.Columns.Clear();
            if (choiceMode)
            {
                m_ctrlGridView.Columns.Add(m_ctrlIDGridViewColumn);
                m_ctrlGridView.Columns.Add(m_ctrlTypeGridViewColumn);
                m_ctrlGridView.Columns.Add(m_ctrlPropertiesGridViewColumn);
                m_ctrlGridView.Columns.Add(m_ctrlValueGridViewColumn);
                m_ctrlGridView.Columns.Add(m_ctrlDefaultGridViewColumn);
                m_ctrlGridView.Columns.Add(m_ctrlButtonGridViewColumn);
            }
            else
            {
                m_ctrlGridView.Columns.Add(m_ctrlConditionGridViewColumn);
                m_ctrlGridView.Columns.Add(m_ctrlTypeGridViewColumn);
                m_ctrlGridView.Columns.Add(m_ctrlPropertiesGridViewColumn);
                m_ctrlGridView.Columns.Add(m_ctrlElseGridViewColumn);
                m_ctrlGridView.Columns.Add(m_ctrlValueGridViewColumn);
                m_ctrlGridView.Columns.Add(m_ctrlButtonGridViewColumn);
            }
        }

        #endregion
        #region member varibales

        /// <summary>
        /// the dependency property for the layout table being edited
        /// </summary>
        public static readonly DependencyProperty currentLayoutTablePropery;
        /// <summary>
        /// the layout table being edited
        /// </summary>
        public CLayoutTable currentLayoutTable
        {
            get { return (CLayoutTable)GetValue(currentLayoutTablePropery); }
            set { SetValue(currentLayoutTablePropery, value); }
        }

        /// <summary>
        /// the dependency property for the choice mode
        /// </summary>
        public static readonly DependencyProperty choiceModeProperty;
        /// <summary>
        /// true if a choice table is edited
        /// </summary>
        public bool choiceMode
        {
            get { return (bool)GetValue(choiceModeProperty); }
            set { SetValue(choiceModeProperty, value); }
        }

        #region drag + drop for ListViewItems

        bool m_bDragValid = false;
        Point m_dragStartPoint;
        ListViewItem m_dragHoverItemTop = null;
        ListViewItem m_dragHoverItemBottom = null;

        #endregion

        #endregion
        #region construction

        public CEditLayoutEntriesUserControl()
        {
            InitializeComponent();
            // Applies the column layout for the default value of choiceMode, because the change
            // callback does not run for a value that is never set.
            onChoiceModeChanged();
        }

        #endregion
        #region helper functions

        /// <summary>
        ///  scroll to the first item of the list
        /// </summary>
        private void scrollToFirstItem()
        {
            // Follows only the first child at each level until it reaches a ScrollViewer; if the
            // template has not been applied yet, nothing is scrolled.
            DependencyObject dependencyObject = (DependencyObject)m_ctrlLayoutEntriesListView;
            while (dependencyObject != null && VisualTreeHelper.GetChildrenCount(dependencyObject) > 0)
            {
                dependencyObject = VisualTreeHelper.GetChild(dependencyObject, 0);
                if (dependencyObject is ScrollViewer)
                {
                    ((ScrollViewer)dependencyObject).ScrollToTop();
                    return;
                }
            }
        }

        #endregion
        #region event handlers
        
        /// <summary>
        /// update the type of the layout entry when the type selection changed
        /// </summary>
        /// <param name="sender">the sender of the event</param>
        /// <param name="e">event args</param>
        private void m_ctrlLayoutTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox senderComboBox = ((ComboBox)sender);
            if (senderComboBox.SelectedItem == null)
                return;
            CLayoutEntryType layoutEntryType = (CLayoutEntryType)senderComboBox.SelectedItem;
            ((CLayoutTableEntry)senderComboBox.DataContext).layoutEntryType = layoutEntryType;
            // Refreshes the view so that cells depending on the entry type are rebuilt.
            CollectionViewSource.GetDefaultView(currentLayoutTable.layoutEntries).Refresh();
        }

        /// <summary>
        /// insert a new layout table entry at the current position when insert button is pressed
        /// <param name="sender">the sender object</param>
        /// <param name="e">the routed event args</param>
        /// </summary>
        private void m_ctrlInserBeforeButton_Click(object sender, RoutedEventArgs e)
        {
            CLayoutTableEntry tableEntry = ((FrameworkElement)sender).DataContext as CLayoutTableEntry;
            int index = currentLayoutTable.layoutEntries.IndexOf(tableEntry);
            // New entries take the first possible type of the table; this assumes the list is not
            // empty.
            CLayoutEntryType type = currentLayoutTable.getPossibleLayoutEntryTypes()[0];
            CLayoutTableEntry newEntry = new CLayoutTableEntry(type, currentLayoutTable);
            currentLayoutTable.layoutEntries.Insert(index, newEntry);
            // Inserted entries are renumbered so the ids stay in order.
            checkIDs(newEntry);
        }

        /// <summary>
        /// insert a new layout table entry after the current position when insert after button is pressed
        /// <param name="sender">the sender object</param>
        /// <param name="e">the routed event args</param>
        /// </summary>
        private void m_ctrlAfterBeforeButton_Click(object sender, RoutedEventArgs e)
        {
            CLayoutTableEntry dataModel = ((FrameworkElement)sender).DataContext as CLayoutTableEntry;
            int index = currentLayoutTable.layoutEntries.IndexOf(dataModel);
            CLayoutEntryType type = currentLayoutTable.getPossibleLayoutEntryTypes()[0];
            CLayoutTableEntry newEntry = new CLayoutTableEntry(type, currentLayoutTable);
            currentLayoutTable.layoutEntries.Insert(index + 1, newEntry);
            checkIDs(newEntry);
        }

        /// <summary>
        /// check that IDs of the different enteries are in order and ascending
        /// </summary>
        private void checkIDs(CLayoutTableEntry a_newEntry = null)
        {
            // Starting at -1 makes the first entry in choice mode get id 0, and in non-choice mode
            // any id of 0 or more is kept for the first entry.
            int lastId = -1;
            CChoiceTable choiceTable = currentLayoutTable as CChoiceTable;
            CLayoutTableEntry defaultEntry = (choiceMode && choiceTable != null) ? currentLayoutTable.layoutEntries.Cast<CLayoutTableEntry>().FirstOrDefault(entry => entry != a_newEntry && entry.id == choiceTable.defaultValue) : null;
            foreach (CLayoutTableEntry tableEntry in currentLayoutTable.layoutEntries)
            {
                // make sure IDs are in order
                if (choiceMode)
                    tableEntry.id = lastId + 1;
                else
                {
                    // In non-choice mode, ids that already ascend are kept and only an
                    // out-of-order or duplicate id is replaced.
                    if (tableEntry.id <= lastId)
                        tableEntry.id = (lastId / 10) * 10 + 10;
                }
                lastId = tableEntry.id;
            }
            // the default follows its entry when the ids are renumbered
            if (defaultEntry != null)
                choiceTable.defaultValue = defaultEntry.id;
        }
        /// <summary>
        /// delete the layout table entry of the pressed button
        /// <param name="sender">the sender object</param>
        /// <param name="e">the routed event args</param>
        /// </summary>
        private void m_ctrlDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The last remaining entry can never be deleted, so a table always keeps at least one
            // entry.
            if (currentLayoutTable.layoutEntries.Count == 1)
                return;
            CLayoutTableEntry tableEntry = ((FrameworkElement)sender).DataContext as CLayoutTableEntry;
            currentLayoutTable.layoutEntries.Remove(tableEntry);
        }

        /// <summary>
        /// start property editor when the properties button is pressed
        /// <param name="sender">the sender object</param>
        /// <param name="e">the routed event args</param>
        /// </summary>
        private void m_ctrlPropertiesButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the button also raised mouse-down on the row, so the pending drag is
            // cancelled before the popup opens.
            m_bDragValid = false;
            m_ctrlLayoutEntriesListView.SelectedItem = ((Button)sender).DataContext;
            // Highlights are removed while the property editor is open, so they are not shown as
            // editable properties.
            removeAllHighlights(currentLayoutTable);

            // create popup
            Popup popup = new Popup
            {
                PopupAnimation = PopupAnimation.Slide,
                AllowsTransparency = true,
                Placement = PlacementMode.Bottom,
                PlacementTarget = (Button)sender,
                StaysOpen = false
            };
            Border border = new Border
            {
                Background = SystemColors.WindowBrush,
                BorderBrush = SystemColors.ControlDarkBrush,
                BorderThickness = new Thickness(1)
            };
            border.Child = new CPropertyEditUserControl
            {
                layoutTableEntry = (CLayoutTableEntry)((Button)sender).DataContext
            };
            popup.Child = border;
            // StaysOpen = false closes the popup when focus moves elsewhere.
            popup.IsOpen = true;
        }

        /// <summary>
        /// move to the linked page when the open button is pressed
        /// <param name="sender">the sender object</param>
        /// <param name="e">the routed event args</param>
        /// </summary>
        private void m_ctrlMoveNextPage_Click(object sender, RoutedEventArgs e)
        {
            CPageTableLink pageTableLink = (CPageTableLink)((CLayoutTableEntry)((Button)sender).DataContext).Value.entryValue;
            // A page link with no target leaves the editor where it is.
            if (pageTableLink.link != null)
            {
                CTWizardEditorDlg wizardEditorDlg = CVisualExtention.getVisualParentByType(this, typeof(CTWizardEditorDlg)) as CTWizardEditorDlg;
                wizardEditorDlg.gotoPage(pageTableLink.link);
            }
        }

        /// <summary>
        /// move to a panel table editor when open button is pressed
        /// <param name="sender">the sender object</param>
        /// <param name="e">the routed event args</param>
        /// </summary>
        private void m_ctrlMoveToPanel_Click(object sender, RoutedEventArgs e)
        {
            CPanelTable panelTable = ((CLayoutTableEntry)((Button)sender).DataContext).Value.entryValue as CPanelTable;
            if (panelTable != null)
            {
                CTWizardEditorDlg wizardEditorDlg = CVisualExtention.getVisualParentByType(this, typeof(CTWizardEditorDlg)) as CTWizardEditorDlg;
                wizardEditorDlg.gotoPanel(panelTable);
            }
        }

        /// <summary>
        /// move to a choice table editor when open button is pressed
        /// <param name="sender">the sender object</param>
        /// <param name="e">the routed event args</param>
        /// </summary>
        private void m_ctrlMoveToChoice_Click(object sender, RoutedEventArgs e)
        {
            CChoiceTable choiceTable = (CChoiceTable)((CLayoutTableEntry)((Button)sender).DataContext).Value.entryValue;
            if (choiceTable != null)
            {
                CTWizardEditorDlg wizardEditorDlg = CVisualExtention.getVisualParentByType(this, typeof(CTWizardEditorDlg)) as CTWizardEditorDlg;
                wizardEditorDlg.gotoChoice(choiceTable);
            }
        }

        /// <summary>
        /// called when the left mouse button is pressed over the list view item
        /// <param name="sender">the sender object</param>
        /// <param name="e">the routed event args</param>
        /// </summary>
        private void m_ctrlLayoutEntriesListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_bDragValid = false;
            m_dragStartPoint = e.GetPosition(m_ctrlLayoutEntriesListView);

            // get the visual item
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(m_ctrlLayoutEntriesListView, m_dragStartPoint);
            if (hitTestResult != null)
            {
                DependencyObject dependencyObject;
                // Walks up from the visual that was hit. A ContentPresenter met before the
                // ListViewItem means the click was inside a cell's content (combo box, buttons),
                // so no drag starts; only the row's own background can start one.
                for (dependencyObject = hitTestResult.VisualHit; dependencyObject != null; dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
                {
                    if (dependencyObject is ContentPresenter)
                    {
                        // the hit is inside a grid view cell - no dragging
                        return;
                    }

                    // the hit is on the list view item itself
                    if (dependencyObject is ListViewItem)
                    {
                        m_bDragValid = true;
                        return;
                    }
                }
            }
        }

        private void m_ctrlLayoutEntriesListView_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            m_bDragValid = false;		
        }

        /// <summary>
        /// called when the mouse moves over the ListView
        /// <param name="sender">the sender object</param>
        /// <param name="e">the routed event args</param>
        /// </summary>
        private void m_ctrlLayoutEntriesListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!m_bDragValid)
                return;

            // filter on text boxes
            if (e.OriginalSource is TextBox)
                return;

            // filter on buttons
            if (e.OriginalSource is Button)
                return;

            // filter on images
            if (e.OriginalSource is Image)
                return;

            // check the drag distance while the left button is pressed
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // A drag starts only once the pointer moves beyond the system drag distance on
                // either axis, so a plain click still selects.
                if (Math.Abs(m_dragStartPoint.X - e.GetPosition(m_ctrlLayoutEntriesListView).X) > SystemParameters.MinimumHorizontalDragDistance
                    ||
                    Math.Abs(m_dragStartPoint.Y - e.GetPosition(m_ctrlLayoutEntriesListView).Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // Get the dragged ListViewItem
                    object mouseDownData = getObjectDataFromPoint(m_dragStartPoint);
                    if (mouseDownData != null)
                    {
                        // deselect all objects.
                        m_ctrlLayoutEntriesListView.SelectedItem = null;

                        //And now initialize our DragDrop.
                        DataObject dragData = new DataObject(typeof(CLayoutTableEntry), mouseDownData);
                        // DoDragDrop blocks until the drop or cancel, so the hover marks are
                        // cleared afterwards in both cases.
                        DragDropEffects de = DragDrop.DoDragDrop(m_ctrlLayoutEntriesListView, dragData, DragDropEffects.Move);
                        removeHoverItem();
                    }
                }
            }
        }
        /// <summary>
        /// return the layout entry that contains the given mouse position
        /// <param name="a_point">the position</param>
        /// </summary>
        private object getObjectDataFromPoint(System.Windows.Point a_point)
        {
            UIElement element = m_ctrlLayoutEntriesListView.InputHitTest(a_point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                // Climbs the visual parents until one of them is an item container; reaching the
                // ListView itself means the point was not over an entry.
                while (data == DependencyProperty.UnsetValue)
                {
                    // Try to get the item of the container
                    data = m_ctrlLayoutEntriesListView.ItemContainerGenerator.ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                        element = VisualTreeHelper.GetParent(element) as UIElement;

                    // reached the list view itself - no item found
                    if (element == m_ctrlLayoutEntriesListView)
                        return null;
                }
                return data;
            }
            return null;
        }

        /// <summary>
        /// remove the visual hints for dragging and dropping
        /// </summary>
        private void removeHoverItem()
        {
            if (m_dragHoverItemTop != null)
            {
                // ClearValue drops the local cloned brush, so the row returns to the style's
                // transparent gradient.
                m_dragHoverItemTop.ClearValue(ListView.BackgroundProperty);
                m_dragHoverItemTop = null;
            }
            if (m_dragHoverItemBottom != null)
            {
                m_dragHoverItemBottom.ClearValue(ListView.BackgroundProperty);
                m_dragHoverItemBottom = null;
            }
        }

        /// <summary>
        /// called when a drag item is draged over the preview area of the drop target
        /// <param name="sender">the sender object</param>
        /// <param name="e">the routed event args</param>
        /// </summary>
        private void m_ctrlLayoutEntriesListView_DragOverPreview(object sender, System.Windows.DragEventArgs e)
        {
            // Marks from the previous drag-over event are cleared first, so only the current gap
            // is shown.
            removeHoverItem();

            // visualize hover item above
            int index = getTargetIndex(e);
            ListViewItem itemAbove = m_ctrlLayoutEntriesListView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
            if (itemAbove != null)
            {
                // The brush comes from the item container style and is shared, so it is cloned
                // before a stop is recolored; otherwise every row would change color.
                LinearGradientBrush brush = (itemAbove.Background as LinearGradientBrush).Clone();
                brush.GradientStops[0].Color = Colors.DarkGray;
                itemAbove.Background = brush;
                m_dragHoverItemTop = itemAbove;
            }

            // visualize hover item below
            index--;
            if (index >= 0)
            {
                ListViewItem itemBelow = m_ctrlLayoutEntriesListView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
                LinearGradientBrush brush = (itemBelow.Background as LinearGradientBrush).Clone();
                brush.GradientStops[2].Color = Colors.DarkGray;
                itemBelow.Background = brush;
                m_dragHoverItemBottom = itemBelow;

                // see if we have to scroll
                Point pos = itemBelow.TransformToVisual(m_ctrlLayoutEntriesListView).Transform(new Point(0, itemBelow.ActualHeight));
                // Within 30 units of the bottom or 40 of the top, the list scrolls by one unit per
                // drag-over event. The Sleep blocks the UI thread to slow this repeated scrolling.
                if (pos.Y > m_ctrlLayoutEntriesListView.ActualHeight - 30)
                {
                    // Get the scroll viewer of the listview
                    ScrollViewer scrollViewer = CVisualExtention.getVisualChildByType(m_ctrlLayoutEntriesListView, typeof(ScrollViewer)) as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 1);
                        Thread.Sleep(50);
                    }
                }
                if (pos.Y < 40)
                {
                    // Get the scroll viewer of the listview
                    ScrollViewer scrollViewer = CVisualExtention.getVisualChildByType(m_ctrlLayoutEntriesListView, typeof(ScrollViewer)) as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 1);
                        Thread.Sleep(50);
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// return the target index of a drag event
        /// <param name="a_dragEventArgs">the drag event arguments</param>
        /// </summary>
        private int getTargetIndex(DragEventArgs a_dragEventArgs)
        {
            // calculate target index
            Point pos = a_dragEventArgs.GetPosition(m_ctrlLayoutEntriesListView);
            // The index is the gap the pointer is over: the count of entries whose lower edge lies
            // above the pointer. A pointer below all entries yields layoutEntries.Count, meaning
            // the end of the list.
            int index = 0;
            foreach (CLayoutTableEntry tableEntry in currentLayoutTable.layoutEntries)
            {
                // Assumes every entry has a generated container; an entry scrolled out of a
                // virtualized panel would have none here.
                ListViewItem itemAbove = m_ctrlLayoutEntriesListView.ItemContainerGenerator.ContainerFromItem(tableEntry) as ListViewItem;
                Point lowerPos = itemAbove.TransformToVisual(m_ctrlLayoutEntriesListView).Transform(new Point(0, itemAbove.ActualHeight));
                if (lowerPos.Y > pos.Y)
                    break;
                index++;
            }
            return index;
        }

        /// <summary>
        /// called to handle the drop for row placement of a list view row
        /// <param name="sender">the sender object</param>
        /// <param name="e">the routed event args</param>
        /// </summary>
        private void m_ctrlLayoutEntriesListView_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Drops are accepted only when the mouse-down began a valid row drag; other drops are
            // ignored.
            if (!m_bDragValid)
                return;

            // retrieve dragged item
            CLayoutTableEntry newLayoutTableEntry = e.Data.GetData(typeof(CLayoutTableEntry)) as CLayoutTableEntry;
            int currIndex = currentLayoutTable.layoutEntries.IndexOf(newLayoutTableEntry);
            // When moving downward, removing the entry first shifts later indexes down by one, so
            // the gap index is reduced. Example: moving entry 1 to the gap before entry 4 gives
            // target 4, which becomes 3 after the removal.
            int newIndex = getTargetIndex(e);
            if (currIndex < newIndex)
                newIndex--;

            // delete and reinsert if necessary
            if (newIndex != currIndex)
            {
                // Remove and then insert, so the entry never appears twice in the collection.
                currentLayoutTable.layoutEntries.RemoveAt(currIndex);
                currentLayoutTable.layoutEntries.Insert(newIndex, newLayoutTableEntry);
            }
            // Reordering can break the ascending id order, so ids are renumbered after every drop,
            // even when nothing moved.
            checkIDs();
            CollectionViewSource.GetDefaultView(currentLayoutTable.layoutEntries).Refresh();
            e.Handled = true;
        }

        private void m_ctrlDefaultRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            CLayoutTableEntry tableEntry = (CLayoutTableEntry)((RadioButton)sender).DataContext;
            CChoiceTable choiceTable = (CChoiceTable)currentLayoutTable;
            // Both refresh and assignment happen only on a real change, so the default is not
            // rewritten when the radio button is checked again during a refresh.
            if (choiceTable.defaultValue != tableEntry.id)
            {
                choiceTable.defaultValue = tableEntry.id;
                CollectionViewSource.GetDefaultView(currentLayoutTable.layoutEntries).Refresh();        
            }
        }

        /// <summary>
        ///  reset selction highlighting
        /// </summary>
        private void m_ctrlLayoutEntriesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.setHighlights();
        }

        /// <summary>
        /// set highlights according to selection in the list view
        /// </summary>
        private void setHighlights()
        {
            if (currentLayoutTable == null)
                return;

            // walk all entries
            foreach (CLayoutTableEntry tableEntry in currentLayoutTable.layoutEntries)
            {
                // set highlight for selected entries
                bool selected = m_ctrlLayoutEntriesListView.SelectedItems.Contains(tableEntry);

                // see if we have highlight_type property
                bool found = false;
                // Each entry keeps at most one highlight property; it is updated in place, or
                // added as "True"/"False" if missing.
                foreach (CProperty property in (tableEntry).properties)
                {
                    if (property.propertyType == CPropertyType.highlight)
                    {
                        if (selected)
                            property.Value = "True";
                        else
                            property.Value = "False";
                        found = true;
                        break;
                    }
                }

                // insert new property if not found
                if (!found)
                {
                    tableEntry.properties.Add(new CProperty 
                    { 
                        propertyType = CPropertyType.highlight,
                        Value = selected.ToString()
                    });
                }
            }
        }

        private void m_ctrlLayoutEntriesListView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hidden lists drop their highlight properties, and showing the list again recreates
            // them from the current selection.
            if (IsVisible)
                setHighlights();
            else
                removeAllHighlights(currentLayoutTable);
        }

        private void removeAllHighlights(CLayoutTable a_table)
        {
            if (a_table == null)
                return;

            // walk all entries
            foreach (CLayoutTableEntry tableEntry in a_table.layoutEntries)
            {
                // see if we have highlight_type property
                for (int i = 0;i<tableEntry.properties.Count;i++)
                {
                    if (tableEntry.properties[i].propertyType == CPropertyType.highlight)
                    {
                        tableEntry.properties.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        private void pageTables_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = e.Item is CPageTable;
        }

        private void choiceTables_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = e.Item is CChoiceTable;
        }

        private void panelTables_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = e.Item is CPanelTable;
        }

        private void m_ctrlNumberToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            CLayoutTableEntry tableEntry = ((ToggleButton)sender).DataContext as CLayoutTableEntry;
            ((CLayoutTableEntryPanelValue)tableEntry.Value).convertToNumberValue();
        }

        private void m_ctrlNumberToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            CLayoutTableEntry tableEntry = ((ToggleButton)sender).DataContext as CLayoutTableEntry;
            ((CLayoutTableEntryPanelValue)tableEntry.Value).convertToPanelValue();
        }

        #endregion
    }
}
