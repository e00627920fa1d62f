/*
 * Shows event logging records as a paged, filterable and sortable WPF list, and draws them as a
 * table for printing. Assigning the data core through IfSIF4DataCore links the core back to this
 * control, sets the view model as DataContext and calls init, which builds the columns and the
 * page-size choices. Data then moves in stages: updateData turns the core's items into string rows
 * in m_controlData, refreshFilterDataList copies the matching rows into m_controlFilterData, and
 * updateGridViewData copies one page of the active list into m_gridViewData, which the ListView
 * shows. The paging buttons move m_nPointer, the start index of that page, through setPointer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections;
using System.Windows.Media;
using System.Globalization;
using System.Linq;


using IXRIRIO.StandardTrovisCommonSIF.EventLogging;
using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonSIF.EventLogging
{
    #region InterfaceClass
    public partial class CEventLoggingWPFGUI : UserControl, IEventLoggingGUI, IfSIF4GUI, IDisposable
    {
        #region dependency properties
        /// <summary>
        /// Brush for the paging button arrows; enableControls switches it between black and light
        /// gray.
        /// </summary>
        public static DependencyProperty buttonPolygonColorProperty = DependencyProperty.Register(
            "buttonPolygonColor",
            typeof(Brush),
            typeof(CEventLoggingWPFGUI),
            new FrameworkPropertyMetadata() { DefaultValue = Brushes.Black }
        );

        /// <summary>
        /// Hint text for the filter box; updateLanguage fills it from the language manager.
        /// </summary>
        public static DependencyProperty filterWatermarkTextProperty = DependencyProperty.Register(
            "filterWatermarkText",
            typeof(string),
            typeof(CEventLoggingWPFGUI),
            new FrameworkPropertyMetadata() { DefaultValue = string.Empty }
        );
        #endregion dependency properties


        #region public properties
        /// <summary>
        /// Rows per page: a number from the combo box, or the configured parameterCount when the
        /// non-numeric "all" entry is chosen.
        /// </summary>
        public int itemsCountSelection { get; private set; }
        /// <summary>
        /// Only tracks the show/hide calls; it does not read or change the control's WPF
        /// Visibility.
        /// </summary>
        public bool isVisible
        {
            get
            {
                return m_bIsVisible;
            }
        }

        public Brush buttonPolygonColor
        {
            get { return (Brush)GetValue(buttonPolygonColorProperty); }
            set { SetValue(buttonPolygonColorProperty, value); }
        }

        public string filterWatermarkText
        {
            get { return (string)GetValue(filterWatermarkTextProperty); }
            set { SetValue(filterWatermarkTextProperty, value); }
        }

        /// <summary>
        /// Setting this wires everything up, so the order matters: the back-reference and
        /// DataContext must exist before init, because init reaches updateData and
        /// refreshFilterDataList, which read the core and cast DataContext to the view model. A
        /// value that is not an IEventLoggingSIF throws InvalidCastException.
        /// </summary>
        IfSIF4DataCore IfSIF4GUI.IfSIF4DataCore
        {
            get
            {
                return m_eventLoggingSIF;
            }
            set
            {
                m_eventLoggingSIF = (IEventLoggingSIF)value;
                m_eventLoggingSIF.gui = this;
                DataContext = m_eventLoggingSIF.viewModel;
                init();
            }
        }

        public object guiObject
        {
            get
            {
                return this;
            }
        }
        #endregion public properites


        #region private members
        /// <summary>
        /// Fixed pixel width of the ID column; the scale-view button subtracts it before sharing
        /// out the rest.
        /// </summary>
        private const int ID_COLUMN_WIDTH = 45;
        private IEventLoggingSIF m_eventLoggingSIF;
        /// <summary>
        /// Page-size choices shown in the combo box, in configuration order, with "all" shown as
        /// localized text.
        /// </summary>
        private ObservableCollection<string> m_comboBoxItems = new ObservableCollection<string>();
        /// <summary>
        /// Every record as a list of strings: index 0 is the padded ID and index i+1 is the
        /// translated value of configured field i.
        /// </summary>
        private List<List<string>> m_controlData = new List<List<string>>();
        /// <summary>
        /// Rows of m_controlData that match the filter text; they hold the same list instances, so
        /// IndexOf on a selected row finds it here too.
        /// </summary>
        private List<List<string>> m_controlFilterData = new List<List<string>>();
        /// <summary>
        /// Rows of the current page only; this is the ListView's ItemsSource.
        /// </summary>
        private ObservableCollection<List<string>> m_gridViewData = new ObservableCollection<List<string>>();
        /// <summary>
        /// Header texts in column order ("ID" first); the header click handler maps a clicked
        /// header back to its binding index through this list.
        /// </summary>
        private List<string> m_headerStrings;
        private GridViewColumnHeader m_lastClickedHeader;
        private ListSortDirection m_lastSortDirection;
        /// <summary>
        /// Index of the first shown row in the active list; updateGridViewData clamps it before
        /// use.
        /// </summary>
        private int m_nPointer;
        private bool m_bIsVisible;
        #endregion private members
        #region public methods
        #region constructor
        public CEventLoggingWPFGUI()
        {
            // The ItemsSource collections are bound once here; later code clears and refills them
            // rather than replacing them, so the bindings stay valid.
            InitializeComponent();
            m_ctrlEventLoggingListView.ItemsSource = m_gridViewData;
            m_ctrlItemsPerPageComboBox.ItemsSource = m_comboBoxItems;
        }
        #endregion constructor
        #region init
        void init()
        {
            m_ctrlGridView.Columns.Clear();

            // One column more than there are fields, because column 0 shows the ID.
            for (int i = 0; i < m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields.Count + 1; i++)
            {
                GridViewColumn column = new GridViewColumn();
                // Each row is a List<string>, so the path ".[i]" binds column i to element i of
                // the row.
                column.DisplayMemberBinding = new Binding(".[" + i.ToString() + "]");
                m_ctrlGridView.Columns.Add(column);
            }

            // This runs before the combo box is filled, so the combo block inside updateLanguage
            // is skipped here and only acts on later language changes.
            updateLanguage();

            // The configured list may mix ';' and ',' separators and empty parts are dropped; for
            // example "10;25,,All" gives "10", "25" and "All", and the last is shown as localized
            // text.
            string[] comboBoxStrings = (m_eventLoggingSIF.eventLoggingConfiguration.comboBoxItems).Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in comboBoxStrings)
            {
                if(item.ToLowerInvariant() == "all")
                {
                    m_comboBoxItems.Add(CEventLoggingSif.controlLanguageManager.getString("strEventLoggingOperatingBarComboBoxAllItem"));
                }
                else
                {
                    m_comboBoxItems.Add(item);
                }
            }

            if (m_comboBoxItems.Count > 0)
            {
                m_ctrlItemsPerPageComboBox.SelectedItem = m_comboBoxItems[0];
            }
            // Uses the first entry as the starting page size; with "10;25;All" the first page
            // holds 10 rows.
            itemsCountSelection = int.Parse(m_comboBoxItems[0]);
        }
        #endregion init
        #endregion public methods

        #region control events
        /// <summary>
        /// Trigger method for text changes in m_filterTextBox
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_textChangedEventArgs"></param>
        private void m_ctrlFilterTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs)
        {
            // Each keystroke rebuilds the filtered list and shows its first page range again.
            refreshFilterDataList();
        }

        /// <summary>
        /// Trigger method for selection changes in m_itemsPerPage
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_routedEventArgs"></param>
        private void m_ctrlItemsPerPageComboBox_SelectionChanged(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            int count;

            // The localized "all" entry does not parse as a number, so the page size becomes the
            // configured parameterCount and the paging buttons are turned off.
            if (m_ctrlItemsPerPageComboBox.SelectedValue != null && int.TryParse(m_ctrlItemsPerPageComboBox.SelectedValue.ToString(), out count))
            {
                itemsCountSelection = count;
                enableControls(true);
            }
            else
            {
                itemsCountSelection = m_eventLoggingSIF.eventLoggingConfiguration.parameterCount;
                enableControls(false);
            }
            updateGridViewData();
        }

        /// <summary>
        /// Trigger method for m_nextPageButton click
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_routedEventArgs"></param>
        private void m_ctrlNextPageButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            int count;

            // Moves forward by one page size; setPointer may start from the selected row instead
            // of the current pointer.
            if (int.TryParse(m_ctrlItemsPerPageComboBox.SelectedValue.ToString(), out count))
            {
                setPointer(count);
                updateGridViewData();
            }
        }

        /// <summary>
        /// Trigger method for m_previousPageButton click
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_routedEventArgs"></param>
        private void m_ctrlPreviousPageButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            int count;

            if (int.TryParse(m_ctrlItemsPerPageComboBox.SelectedValue.ToString(), out count))
            {
                // A negative step asks setPointer for the page that ends at the selected row, or
                // for the page before the current one.
                setPointer(-count);
                updateGridViewData();
            }
        }

        /// <summary>
        /// Trigger method for m_scaleViewButton click
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_routedEventArgs"></param>
        private void m_ctrlScaleView_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // Shares the list width, less 30 and the ID column, equally among the other columns;
            // for example ActualWidth 675 with 4 columns gives (675 - 30 - 45) / 3 = 200.
            Double columnWidth = (m_ctrlEventLoggingListView.ActualWidth - 30 - ID_COLUMN_WIDTH) / (m_ctrlGridView.Columns.Count - 1);
            
            foreach (GridViewColumn gridViewColumn in m_ctrlGridView.Columns)
            {
                if (gridViewColumn.Header.ToString() != "ID")
                {
                    // Works as a toggle: columns already at the equal width go back to auto size,
                    // and any other width is set to the equal width.
                    if (gridViewColumn.ActualWidth == columnWidth)
                    {
                        gridViewColumn.AutoSizeWidth();
                    }
                    else
                    {
                        gridViewColumn.Width = columnWidth;
                    }
                }
            }
        }

        /// <summary>
        /// Trigger method for column header clicks
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_routedEventArgs"></param>
        private void GridViewColumnHeaderClickedHandler(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            GridViewColumnHeader gridViewColumnHeader = a_routedEventArgs.OriginalSource as GridViewColumnHeader;
            if (gridViewColumnHeader == null)
            {
                return;
            }
            // The padding header is the empty area to the right of the last column and has no data
            // column to sort.
            if (gridViewColumnHeader.Role == GridViewColumnHeaderRole.Padding)
            {
                return;
            }

            ListSortDirection direction;
            // A new header always starts ascending; clicking the same header again reverses the
            // last direction.
            if (gridViewColumnHeader != m_lastClickedHeader)
            {
                direction = ListSortDirection.Ascending;
            }
            else
            {
                if (m_lastSortDirection == ListSortDirection.Ascending)
                {
                    direction = ListSortDirection.Descending;
                }
                else
                {
                    direction = ListSortDirection.Ascending;
                }
            }

            // The header text is looked up in m_headerStrings to get the row index the column
            // binds to; if two headers have the same text, IndexOf returns the first.
            int index = m_headerStrings.IndexOf(gridViewColumnHeader.Column.Header.ToString());

            ICollectionView view = CollectionViewSource.GetDefaultView(m_ctrlEventLoggingListView.ItemsSource);
            view.SortDescriptions.Clear();
            // The property path "[n]" sorts rows by their nth string, compared as text; the
            // zero-padded ID keeps this in numeric order up to 999. The sort applies to the view
            // over the current page, and the description stays on the view when the page is
            // refilled.
            SortDescription sortDescription = new SortDescription("[" + index.ToString() + "]", direction);
            view.SortDescriptions.Add(sortDescription);
            view.Refresh();

            if (direction == ListSortDirection.Ascending)
            {
                gridViewColumnHeader.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
            }
            else
            {
                gridViewColumnHeader.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;
            }

            // Only one header shows an arrow: the arrow template on the previously sorted column
            // is removed.
            if (m_lastClickedHeader != null && (m_lastClickedHeader != gridViewColumnHeader))
            {
                m_lastClickedHeader.Column.HeaderTemplate = null;
            }

            m_lastClickedHeader = gridViewColumnHeader;
            m_lastSortDirection = direction;
        }
        #endregion control events

        /// <summary>
        /// Trigger method in order to scroll on this guis mouse wheel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scv = (ScrollViewer)sender;
            // Scrolls by the wheel delta itself, so a notch of +120 moves up 120 units, and marks
            // the event handled so inner controls do not scroll too.
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// Trigger method when gird view is loaded
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_routedEventArgs"></param>
        private void userControl_Loaded(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // Sizes the data columns to their content once the control is loaded; the ID column
            // keeps its fixed width.
            foreach (var gridViewColumn in m_ctrlGridView.Columns)
            {
                if (gridViewColumn.Header.ToString() != "ID")
                {
                    gridViewColumn.AutoSizeWidth();
                }
            }
        }

        #region IfSIF4GUI members
        public void show()
        {
            m_bIsVisible = true;
        }

        public void hide()
        {
            m_bIsVisible = false;
        }

        /// <summary>
        /// clears the ListView gui data
        /// </summary>
        public void clearData()
        {
            // Calls from other threads are queued to the UI thread without waiting, so the lists
            // are cleared later and not by the time this returns.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(clearData));
                return;
            }

            // m_nPointer is not reset here; updateGridViewData clamps it against the next data.
            if (m_gridViewData.Count > 0)
            {
                m_gridViewData.Clear();
            }
            if (m_controlData.Count > 0)
            {
                m_controlData.Clear();
            }
            if (m_controlFilterData.Count > 0)
            {
                m_controlFilterData.Clear();
            }
        }

        /// <summary>
        /// enable or disable specific controls (for replay mode)
        /// </summary>
        /// <param name="a_bEnable"></param>
        public void enableControls(bool a_bEnable)
        {
            // Calls from other threads run on the UI thread and wait for it to finish.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<bool>(enableControls), a_bEnable);
                return;
            }

            int count;

            if (a_bEnable)
            {
                // Enabling happens only while a numeric page size is selected; otherwise the
                // buttons and the arrow color keep their current state.
                if (int.TryParse(m_ctrlItemsPerPageComboBox.SelectedValue.ToString(), out count))
                {
                    buttonPolygonColor = Brushes.Black;

                    m_ctrlNextPageButton.IsEnabled = a_bEnable;
                    m_ctrlPreviousPageButton.IsEnabled = a_bEnable;
                }
            }
            else
            {
                buttonPolygonColor = Brushes.LightGray;

                m_ctrlNextPageButton.IsEnabled = false;
                m_ctrlPreviousPageButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// a second list where all items are held reference to after filtering
        /// </summary>
        private void refreshFilterDataList()
        {
            // A row matches when any of its strings, the ID included, contains the filter text,
            // ignoring case; for example "err" matches "Error". The break keeps each row from
            // being added more than once. With empty text every row matches.
            m_controlFilterData.Clear();
            foreach (List<string> data in m_controlData)
            {
                foreach (string dataElement in data)
                {
                    if (dataElement.ToUpper().Contains(m_ctrlFilterTextBox.Text.ToUpper()))
                    {
                        m_controlFilterData.Add(data);
                        break;
                    }
                }
            }
            // Tells the view model whether a filter is in effect; this cast assumes DataContext
            // holds a CEventLoggingControlViewModel.
            CEventLoggingControlViewModel viewModel = (CEventLoggingControlViewModel)DataContext;
            if (viewModel != null)
            {
                viewModel.isFilterActive = !String.IsNullOrEmpty(m_ctrlFilterTextBox.Text);
            }

            updateGridViewData();
        }

        /// <summary>
        /// update the event logging gui data lists
        /// </summary>
        public void updateData()
        {
            // Calls from other threads are queued to the UI thread without waiting.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(updateData));
                return;
            }

            m_controlData.Clear();
            List<string> tempList;
            int id = 1;
            // Each item array is read by field position, so it must hold at least as many
            // parameters as there are configured fields.
            IList<IBaseParameter[]> items = m_eventLoggingSIF.createEventLoggingItemsList();
            foreach (IBaseParameter[] item in items)
            {
                tempList = new List<string>(m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields.Count + 1);
                // IDs count from 1 in the core's item order and are padded to three digits: 1
                // becomes "001", while 1000 stays "1000".
                tempList.Add(id.ToString("000"));
                for(int i = 0; i < m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields.Count; i++)                
                {
                    string fieldName = m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields[i].name;
                    tempList.Add(m_eventLoggingSIF.translateEventLoggingItem(item[i], fieldName));
                }                
                m_controlData.Add(tempList);
                id++;
            }
            // Reapplies the current filter and refills the page from the new rows.
            refreshFilterDataList();
        }

        /// <summary>
        /// sets the pointer which defines the starting data list index for later add action
        /// </summary>
        /// <param name="a_nAddToPointer">positiv or negativ pointer data jump, normally pointer + or - number of items</param>
        private void setPointer(int a_nAddToPointer)
        {
            // With a selected row the page is placed relative to that row in the active list
            // (filtered when the filter text is not empty); otherwise the pointer just moves by
            // the step.
            if (m_ctrlEventLoggingListView.SelectedIndex != -1)
            {
                List<string> selectedItem = (List<string>)m_ctrlEventLoggingListView.SelectedItem;

                if (m_ctrlFilterTextBox.Text != string.Empty)
                {
                    if (a_nAddToPointer < 0)
                    {
                        // Going back places the selected row last on the page: a row at index 30
                        // with page size 10 gives 30 - 10 + 1 = 21, so rows 21 to 30 are shown.
                        m_nPointer = m_controlFilterData.IndexOf(selectedItem) + a_nAddToPointer + 1;
                    }
                    else
                    {
                        // Going forward starts the page at the selected row; a row that is not in
                        // this list gives IndexOf -1, which updateGridViewData clamps to 0.
                        m_nPointer = m_controlFilterData.IndexOf(selectedItem);
                    }
                }
                else
                {
                    if (a_nAddToPointer < 0)
                    {
                        m_nPointer = m_controlData.IndexOf(selectedItem) + a_nAddToPointer + 1;
                    }
                    else
                    {
                        m_nPointer = m_controlData.IndexOf(selectedItem);
                    }
                }
            }
            else
            {
                m_nPointer += a_nAddToPointer;
            }
        }

        /// <summary>
        /// update the control gui data list depending on the pointer and number of items
        /// </summary>
        private void updateGridViewData()
        {
            if (m_controlData == null || m_controlFilterData == null)
            {
                return;
            }
            m_gridViewData.Clear();

            List<List<string>> dataList = new List<List<string>>();
            // Filtered rows are used whenever the filter box has text, which matches the list
            // setPointer chose.
            if (m_ctrlFilterTextBox.Text != string.Empty)
            {
                dataList = m_controlFilterData;
            }
            else
            {               
                dataList = m_controlData;
            }

            // Keeps a full last page: with 25 rows, page size 10 and pointer 20, the pointer
            // becomes 15 and rows 15 to 24 are shown.
            if (m_nPointer > dataList.Count - itemsCountSelection)
            {
                m_nPointer = dataList.Count - itemsCountSelection;
            }

            // Fewer rows than one page make the value above negative, so the page starts at 0.
            if (m_nPointer < 0)
            {
                m_nPointer = 0;
            }

            // The bound check stops at the end of the list when it holds fewer rows than a full
            // page.
            for (int i = m_nPointer; i < m_nPointer + itemsCountSelection; i++)
            {
                if (i < dataList.Count)
                {
                    m_gridViewData.Add(dataList[i]);
                }
            }
        }

        /// <summary>
        /// updates the language if the localization has changed
        /// </summary>
        public void updateLanguage()
        {
            if (!Dispatcher.CheckAccess())
            {
                // Calls from other threads run on the UI thread and wait for it to finish.
                Dispatcher.Invoke(new Action(updateLanguage));
                return;
            }

            // Any exception from translating the control's texts is ignored, so the data,
            // watermark and headers below are still updated.
            try
            {
                CEventLoggingSif.controlLanguageManager.translateObject(this);
            }
            catch 
            { }

            
            
            // Runs now because this code is already on the UI thread, so the rows are rebuilt in
            // the new language before the headers change.
            updateData();
            filterWatermarkText = CEventLoggingSif.controlLanguageManager.getString("strEventLoggingOperatingBarFilterTextBoxWatermark");

            // Replaces the last combo entry with the new "all" text, so "all" must be the last
            // configured entry; the saved index is set back because replacing the item can drop
            // the selection.
            if (m_ctrlItemsPerPageComboBox.Items.Count != 0)
            {
                string[] comboBoxStrings = (m_eventLoggingSIF.eventLoggingConfiguration.comboBoxItems).Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);               

                foreach (string item in comboBoxStrings)
                {
                    if(item.ToLowerInvariant() == "all")
                    {
                        int selectedIndex = m_ctrlItemsPerPageComboBox.SelectedIndex;
                        m_comboBoxItems[m_comboBoxItems.Count - 1] = CEventLoggingSif.controlLanguageManager.getString("strEventLoggingOperatingBarComboBoxAllItem");
                        m_ctrlItemsPerPageComboBox.SelectedIndex = selectedIndex;                    
                    }
                }
            }

            // Rebuilt in column order with "ID" first, so header i matches binding index i, which
            // the header click handler relies on.
            m_headerStrings = new List<string>(m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields.Count + 1);
            m_headerStrings.Add("ID");
            foreach (CEventLoggingField eventLoggingField in m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields)
            {
                m_headerStrings.Add(CEventLoggingSif.controlLanguageManager.getString(eventLoggingField.name));
            }
            
            // Columns[i] must already exist; init creates exactly one column per header string
            // before calling this.
            for(int i = 0; i < m_headerStrings.Count; i++)
            {
                m_ctrlGridView.Columns[i].Header = m_headerStrings[i];                
                if(m_ctrlGridView.Columns[i].Header.ToString() == "ID")
                {
                    m_ctrlGridView.Columns[i].Width = ID_COLUMN_WIDTH;
                }
            }
        }
        #endregion IfSIF4GUI members

        #region ITvPrintWithRect Members
        public WM_PrintDelegate WM_PrintEvent { get; set; }

        /// <summary>
        /// guiObject returns this control, so the null branch is not reached as the code stands;
        /// the control is converted through FrameworkElement into CWPFInvokeWrapper.
        /// </summary>
        public IInvokeObject invokeObject
        {
            get
            {
                if (guiObject == null)
                {
                    return null;
                }
                return (CWPFInvokeWrapper)(FrameworkElement)guiObject;
            }
        }
        #endregion ITvPrintWithRect Members

        #region IfSIF4PrintWithRect Members
        public object getMinPrintSize()
        {
            // An empty log asks for no print area.
            if (m_eventLoggingSIF.createEventLoggingItemsList().Count == 0)
            {
                return new Size(0, 0);
            }
            // 20 units plus 12 per row, counting one extra for the header, with width fixed at 624
            // and height capped at 632; 10 items give 20 + 11 × 12 = 152, and 60 items give 752,
            // which is capped to 632.
            int height = (20 + ((m_eventLoggingSIF.createEventLoggingItemsList().Count + 1) * 12));
            if (height < 632)
            {
                return new Size(624, height);
            }
            else
            {
                return new Size(624, 632);
            }            
        }

        public void print(object a_graphics, object a_Rect)
        {
            DrawingContext drawingContext = (DrawingContext)a_graphics;

            if (m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields == null ||
                m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields.Count == 0)
            {
                return;
            }

            Pen pen = new Pen(Brushes.Black, 1);

            int height = TEXT_BOX_MARGIN;
            int width = TEXT_BOX_MARGIN;
            int lineCount = 1;
            // Number of rows that fit: each row takes PRINT_SIZE + 2 = 12 units, with one row left
            // for the header; a height of 632 gives (632 - 20) / 12 - 1 = 50.
            double maxLines = Math.Round((((Rect)a_Rect).Height - (2 * TEXT_BOX_MARGIN)) / (PRINT_SIZE + 2) - 1);

            // fill item string list, clear list after each print action
            List<Dictionary<string, string>> eventLoggingItems = new List<Dictionary<string, string>>();


            // Text lengths.
            Dictionary<string, string> baseHeaderStringList = new Dictionary<string, string>();

            // Field names are the keys, each starting with its localized header; the loop below
            // replaces it with any longer translated value, so each column is measured by its
            // widest text.
            foreach (CEventLoggingField eventLoggingField in m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields)
            {
                baseHeaderStringList.Add(eventLoggingField.name, CEventLoggingSif.controlLanguageManager.getString(eventLoggingField.name));
            }


            IList<IBaseParameter[]> eventLoggingItemsList = m_eventLoggingSIF.createEventLoggingItemsList();
            // Collects translated values only for the rows that will fit, stopping at maxLines or
            // the end of the items.
            for (; lineCount <= eventLoggingItemsList.Count && lineCount <= maxLines; lineCount++)
            {
                Dictionary<string, string>  printList = new Dictionary<string, string>();

                int eventLoggingFieldsIndex = 0;
                foreach (CEventLoggingField eventLoggingField in m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields)
                {
                    IBaseParameter baseParameter = eventLoggingItemsList[lineCount - 1][eventLoggingFieldsIndex];
                    string translate = m_eventLoggingSIF.translateEventLoggingItem(baseParameter, eventLoggingField.name);
                    printList.Add(eventLoggingField.name, translate); 

                    if (!baseHeaderStringList.ContainsKey(eventLoggingField.name))
                    {
                        baseHeaderStringList.Add(eventLoggingField.name, translate);
                    }
                    else
                    {
                        if(baseHeaderStringList[eventLoggingField.name].Length < translate.Length)
                        {
                            baseHeaderStringList[eventLoggingField.name] = translate;
                        }
                    }                    
                    eventLoggingFieldsIndex++;
                }
                eventLoggingItems.Add(printList);
            }

            Dictionary<string, double> calculatedFieldColumnsTextWidth = new Dictionary<string, double>();
            double fieldTextWidthSum = 0;
            foreach (KeyValuePair<string, string> keyValuePair in baseHeaderStringList)
            {
                // Measures each column's widest text in Verdana at the print size, using this
                // control's DPI.
                FormattedText headerText = new FormattedText(keyValuePair.Value, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Verdana"), PRINT_SIZE, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                fieldTextWidthSum += headerText.Width;
                calculatedFieldColumnsTextWidth.Add(keyValuePair.Key, headerText.Width);               
            }
           
            // Line width less both margins and the ID column; with a width of 624 this is 624 - 20
            // - 30 = 574.
            double availableLineSpace = ((Rect)a_Rect).Width - (2 * TEXT_BOX_MARGIN) - (ID_PRINT_COLUMN_WIDTH);
            double availableTextSpace = 0;
            double gridViewTextLineWidth = m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields.Sum((CEventLoggingField elf) => { return calculatedFieldColumnsTextWidth[elf.name]; });
            int fieldColumnBetweenLineSpace = (m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields.Count - 1) * (TEXT_BOX_MARGIN);
            // Takes away one gap of TEXT_BOX_MARGIN between each pair of fields; for example 4
            // fields leave 574 - 30 = 544 for text.
            availableTextSpace = availableLineSpace - availableTextSpace - fieldColumnBetweenLineSpace;

            // Scales every column by the same factor so that columns and gaps fill the line
            // exactly; a measured total of 680 in 544 units of space gives 0.8.
            double scaleFactor = availableTextSpace / gridViewTextLineWidth;

            fieldTextWidthSum = 0;
            foreach (CEventLoggingField eventLoggingField in m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields)
            {
                double temp = calculatedFieldColumnsTextWidth[eventLoggingField.name];
                calculatedFieldColumnsTextWidth[eventLoggingField.name] = temp * scaleFactor;
                fieldTextWidthSum += calculatedFieldColumnsTextWidth[eventLoggingField.name];
            }
            
            // ID header
            drawText(drawingContext, "ID", new Point(width, height));
            width += ID_PRINT_COLUMN_WIDTH;
            // set Headers
            foreach (CEventLoggingField eventLoggingField in m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields)
            {
                string translate = CEventLoggingSif.controlLanguageManager.getString(eventLoggingField.name);
                drawText(drawingContext, translate, new Point(width + calculatedFieldColumnsTextWidth[eventLoggingField.name], height), PRINT_SIZE, FlowDirection.RightToLeft, calculatedFieldColumnsTextWidth[eventLoggingField.name]);
                width += (int)calculatedFieldColumnsTextWidth[eventLoggingField.name] + TEXT_BOX_MARGIN;
            }

            // First line
            drawingContext.DrawLine(pen, new Point(1 * LINE_MARGIN, height + TEXT_BOX_MARGIN + LINE_MARGIN_TO_TEXT), new Point(((Rect)a_Rect).Width - (1 * LINE_MARGIN), height + TEXT_BOX_MARGIN + LINE_MARGIN_TO_TEXT));
            // The header rule sits at 10 + 10 + 2 = 22; rows below start from height 12.
            height += LINE_MARGIN_TO_TEXT;

            // Each row moves down 12 units, draws a rule across the page, then draws an ID counted
            // from 1 as "00" (1 becomes "01") and the field values. The loop ends when rows run
            // out or the next row would go below the bottom margin.
            lineCount = 1;
            //draw row content
            for (; (height < ((Rect)a_Rect).Height - TEXT_BOX_MARGIN - TEXT_BOX_MARGIN - LINE_MARGIN_TO_TEXT) &&
                lineCount <= eventLoggingItems.Count; )
            {
                // start new line, draw line
                height += PRINT_SIZE + LINE_MARGIN_TO_TEXT;
                drawingContext.DrawLine(pen, new Point(1 * LINE_MARGIN, height), new Point(((Rect)a_Rect).Width - (1 * LINE_MARGIN), height));
                width = TEXT_BOX_MARGIN;

                // set ID
                string id = lineCount.ToString("00");

                drawText(drawingContext, id, new Point(width, height));
                width += ID_PRINT_COLUMN_WIDTH;

                // set item content
                foreach (CEventLoggingField eventLoggingField in m_eventLoggingSIF.eventLoggingConfiguration.eventLoggingFields)
                {
                    string itemString = eventLoggingItems[lineCount - 1][eventLoggingField.name];

                    // With right-to-left flow the point is the column's right edge, so the value
                    // is drawn from that edge inward and limited to one line of the column width.
                    drawText(drawingContext, itemString, new Point(width + calculatedFieldColumnsTextWidth[eventLoggingField.name], height), PRINT_SIZE, FlowDirection.RightToLeft, calculatedFieldColumnsTextWidth[eventLoggingField.name]);
                    // The width is cut to a whole number before the gap is added, so columns can
                    // drift left by under one unit each.
                    width += (int)calculatedFieldColumnsTextWidth[eventLoggingField.name] + TEXT_BOX_MARGIN;
                }
                lineCount++;
            }
        }

        /// <summary>
        /// draw text on printed layout
        /// </summary>
        /// <param name="a_dc">drawing context</param>
        /// <param name="a_strText">text to print</param>
        /// <param name="a_point">offset in layout</param>
        private void drawText(DrawingContext a_dc, string a_strText, Point a_point)
        {
            // NaN means no width limit, so the text is drawn left to right at its natural width.
            drawText(a_dc, a_strText, a_point, PRINT_SIZE, FlowDirection.LeftToRight, double.NaN);
        }

        private void drawText(DrawingContext a_dc, string a_strText, Point a_point, double a_maxTextWidth)
        {
            drawText(a_dc, a_strText, a_point, PRINT_SIZE, FlowDirection.LeftToRight, a_maxTextWidth);
        }

        /// <summary>
        /// Every print text uses Verdana, en-us formatting and black; a given maximum width limits
        /// the text to that width and a single line.
        /// </summary>
        private void drawText(DrawingContext a_dc, string a_strText, Point a_point, double a_printSize, FlowDirection a_flowDirection, double a_maxTextWidth)
        {
            FormattedText ft = new FormattedText(a_strText, CultureInfo.GetCultureInfo("en-us"), a_flowDirection, new Typeface("Verdana"), a_printSize, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            if (!double.IsNaN(a_maxTextWidth))
            {
                ft.MaxTextWidth = a_maxTextWidth;
                ft.MaxLineCount = 1;
            }
            a_dc.DrawText(ft, a_point);
        }


        #endregion IfSIF4PrintWithRect Members

        #region constants
        /// <summary>
        /// Print layout sizes in WPF units: the margin around the table and between columns, the
        /// inset of the rules, the font size, the ID column width and the gap between a rule and
        /// its text.
        /// </summary>
        private const int TEXT_BOX_MARGIN = 10;
        private const int LINE_MARGIN = 5;
        private const int PRINT_SIZE = 10;
        private const int ID_PRINT_COLUMN_WIDTH = 30;
        private const int LINE_MARGIN_TO_TEXT = 2;
        #endregion constants

        public void Dispose()
        {
        }
    }
    #endregion InterfaceClass

}
