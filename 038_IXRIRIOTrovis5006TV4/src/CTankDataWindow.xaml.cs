/*
 * Shows one tank record from a CTurboDataTable and writes an edited record into a table. After
 * dataTable is set, loading the window fills labelItems with each row's Kennzeichen value and
 * selects entry 0. The combo box's selection handler then passes the chosen index to loadDataRow,
 * which copies that row's columns into the dependency properties the XAML binds to through
 * DataContext. saveDataRow goes the other way: it adds any missing columns to the given table,
 * replaces a row with the same nameID only after the user confirms, and appends the property
 * values as a new row. Errors are shown through the message box provider taken from the
 * IApplicationInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;


namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Interaction logic for CTankDataWindow.xaml
    /// </summary>
    public partial class CTankDataWindow : Window
    {
        /// <summary>
        /// Source table for reading. Window_Loaded skips all loading while it is null, so it must
        /// be set before the window is shown; saveDataRow writes to its own argument instead.
        /// </summary>
        public CTurboDataTable dataTable { get; set; }

        /// <summary>
        /// Column names in the table. saveDataRow creates each one it does not find, and
        /// loadDataRow looks each one up by name with indexOfColumn.
        /// </summary>
        private const string STR_DB_COL_MEDIA = "Media";
        private const string STR_DB_COL_KENNZEICHEN = "Kennzeichen";
        private const string STR_DB_COL_WINKEL = "Winkel";
        private const string STR_DB_COL_RADIUS_R = "Radius_R";
        private const string STR_DB_COL_RADIUS_RHO = "Radius_rho";
        private const string STR_DB_COL_DURCHMESSER = "Durchmesser";
        private const string STR_DB_COL_LAENGE = "Laenge";
        private const string STR_DB_COL_BODENFORM = "Bodenform";
        private const string STR_DB_COL_ZUL_FUELLGRAD = "Zul_Fuellgrad(%)";

        /// <summary>
        /// Kennzeichen value of the shown row, which saveDataRow uses as the key to find an
        /// existing row. It shows "MYNAME" until a row is loaded.
        /// </summary>
        public static DependencyProperty nameIDProperty = DependencyProperty.Register("nameID", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("MYNAME"));
        public string nameID
        {
            get { return (string)GetValue(nameIDProperty); }
            set { SetValue(nameIDProperty, value); }
        }

        /// <summary>
        /// Media value, cut to at most 15 characters when loaded from a row.
        /// </summary>
        public static DependencyProperty displayNameProperty = DependencyProperty.Register("displayName", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("MYNAME"));
        public string displayName
        {
            get { return (string)GetValue(displayNameProperty); }
            set { SetValue(displayNameProperty, value); }
        }

        /// <summary>
        /// Geometry values are held as strings, copied straight from and back to the table cells,
        /// so this class does no parsing or range checks on them. They show "0.0" until a row
        /// loads.
        /// </summary>
        public static DependencyProperty diameterProperty = DependencyProperty.Register("diameter", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("0.0"));
        public string diameter
        {
            get { return (string)GetValue(diameterProperty); }
            set { SetValue(diameterProperty, value); }
        }

        public static DependencyProperty lengthProperty = DependencyProperty.Register("length", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("0.0"));
        public string length
        {
            get { return (string)GetValue(lengthProperty); }
            set { SetValue(lengthProperty, value); }
        }

        public static DependencyProperty angleProperty = DependencyProperty.Register("angle", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("0.0"));
        public string angle
        {
            get { return (string)GetValue(angleProperty); }
            set { SetValue(angleProperty, value); }
        }

        /// <summary>
        /// Bottom form as a number; the only property that is not a string, so it is converted on
        /// both load and save.
        /// </summary>
        public static DependencyProperty bottomProperty = DependencyProperty.Register("bottom", typeof(int), typeof(CTankDataWindow), new FrameworkPropertyMetadata(0));
        public int bottom
        {
            get { return (int)GetValue(bottomProperty); }
            set { SetValue(bottomProperty, value); }
        }

        public static DependencyProperty bottomRadiusProperty = DependencyProperty.Register("bottomRadius", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("0.0"));
        public string bottomRadius
        {
            get { return (string)GetValue(bottomRadiusProperty); }
            set { SetValue(bottomRadiusProperty, value); }
        }

        public static DependencyProperty cornerRadiusProperty = DependencyProperty.Register("cornerRadius", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("0.0"));
        public string cornerRadius
        {
            get { return (string)GetValue(cornerRadiusProperty); }
            set { SetValue(cornerRadiusProperty, value); }
        }

        public static DependencyProperty fillingLevelProperty = DependencyProperty.Register("fillingLevel", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("0.0"));
        public string fillingLevel
        {
            get { return (string)GetValue(fillingLevelProperty); }
            set { SetValue(fillingLevelProperty, value); }
        }
        /// <summary>
        /// Kennzeichen of each row in table order, so a combo box index equals the row index that
        /// loadDataRow expects.
        /// </summary>
        public static DependencyProperty labelItemsProperty = DependencyProperty.Register("labelItems", typeof(IList<string>), typeof(CTankDataWindow), new FrameworkPropertyMetadata(null));
        public IList<string> labelItems
        {
            get { return (IList<string>)GetValue(labelItemsProperty); }
            set { SetValue(labelItemsProperty, value); }
        }

        /// <summary>
        /// Window_Loaded fills labelItems only when this is true. It defaults to false, so the
        /// caller has to set it to get the list.
        /// </summary>
        public static DependencyProperty isLoadingDataProperty = DependencyProperty.Register("isLoadingData", typeof(bool), typeof(CTankDataWindow), new FrameworkPropertyMetadata(false));
        public bool isLoadingData
        {
            get { return (bool)GetValue(isLoadingDataProperty); }
            set { SetValue(isLoadingDataProperty, value); }
        }

        /// <summary>
        /// Supplies the message box provider and the title used for every error and question
        /// dialog.
        /// </summary>
        private IApplicationInfo m_applicationInfo;

        /// <summary>
        /// The window is its own DataContext, which lets the XAML bind to the properties above. The
        /// icon is copied from Application.Current.MainWindow, so a main window must exist.
        /// </summary>
        public CTankDataWindow(IApplicationInfo a_applicationInfo)
        {
            InitializeComponent();

            this.Icon = Application.Current.MainWindow.Icon;
            CStaticLanguage.rm.translateControl(this);
            this.DataContext = this;
            this.m_applicationInfo = a_applicationInfo;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.dataTable == null) { return; }

            // only load data if label combox did not load data before
            if (!isLoadingData) return;

            // The array is sized to the row count first and then filled in place. A row whose read
            // throws IOException keeps a null label and shows one error box, and the loop goes on
            // with the next row.
            labelItems = new string[this.dataTable.getRowCount()];
            for (int nRowIndex = 0; nRowIndex < this.dataTable.getRowCount(); nRowIndex++)
            {
                try
                {
                    string[] rowData = this.dataTable.getRow(nRowIndex);
                    this.labelItems[nRowIndex] = rowData[this.dataTable.indexOfColumn(STR_DB_COL_KENNZEICHEN)];
                }
                catch (IOException ex)
                {
                    // The cast expects the value stored under "MessageBoxProvider" to implement
                    // IMessageBoxProvider; any other type throws InvalidCastException.
                    IMessageBoxProvider msgBox = (IMessageBoxProvider)this.m_applicationInfo.getAdditionalValue("MessageBoxProvider");
                    msgBox.Show(ex.Message, this.m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error);
                }
            }

            // Setting index 0 lets the selection handler load the first row into the properties.
            m_ctrlLabelComboBox.SelectedIndex = 0;
        }
        
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Copies one row into the bound properties by column name. An index outside 0 to row count
        /// minus one returns without change, which covers -1 when the combo box has nothing
        /// selected. For a table of 4 rows, indexes 0 to 3 load and 4 returns.
        /// </summary>
        private void loadDataRow(int a_nRowIndex)
        {
            if (a_nRowIndex < 0 || this.dataTable.getRowCount() <= a_nRowIndex) { return; }

            try
            {
                string[] dataRow = this.dataTable.getRow(a_nRowIndex);
                nameID = dataRow[this.dataTable.indexOfColumn(STR_DB_COL_KENNZEICHEN)];
                displayName = dataRow[this.dataTable.indexOfColumn(STR_DB_COL_MEDIA)];
                // Example: a 20-character Media text keeps its first 15 characters, and shorter
                // names stay whole. Only the loaded value is cut; a value set later is saved
                // unchanged.
                if (displayName.Length > 15) { displayName = displayName.Substring(0, 15); }
                diameter = dataRow[this.dataTable.indexOfColumn(STR_DB_COL_DURCHMESSER)];
                length = dataRow[this.dataTable.indexOfColumn(STR_DB_COL_LAENGE)];
                angle = dataRow[this.dataTable.indexOfColumn(STR_DB_COL_WINKEL)];
                // The bottom form is the only field parsed to a number. An empty or non-integer
                // value falls back to 0.
                int nBottom;
                bottom = int.TryParse(dataRow[this.dataTable.indexOfColumn(STR_DB_COL_BODENFORM)], out nBottom) ? nBottom : 0;
                bottomRadius = dataRow[this.dataTable.indexOfColumn(STR_DB_COL_RADIUS_R)];
                cornerRadius = dataRow[this.dataTable.indexOfColumn(STR_DB_COL_RADIUS_RHO)];
                fillingLevel = dataRow[this.dataTable.indexOfColumn(STR_DB_COL_ZUL_FUELLGRAD)];
            }
            catch (IOException ex)
            {
                IMessageBoxProvider msgBox = (IMessageBoxProvider)this.m_applicationInfo.getAdditionalValue("MessageBoxProvider");
                msgBox.Show(ex.Message, this.m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Keeps the shown fields in step with the combo box, so each new selection reloads that
        /// row.
        /// </summary>
        private void m_ctrlLabelComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            loadDataRow(m_ctrlLabelComboBox.SelectedIndex);
        }

        /// <summary>
        /// Writes the current properties as one row of a_table. It returns true when saved, or
        /// false when the user declines to overwrite. Missing columns are added first, so an empty
        /// table gets all nine before any lookup. Columns added here remain even if the save is
        /// then cancelled.
        /// </summary>
        public bool saveDataRow(CTurboDataTable a_table)
        {
            if (!a_table.containsColumn(STR_DB_COL_KENNZEICHEN))
            {
                a_table.addColumn(STR_DB_COL_KENNZEICHEN);
            }

            if (!a_table.containsColumn(STR_DB_COL_MEDIA))
            {
                a_table.addColumn(STR_DB_COL_MEDIA);
            }

            if (!a_table.containsColumn(STR_DB_COL_DURCHMESSER))
            {
                a_table.addColumn(STR_DB_COL_DURCHMESSER);
            }

            if (!a_table.containsColumn(STR_DB_COL_LAENGE))
            {
                a_table.addColumn(STR_DB_COL_LAENGE);
            }

            if (!a_table.containsColumn(STR_DB_COL_WINKEL))
            {
                a_table.addColumn(STR_DB_COL_WINKEL);
            }

            if (!a_table.containsColumn(STR_DB_COL_BODENFORM))
            {
                a_table.addColumn(STR_DB_COL_BODENFORM);
            }

            if (!a_table.containsColumn(STR_DB_COL_RADIUS_R))
            {
                a_table.addColumn(STR_DB_COL_RADIUS_R);
            }

            if (!a_table.containsColumn(STR_DB_COL_RADIUS_RHO))
            {
                a_table.addColumn(STR_DB_COL_RADIUS_RHO);
            }

            if (!a_table.containsColumn(STR_DB_COL_ZUL_FUELLGRAD))
            {
                a_table.addColumn(STR_DB_COL_ZUL_FUELLGRAD);
            }

            bool bSave = true;
            // Check existing data
            int nRowIndex = a_table.findRowIndex(a_table.indexOfColumn(STR_DB_COL_KENNZEICHEN), this.nameID);
            if (nRowIndex >= 0)
            {
                // The question text has $DBITEMNAME$ replaced with nameID, so the user sees which
                // entry would be replaced.
                string sQaMsg = CStaticLanguage.rm.getString("strDataOverwrite").Replace("$DBITEMNAME$", this.nameID);

                IMessageBoxProvider msgBox = (IMessageBoxProvider)this.m_applicationInfo.getAdditionalValue("MessageBoxProvider");
                ProviderMessageBoxResultEx msgBoxRes = msgBox.Show(sQaMsg, this.m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Error);

                // On OK the old row is removed and the new values are appended, so the entry moves
                // to the last position instead of keeping its place.
                if (msgBoxRes == ProviderMessageBoxResultEx.OK)
                {
                    a_table.deleteRow(nRowIndex);
                }
                else
                {
                    bSave = false;
                }
            }

            if (bSave)
            {
                // add new row
                a_table.addRow();
                // Each write targets getRowCount() - 1, the row just added. Example: 3 rows with a
                // match at index 1 become 2 after the delete and 3 after addRow, so the values go
                // to index 2.
                a_table.setItem(STR_DB_COL_KENNZEICHEN, a_table.getRowCount() - 1, this.nameID);
                a_table.setItem(STR_DB_COL_MEDIA, a_table.getRowCount() - 1, this.displayName);
                a_table.setItem(STR_DB_COL_DURCHMESSER, a_table.getRowCount() - 1, this.diameter);
                a_table.setItem(STR_DB_COL_LAENGE, a_table.getRowCount() - 1, this.length);
                a_table.setItem(STR_DB_COL_WINKEL, a_table.getRowCount() - 1, this.angle);
                // Stored as text like the other columns, and read back with int.TryParse in
                // loadDataRow.
                a_table.setItem(STR_DB_COL_BODENFORM, a_table.getRowCount() - 1, this.bottom.ToString());
                a_table.setItem(STR_DB_COL_RADIUS_R, a_table.getRowCount() - 1, this.bottomRadius);
                a_table.setItem(STR_DB_COL_RADIUS_RHO, a_table.getRowCount() - 1, this.cornerRadius);
                a_table.setItem(STR_DB_COL_ZUL_FUELLGRAD, a_table.getRowCount() - 1, this.fillingLevel);
            }

            // False means a_table holds no new row, although columns may have been added above.
            return bSave;
        }
    }
}
