using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseResourceManager;
using System.Globalization;

namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
	/// Interaction logic for window for the medium data input of Trovis 5006.
	/// </summary>
    public partial class CMediumDataWindow : Window
    {
        #region private definitions

        #region constants

        /// <summary> name of the medium name ID data base column </summary>
        private const string STR_DB_COL_ID = "ID";

        /// <summary> name of the pannel manufacturer data base column </summary>
        private const string STR_DB_COL_HERSTELLER = "Hersteller";
        
        /// <summary> name of the medium name data base column </summary>
        private const string STR_DB_COL_GAS = "Gas";

        /// <summary> name of the medium tank pressure data base column </summary>
        private const string STR_DB_COL_DRUCK = "Druck";

        /// <summary> name of the medium gas density data base column </summary>
        private const string STR_DB_COL_DICHTEGN = "DichteGN";

        /// <summary> name of the medium liquid data base column </summary>
        private const string STR_DB_COL_DICHTEFL = "DichteFL";

        /// <summary> name of the medium tank gas density data base column </summary>
        private const string STR_DB_COL_DICHTEGB = "DichteGB";

        /// <summary> name of the medium line gas density data base column </summary>
        private const string STR_DB_COL_DICHTEGL = "DichteGL";

        /// <summary> name of the medium mixing density data base column </summary>
        private const string STR_DB_COL_MISCHDICHTE = "Mischdichte";

        /// <summary> name of the medium name symbol data base column </summary>
        private const string STR_DB_COL_MEDIA = "Media";

        #endregion

        #region local variables

        /// <summary> reference to the application info </summary>
        private IApplicationInfo m_applicationInfo;

        #endregion

        #endregion
        #region public definitions

        #region variables

        #region data

        /// <summary> the medium data table </summary>
        public CTurboDataTable dataTable
        {
            // Must be assigned before the window is shown. Window_Loaded returns early when it is
            // null, and loadDataRow reads it without a null check.
            get; 
            set;
        }

        /// <summary> the medium name </summary>
        public static DependencyProperty nameIDProperty = DependencyProperty.Register("nameID", typeof(string), typeof(CMediumDataWindow), new FrameworkPropertyMetadata("MYNAME"));
        /// <summary>
        /// Two-way bound to the Name text box. saveDataRow uses it as the key searched in the Gas
        /// column, so renaming it there creates a new entry instead of overwriting the old one.
        /// </summary>
        public string nameID
        {
            get { return (string)GetValue(nameIDProperty); }
            set { SetValue(nameIDProperty, value); }
        }

        /// <summary> the medium manufacturer </summary>
        public static DependencyProperty manufacturerIDProperty = DependencyProperty.Register("manufacturerID", typeof(string), typeof(CMediumDataWindow), new FrameworkPropertyMetadata("MYNAME"));
        public string manufacturerID
        {
            get { return (string)GetValue(manufacturerIDProperty); }
            set { SetValue(manufacturerIDProperty, value); }
        }

        /// <summary> the medium name symbol </summary>
        public static DependencyProperty displayNameProperty = DependencyProperty.Register("displayName", typeof(string), typeof(CMediumDataWindow), new FrameworkPropertyMetadata("MYNAME"));
        public string displayName
        {
            get { return (string)GetValue(displayNameProperty); }
            set { SetValue(displayNameProperty, value); }
        }

        /// <summary> the medium tank pressure </summary>
        public static DependencyProperty tankPressureProperty = DependencyProperty.Register("tankPressure", typeof(double), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(0.0));
        public double tankPressure
        {
            get { return (double)GetValue(tankPressureProperty); }
            set { SetValue(tankPressureProperty, value); }
        }

        /// <summary> the medium liquid density </summary>
        public static DependencyProperty liquidDensityProperty = DependencyProperty.Register("liquidDensity", typeof(double), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(0.0));
        public double liquidDensity
        {
            get { return (double)GetValue(liquidDensityProperty); }
            set { SetValue(liquidDensityProperty, value); }
        }

        /// <summary> the medium mixing density </summary>
        public static DependencyProperty mixingDensityProperty = DependencyProperty.Register("mixingDensity", typeof(double), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(0.0));
        public double mixingDensity
        {
            get { return (double)GetValue(mixingDensityProperty); }
            set { SetValue(mixingDensityProperty, value); }
        }

        /// <summary> the medium gas density </summary>
        public static DependencyProperty gasDensityProperty = DependencyProperty.Register("gasDensity", typeof(double), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(0.0));
        public double gasDensity
        {
            get { return (double)GetValue(gasDensityProperty); }
            set { SetValue(gasDensityProperty, value); }
        }

        /// <summary> the medium tank gas density </summary>
        public static DependencyProperty tankGasDensityProperty = DependencyProperty.Register("tankGasDensity", typeof(double), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(0.0));
        public double tankGasDensity
        {
            get { return (double)GetValue(tankGasDensityProperty); }
            set { SetValue(tankGasDensityProperty, value); }
        }

        /// <summary> the medium line gas density </summary>
        public static DependencyProperty lineGasDensityProperty = DependencyProperty.Register("lineGasDensity", typeof(double), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(0.0));
        public double lineGasDensity
        {
            get { return (double)GetValue(lineGasDensityProperty); }
            set { SetValue(lineGasDensityProperty, value); }
        }

        /// <summary> indicates whether medium data is loading </summary>
        public static DependencyProperty isLoadingDataProperty = DependencyProperty.Register("isLoadingData", typeof(bool), typeof(CMediumDataWindow));
        /// <summary>
        /// Window_Loaded fills the list only when this is true. With it false, the list stays empty
        /// and no row is loaded into the detail fields.
        /// </summary>
        public bool isLoadingData
        {
            get { return (bool)GetValue(isLoadingDataProperty); }
            set { SetValue(isLoadingDataProperty, value); }
        }

        /// <summary> the list of medium data rows </summary>
        public static DependencyProperty mediumDataListProperty = DependencyProperty.Register("mediumDataList", typeof(IList<CMediumDataRow>), typeof(CMediumDataWindow));
        /// <summary>
        /// Holds one entry per table row, in table order. The list view's SelectedIndex is
        /// therefore passed straight to loadDataRow as a table row index, and the two must stay
        /// aligned.
        /// </summary>
        public IList<CMediumDataRow> mediumDataList
        {
            get { return (IList<CMediumDataRow>)GetValue(mediumDataListProperty); }
            set { SetValue(mediumDataListProperty, value); }
        }
        #endregion

        #endregion
        #region methods

        /// <summary>
        /// constructor of the medium data window for Trovis 5006
        /// </summary>
        /// <param name="a_applicationInfo"> application info </param>
        ///
        public CMediumDataWindow( IApplicationInfo a_applicationInfo)
        { 
            // add any constructor code after initializedComponent call
            InitializeComponent();
            // Relies on Application.Current.MainWindow being set when this window is created.
            this.Icon = Application.Current.MainWindow.Icon;
            CStaticLanguage.rm.translateControl(this);

            // The window is its own binding source, so the XAML bindings resolve to the dependency
            // properties and the list declared on this class.
            this.DataContext = this;
            m_applicationInfo = a_applicationInfo;
        }

        /// <summary>
        /// save the current data row to the medium database
        /// </summary>
        /// <param name="a_table"> database table object </param>
        /// <returns> return true if the save operation is sucessful </returns>
        public bool saveDataRow(CTurboDataTable a_table)
        {
            // Stays true unless the user declines to overwrite an existing entry. The caller uses
            // it to decide whether the save went ahead.
            bool bReturn = true;
            try
            {
                // Makes sure every column exists before any lookup, so indexOfColumn and setItem
                // below always find their column, even on a newly created table.
                if (a_table.containsColumn(STR_DB_COL_ID) == false)
                {
                    a_table.addColumn(STR_DB_COL_ID);
                }
                if (a_table.containsColumn(STR_DB_COL_HERSTELLER) == false)
                {
                    a_table.addColumn(STR_DB_COL_HERSTELLER);
                }
                if (a_table.containsColumn(STR_DB_COL_GAS) == false)
                {
                    a_table.addColumn(STR_DB_COL_GAS);
                }
                if (a_table.containsColumn(STR_DB_COL_DRUCK) == false)
                {
                    a_table.addColumn(STR_DB_COL_DRUCK);
                }
                if (a_table.containsColumn(STR_DB_COL_DICHTEGN) == false)
                {
                    a_table.addColumn(STR_DB_COL_DICHTEGN);
                }
                if (a_table.containsColumn(STR_DB_COL_DICHTEFL) == false)
                {
                    a_table.addColumn(STR_DB_COL_DICHTEFL);
                }
                if (a_table.containsColumn(STR_DB_COL_DICHTEGB) == false)
                {
                    a_table.addColumn(STR_DB_COL_DICHTEGB);
                }
                if (a_table.containsColumn(STR_DB_COL_DICHTEGL) == false)
                {
                    a_table.addColumn(STR_DB_COL_DICHTEGL);
                }
                if (a_table.containsColumn(STR_DB_COL_MISCHDICHTE) == false)
                {
                    a_table.addColumn(STR_DB_COL_MISCHDICHTE);
                }
                if (a_table.containsColumn(STR_DB_COL_MEDIA) == false)
                {
                    a_table.addColumn(STR_DB_COL_MEDIA);
                }     
           
                // check for existing medium name data
                int index = a_table.findRowIndex(a_table.indexOfColumn(STR_DB_COL_GAS), nameID);
                // An entry with the same Gas name already exists. It is deleted and a fresh row is
                // appended below, rather than edited in place.
                if (index >= 0)
                {
                    string sMessage = CStaticLanguage.rm.getString("strDataOverwrite").Replace("$DBITEMNAME$", nameID);
                    IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider");
                    ProviderMessageBoxResultEx mbr = messageBoxProvider.Show(sMessage, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Error);
                    // Only an Ok result deletes the old row. Any other answer cancels the save and
                    // leaves the table unchanged.
                    if (mbr == ProviderMessageBoxResultEx.OK)
                    {
                        a_table.deleteRow(index);
                    }
                    else
                    {
                        bReturn = false;
                    }

                }  

                if(bReturn)
                {
                    // Sorting by ID puts the row meant to hold the highest ID last. The new ID is
                    // that value plus one, e.g. a last ID of "41" gives "42". An empty table
                    // starts from zero, so its first row gets "1"; otherwise the last row's ID
                    // must parse as an integer. A
                    // FormatException from int.Parse is not caught by the IOException handler
                    // below.
                    a_table.sort(STR_DB_COL_ID);
                    int nLastIndex = 0;
                    if (a_table.getRowCount() > 0)
                    {
                        string[] lastRow = a_table.getRow(a_table.getRowCount()-1);
                        nLastIndex = int.Parse(lastRow[a_table.indexOfColumn(STR_DB_COL_ID)], NumberStyles.Integer, CultureInfo.InvariantCulture);
                    }
                    string sNewIndex = (++nLastIndex).ToString();

                    // The row count is re-read after addRow, so every setItem call below targets
                    // the newly appended last row.
                    a_table.addRow();
                    a_table.setItem(STR_DB_COL_ID, a_table.getRowCount() - 1, sNewIndex);
                    a_table.setItem(STR_DB_COL_GAS, a_table.getRowCount() - 1, nameID);
                    a_table.setItem(STR_DB_COL_HERSTELLER, a_table.getRowCount() - 1, manufacturerID);
                    a_table.setItem(STR_DB_COL_MEDIA, a_table.getRowCount() - 1, displayName);
                    // The double values are written with the current culture, so a comma decimal
                    // separator may be stored. convertStringToDouble accepts a comma when the row
                    // is read back.
                    a_table.setItem(STR_DB_COL_DRUCK, a_table.getRowCount() - 1, tankPressure.ToString());
                    a_table.setItem(STR_DB_COL_DICHTEFL, a_table.getRowCount() - 1, liquidDensity.ToString());
                    a_table.setItem(STR_DB_COL_MISCHDICHTE, a_table.getRowCount() - 1, mixingDensity.ToString());
                    a_table.setItem(STR_DB_COL_DICHTEGN, a_table.getRowCount() - 1, gasDensity.ToString());
                    a_table.setItem(STR_DB_COL_DICHTEGB, a_table.getRowCount() - 1, tankGasDensity.ToString());
                    a_table.setItem(STR_DB_COL_DICHTEGL, a_table.getRowCount() - 1, lineGasDensity.ToString());                    
                }
                
            }
            catch (System.IO.IOException except)
            {
                // Only IOException is reported here. Other exceptions propagate to the caller.
                IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider");
                messageBoxProvider.Show(except.Message, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error);
            }

            return bReturn;                 
        }
        #region GUI events

        /// <summary>
        /// GUI event for loading data into the medium data window
        /// </summary>
        /// <param name="sender"> the sender object </param>
        /// <param name="e"> not used </param>
        ///
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a table there is nothing to list, so the window stays empty.
            if (dataTable == null)
                return;
            if (isLoadingData)
            {                       
                // An array sized to the row count, so list positions match table row indices.
                mediumDataList = new CMediumDataRow[dataTable.getRowCount()];
                for (int i = 0; i < dataTable.getRowCount(); i++)
                {
                    // A failing row is reported and skipped; its list entry stays null, and the
                    // loop continues with the next row.
                    try
                    {
                        string[] row = dataTable.getRow(i);
                        mediumDataList[i] = new CMediumDataRow();
                        mediumDataList[i].mediumName = row[dataTable.indexOfColumn(STR_DB_COL_GAS)];
                        mediumDataList[i].mediumPressure = row[dataTable.indexOfColumn(STR_DB_COL_DRUCK)];
                        mediumDataList[i].mediumLiquidDensity = row[dataTable.indexOfColumn(STR_DB_COL_DICHTEFL)];
                    }
                    catch (System.IO.IOException ex)
                    {
                        IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider");
                        messageBoxProvider.Show(ex.Message, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error);

                    }
                }
                // Selecting the first entry raises SelectionChanged, which fills the detail fields
                // from table row 0.
                m_ctrlListView.SelectedIndex = 0;

            }
        }

        /// <summary>
        /// convert a string to a double value 
        /// </summary>
        /// <param name="a_strValue"> the string value </param>
        /// <returns> returns the double value described by the string </returns>
        /// <exception cref="FormatException">
        ///			thrown if the string doesnt contain a double value
        ///	</exception>
        ///
        private double convertStringToDouble(string a_strValue)
        {
            // Parses with the invariant culture after turning commas into dots, so both "1,5" and
            // "1.5" give 1.5. A value carrying a thousands separator, such as "1,234.5", becomes
            // "1.234.5" and throws a FormatException.
            NumberStyles ns = NumberStyles.Float;
            CultureInfo cultureInfo = CultureInfo.InvariantCulture;
            return double.Parse(a_strValue.Replace(',', '.'), ns, cultureInfo);
        }

        /// <summary>
        /// input a medium data row
        /// </summary>
        /// <param name="a_nRowIndex"> the row index </param>
        ///
        private void loadDataRow(int a_nRowIndex)
        {
            // SelectedIndex is -1 when the selection is cleared. Out-of-range indices leave the
            // current field values untouched.
            if (a_nRowIndex < 0 || dataTable.getRowCount() <= a_nRowIndex)
            {
                return;
            }

            try
            {
                string[] row = dataTable.getRow(a_nRowIndex);

                displayName = row[dataTable.indexOfColumn(STR_DB_COL_MEDIA)];

                // The display name is cut to its first 8 characters, e.g. an 11-character name
                // keeps only the first 8. The shortened value is what saveDataRow writes back.
                if (displayName.Length > 8)
                {
                    displayName = displayName.Substring(0, 8);
                }

                // A non-numeric cell throws a FormatException. It is not caught by the IOException
                // handler, and fields already set above keep their new values.
                tankPressure = convertStringToDouble(row[dataTable.indexOfColumn(STR_DB_COL_DRUCK)]);
                liquidDensity = convertStringToDouble(row[dataTable.indexOfColumn(STR_DB_COL_DICHTEFL)]);
                mixingDensity = convertStringToDouble(row[dataTable.indexOfColumn(STR_DB_COL_MISCHDICHTE)]);
                gasDensity = convertStringToDouble(row[dataTable.indexOfColumn(STR_DB_COL_DICHTEGN)]);
                tankGasDensity = convertStringToDouble(row[dataTable.indexOfColumn(STR_DB_COL_DICHTEGB)]);
                lineGasDensity = convertStringToDouble(row[dataTable.indexOfColumn(STR_DB_COL_DICHTEGL)]);
            }
            catch (System.IO.IOException ex)
            {
                IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider");
                messageBoxProvider.Show(ex.Message, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error);

            }  
        }

        /// <summary>
        /// GUI event for selecting a new medium data row
        /// </summary>
        /// <param name="sender"> the sender object </param>
        /// <param name="e"> not used </param>
        ///
        private void m_ctrlListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            loadDataRow(m_ctrlListView.SelectedIndex);
        }
        #endregion

        #endregion

        #endregion
    }
}
