/*
 * Backs a WPF overview window that shows a device's gas table, option values and a measuring-range
 * choice, with everything exposed as dependency properties and the window itself as the
 * DataContext for its bindings. The owner constructs it with an application-info object, from
 * which it takes a communication adapter, and must set the DP100 limits and the range read
 * identifier before the window loads. On Loaded it either reads the cell range asynchronously
 * through the adapter or fills the range list at once. The read's result or error handler then
 * calls fillMeasuringRange, which lists the ranges that fit the DP100 limits and colours the info
 * banner. Closing is held back while a read is pending; once it is allowed, the handlers are
 * detached and the adapter is disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Interaktionslogik für COverviewWindow.xaml
    /// </summary>
    /// 
    public partial class COverviewWindow : Window
    {
        IApplicationInfo m_applicationInfo;
        /// <summary>
        /// Adapter fetched from the application info in the constructor. This window subscribes to
        /// its events on load and disposes it when the window is allowed to close, so the window
        /// owns it from construction on.
        /// </summary>
        IEasyCommunicationAdapter m_communication;
        /// <summary>
        /// Set once a close has been requested, so a read result or error that arrives later closes
        /// the window instead of filling the range list.
        /// </summary>
        bool m_bClosing;
        /// <summary>
        /// True from the moment readAsync is issued until its result or error handler runs;
        /// Window_Closing cancels any close while it is set.
        /// </summary>
        bool m_bReadCommandInQueue;

        #region Dependency properties

        /// <summary>
        /// Each binding property below reads and writes one of these registrations. The string
        /// defaults in the metadata are what bound controls show until the code assigns a value.
        /// </summary>
        public static DependencyProperty TAGTextProperty = DependencyProperty.Register("TAGText", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty TAGNameProperty = DependencyProperty.Register("TAGName", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty flowMediumNameProperty = DependencyProperty.Register("flowMediumName", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty flowMediumUnitProperty = DependencyProperty.Register("flowMediumUnit", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty flowMCNProperty = DependencyProperty.Register("flowMCN", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty flowDP0Property = DependencyProperty.Register("flowDP0", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty flowDP100Property = DependencyProperty.Register("flowDP100", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty flowPTankProperty = DependencyProperty.Register("flowPTank", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty legendText1Property = DependencyProperty.Register("legendText1", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYLEGENDTEXT1"));
        public static DependencyProperty legendValue1Property = DependencyProperty.Register("legendValue1", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYALARM1"));
        public static DependencyProperty legendText2Property = DependencyProperty.Register("legendText2", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYLEGENDTEXT1"));
        public static DependencyProperty legendValue2Property = DependencyProperty.Register("legendValue2", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYALARM1"));
        /// <summary>
        /// The default collection in this metadata is created once at registration and would be
        /// shared by every window that never sets its own value, which is why the constructor
        /// assigns a fresh collection.
        /// </summary>
        public static DependencyProperty rangeItemsProperty = DependencyProperty.Register("rangeItems", typeof(ObservableCollection<string>), typeof(COverviewWindow), new FrameworkPropertyMetadata(new ObservableCollection<string>()));
        /// <summary>
        /// Default is null; the constructor replaces it with a nine-row array before any binding or
        /// setMediumData call can read it.
        /// </summary>
        public static DependencyProperty gasDataListProperty = DependencyProperty.Register("gasDataList", typeof(IList<CGasDataRow>), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));
        public static DependencyProperty tankProperty = DependencyProperty.Register("tank", typeof(Drawing), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));
        public static DependencyProperty infoBackgroundBrushProperty = DependencyProperty.Register("infoBackgroundBrush", typeof(Brush), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));
        public static DependencyProperty isMeasuringRangeValidProperty = DependencyProperty.Register("isMeasuringRangeValid", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(false));
        public static DependencyProperty isMeasuringRangeUnknownProperty = DependencyProperty.Register("isMeasuringRangeUnknown", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(false));
        public static DependencyProperty isModeStandardProperty = DependencyProperty.Register("isModeStandard", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(false));
        public static DependencyProperty isModeFlowProperty = DependencyProperty.Register("isModeFlow", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(false));
        public static DependencyProperty isModeFlowCountProperty = DependencyProperty.Register("isModeFlowCount", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(false));
        public static DependencyProperty isModeBasicProperty = DependencyProperty.Register("isModeBasic", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(false));
        public static DependencyProperty optionBargraphTextProperty = DependencyProperty.Register("optionBargraphText", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty optionBargraphValueProperty = DependencyProperty.Register("optionBargraphValue", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty optionRecognitionTextProperty = DependencyProperty.Register("optionRecognitionText", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty optionRecognitionValueProperty = DependencyProperty.Register("optionRecognitionValue", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty optionLCDTextProperty = DependencyProperty.Register("optionLCDText", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty optionLCDValueProperty = DependencyProperty.Register("optionLCDValue", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty optionBatterieTextProperty = DependencyProperty.Register("optionBatterieText", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty optionBatterieValueProperty = DependencyProperty.Register("optionBatterieValue", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty isModeBatterieProperty = DependencyProperty.Register("isModeBatterie", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(false));
        public static DependencyProperty isModeLCDProperty = DependencyProperty.Register("isModeLCD", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(false));
        public static DependencyProperty isRow2TextBoxProperty = DependencyProperty.Register("isRow2TextBox", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(false));

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_applicationInfo">application info object</param>
        /// 
        public COverviewWindow(IApplicationInfo a_applicationInfo)
        {
            // Builds the XAML content and named controls before the window is translated and
            // bound.
            InitializeComponent();
                
            Icon = Application.Current.MainWindow.Icon;

            CStaticLanguage.rm.translateControl(this);
            // With the window as its own DataContext, XAML bindings resolve directly against the
            // dependency properties declared in this class.
            DataContext = this;

            m_applicationInfo = a_applicationInfo;

            isModeStandard = false;
            isModeFlow = false;
            isModeFlowCount = false;
            isModeBasic = false;

            // The adapter is looked up under the key "EasyCommunicationAdapter" and kept for the
            // window's lifetime, including the asynchronous range read started on load.
            m_communication = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
            m_bClosing = false;
            m_bReadCommandInQueue = false;

            // Nine rows, one for each data row that setMediumData copies from every gas column;
            // row names come from the resources strOverviewRow0 to strOverviewRow8.
            gasDataList = new CGasDataRow[9];

            for (int nRow = 0; nRow < 9; nRow++)
            {
                gasDataList[nRow] = new CGasDataRow();
                gasDataList[nRow].name = CStaticLanguage.rm.getString("strOverviewRow" + nRow);
            }

            // each window gets its own list of ranges
            rangeItems = new ObservableCollection<string>();

            // Starting state: no fitting range found yet, cell range -1 so that fillMeasuringRange
            // lists every fitting table range, and the range marked unknown until a concrete cell
            // is shown.
            isMeasuringRangeValid = false;
            cellRange = -1;
            isMeasuringRangeUnknown = true;

            isModeBatterie = false;
            // Overrides the registered default of false, so this flag starts true for every
            // window.
            isRow2TextBox = true;
        }


        #region Request cell range 

        /// <summary>
        /// Stays -1 until the asynchronous read delivers the device's cell range. The value is
        /// passed unchanged to fillMeasuringRange, where a negative number selects the table scan.
        /// </summary>
        private int cellRange { get; set; }
        /// <summary>
        /// Identifier read on load to obtain the cell range. When it equals the empty string, no
        /// read is made and the range list is filled from the table instead.
        /// </summary>
        public string cellRangeSspID { get; set; }
        /// <summary>
        /// Lower and upper DP100 bounds the caller must set before the window loads. A range r fits
        /// when 0.2·r &lt;= minDP100 and 1.1·r &gt;= maxDP100.
        /// </summary>
        public double minDP100 { get; set; }
        public double maxDP100 { get; set; }
        /// <summary>
        /// The ten candidate full-scale ranges, in mbar, scanned by fillMeasuringRange when the
        /// cell range is unknown. The scan loop runs over exactly ten indices, so the list must
        /// hold at least ten entries.
        /// </summary>
        public IList<double> tableRanges = new double[] {60, 100, 160, 250, 400, 600, 1000, 1600, 2500, 3600 };

        #endregion

        #region Binding properties

        //------------------------------------
        // public Bindings for GUI

        public string TAGText
        {
            get { return (string)GetValue(COverviewWindow.TAGTextProperty); }
            set { SetValue(COverviewWindow.TAGTextProperty, value); }
        }

        public string TAGName
        {
            get { return (string)GetValue(COverviewWindow.TAGNameProperty); }
            set { SetValue(COverviewWindow.TAGNameProperty, value); }
        }

        public string flowMediumName
        {
            get { return (string)GetValue(COverviewWindow.flowMediumNameProperty); }
            set { SetValue(COverviewWindow.flowMediumNameProperty, value); }
        }

        public string flowMediumUnit
        {
            get { return (string)GetValue(COverviewWindow.flowMediumUnitProperty); }
            set { SetValue(COverviewWindow.flowMediumUnitProperty, value); }
        }

        public string flowMCN
        {
            get { return (string)GetValue(COverviewWindow.flowMCNProperty); }
            set { SetValue(COverviewWindow.flowMCNProperty, value); }
        }

        public string flowDP0
        {
            get { return (string)GetValue(COverviewWindow.flowDP0Property); }
            set { SetValue(COverviewWindow.flowDP0Property, value); }
        }

        public string flowDP100
        {
            get { return (string)GetValue(COverviewWindow.flowDP100Property); }
            set { SetValue(COverviewWindow.flowDP100Property, value); }
        }

        public string flowPTank
        {
            get { return (string)GetValue(COverviewWindow.flowPTankProperty); }
            set { SetValue(COverviewWindow.flowPTankProperty, value); }
        }

        public string legendText1
        {
            get { return (string)GetValue(COverviewWindow.legendText1Property); }
            set { SetValue(COverviewWindow.legendText1Property, value); }
        }

        public string legendValue1
        {
            get { return (string)GetValue(COverviewWindow.legendValue1Property); }
            set { SetValue(COverviewWindow.legendValue1Property, value); }
        }

        public string legendText2
        {
            get { return (string)GetValue(COverviewWindow.legendText2Property); }
            set { SetValue(COverviewWindow.legendText2Property, value); }
        }

        public string legendValue2
        {
            get { return (string)GetValue(COverviewWindow.legendValue2Property); }
            set { SetValue(COverviewWindow.legendValue2Property, value); }
        }

        /// <summary>
        /// Items of the range combo box. fillMeasuringRange only inserts into this list, never
        /// removes, and then selects index 0.
        /// </summary>
        public ObservableCollection<string> rangeItems
        {
            get { return (ObservableCollection<string>)GetValue(COverviewWindow.rangeItemsProperty); }
            set { SetValue(COverviewWindow.rangeItemsProperty, value); }
        }

        public IList<CGasDataRow> gasDataList
        {
            get { return (IList<CGasDataRow>)GetValue(COverviewWindow.gasDataListProperty); }
            set { SetValue(COverviewWindow.gasDataListProperty, value); }
        }

        /// <summary>
        /// A plain auto-property rather than a dependency property, so assigning it raises no
        /// binding update.
        /// </summary>
        internal IList<CMedium300> mediumList { get; set;  }

        public Drawing tank
        {
            get { return (Drawing)GetValue(COverviewWindow.tankProperty); }
            set { SetValue(COverviewWindow.tankProperty, value); }
        }

        public Brush infoBackgroundBrush
        {
            get { return (Brush)GetValue(COverviewWindow.infoBackgroundBrushProperty); }
            set { SetValue(COverviewWindow.infoBackgroundBrushProperty, value); }
        }

        /// <summary>
        /// Set to true by fillMeasuringRange as soon as one range fits. After construction nothing
        /// in this class sets it back to false.
        /// </summary>
        public bool isMeasuringRangeValid
        {
            get { return (bool)GetValue(COverviewWindow.isMeasuringRangeValidProperty); }
            set { SetValue(COverviewWindow.isMeasuringRangeValidProperty, value); }
        }

        /// <summary>
        /// True while the combo box shows the select-cell prompt rather than a concrete range. The
        /// selection handler keeps it in step with the selected item.
        /// </summary>
        public bool isMeasuringRangeUnknown
        {
            get { return (bool)GetValue(COverviewWindow.isMeasuringRangeUnknownProperty); }
            set { SetValue(COverviewWindow.isMeasuringRangeUnknownProperty, value); }
        }


        /// <summary>
        /// Display-mode flags, all cleared in the constructor so the window starts with no mode
        /// shown.
        /// </summary>
        public bool isModeStandard
        {
            get { return (bool)GetValue(COverviewWindow.isModeStandardProperty); }
            set { SetValue(COverviewWindow.isModeStandardProperty, value); }
        }

        public bool isModeFlow
        {
            get { return (bool)GetValue(COverviewWindow.isModeFlowProperty); }
            set { SetValue(COverviewWindow.isModeFlowProperty, value); }
        }

        public bool isModeFlowCount
        {
            get { return (bool)GetValue(COverviewWindow.isModeFlowCountProperty); }
            set { SetValue(COverviewWindow.isModeFlowCountProperty, value); }
        }

        public bool isModeBasic
        {
            get { return (bool)GetValue(COverviewWindow.isModeBasicProperty); }
            set { SetValue(COverviewWindow.isModeBasicProperty, value); }
        }

        // Option Bargraph binding
        public string optionBargraphText
        {
            get { return (string)GetValue(COverviewWindow.optionBargraphTextProperty); }
            set { SetValue(COverviewWindow.optionBargraphTextProperty, value); }
        }

        public string optionBargraphValue
        {
            get { return (string)GetValue(COverviewWindow.optionBargraphValueProperty); }
            set { SetValue(COverviewWindow.optionBargraphValueProperty, value); }
        }

        // Option Recognition binding
        public string optionRecognitionText
        {
            get { return (string)GetValue(COverviewWindow.optionRecognitionTextProperty); }
            set { SetValue(COverviewWindow.optionRecognitionTextProperty, value); }
        }

        public string optionRecognitionValue
        {
            get { return (string)GetValue(COverviewWindow.optionRecognitionValueProperty); }
            set { SetValue(COverviewWindow.optionRecognitionValueProperty, value); }
        }

        // Option LCD binding
        public string optionLCDText
        {
            get { return (string)GetValue(COverviewWindow.optionLCDTextProperty); }
            set { SetValue(COverviewWindow.optionLCDTextProperty, value); }
        }

        public string optionLCDValue
        {
            get { return (string)GetValue(COverviewWindow.optionLCDValueProperty); }
            set { SetValue(COverviewWindow.optionLCDValueProperty, value); }
        }

        // Option Batterie binding
        public string optionBatterieText
        {
            get { return (string)GetValue(COverviewWindow.optionBatterieTextProperty); }
            set { SetValue(COverviewWindow.optionBatterieTextProperty, value); }
        }

        public string optionBatterieValue
        {
            get { return (string)GetValue(COverviewWindow.optionBatterieValueProperty); }
            set { SetValue(COverviewWindow.optionBatterieValueProperty, value); }
        }

        public bool isModeBatterie
        {
            get { return (bool)GetValue(COverviewWindow.isModeBatterieProperty); }
            set { SetValue(COverviewWindow.isModeBatterieProperty, value); }
        }

        public bool isModeLCD
        {
            get { return (bool)GetValue(COverviewWindow.isModeLCDProperty); }
            set { SetValue(COverviewWindow.isModeLCDProperty, value); }
        }

        public bool isRow2TextBox
        {
            get { return (bool)GetValue(COverviewWindow.isRow2TextBoxProperty); }
            set { SetValue(COverviewWindow.isRow2TextBoxProperty, value); }
        }

        #endregion


        /// <summary>
        /// get alarm text for the given limit
        /// </summary>
        /// <param name="a_nLimit"></param>
        /// <returns></returns>
        /// 
        public string getAlarmText(TMinMaxLimit a_nLimit)
        {
            // Maps the limit to a localized MIN or MAX label. Any other enum value yields the
            // literal "???" instead of an exception.
            switch (a_nLimit)
            {
                case TMinMaxLimit.MIN_MAX_LIMIT_MIN:
                    return CStaticLanguage.rm.getString("strOverviewMIN");
                case TMinMaxLimit.MIN_MAX_LIMIT_MAX:
                    return CStaticLanguage.rm.getString("strOverviewMAX");
                default:
                    return "???";
            }
        }


        /// <summary>
        /// Set up the gas data table which is visible in a gridview area
        /// </summary>
        /// <param name="a_table"></param>
        /// 
        public void setMediumData(IList<IList<string>> a_table)
        {
            // a_table holds one list per gas column: entry 0 is the column header and entries 1 to
            // 9 feed the nine rows, so each of the first four lists needs at least ten entries.
            // For example, a_table[2][5] ends up in gasDataList[4].gas3.
            m_ctrlGas1GridViewColumnHeader.Content = a_table[0][0];
            m_ctrlGas2GridViewColumnHeader.Content = a_table[1][0];
            m_ctrlGas3GridViewColumnHeader.Content = a_table[2][0];
            m_ctrlGas4GridViewColumnHeader.Content = a_table[3][0];

            // The row index is shifted by one because entry 0 of each column list is its header.
            for (int nRow = 0; nRow < 9; nRow++)
            {
                gasDataList[nRow].gas1 = a_table[0][nRow + 1];
                gasDataList[nRow].gas2 = a_table[1][nRow + 1];
                gasDataList[nRow].gas3 = a_table[2][nRow + 1];
                gasDataList[nRow].gas4 = a_table[3][nRow + 1];
            }
        }

        /// <summary>
        /// Fills the range combo box and the info banner. A negative a_nRange means the cell is
        /// unknown: a select-cell prompt goes first, followed by every table range that fits the
        /// DP100 limits. A non-negative a_nRange is checked on its own and, if it fits, becomes the
        /// only listed range and marks the range as known. In both cases index 0 is selected
        /// afterwards.
        /// </summary>
        private void fillMeasuringRange(int a_nRange)
        {
            if (a_nRange < 0)
            {
                // select one cell first to ensure consistence between low and high pressure cell
                
                int nIndex = 0;

                // first index es selection text
                rangeItems.Insert(nIndex, CStaticLanguage.rm.getString("strOverviewSelectCell"));
                // Fitting ranges are inserted after the prompt, so the prompt stays at index 0.
                nIndex++;

                // check all ranges
                for (int nRange = 0; nRange < 10; nRange++)
                {
                    // measuring range should be equal to DP 100
                    if (tableRanges[nRange] * 0.2 <= minDP100 && tableRanges[nRange] * 1.1 >= maxDP100)
                    {
                        // Reached when the table range r fits. With minDP100 = 50 and maxDP100 =
                        // 200: 160 fails because 1.1·160 = 176 < 200; 250 fits because 50 <= 50
                        // and 275 >= 200; 400 fails because 0.2·400 = 80 > 50. The list becomes
                        // the prompt followed by "0 - 250 mbar".
                        isMeasuringRangeValid = true;
                        // The "0." format with the invariant culture prints the range as a whole
                        // number with no decimal separator, e.g. 250 becomes "250".
                        rangeItems.Insert(nIndex, "0 - " + tableRanges[nRange].ToString("0.", CultureInfo.InvariantCulture) + " mbar");
                        nIndex++;
                    }
                }
            }
            else
            {
                // preselect cell
                if (a_nRange * 0.2 <= minDP100 && a_nRange * 1.1 >= maxDP100)
                {
                    // With minDP100 = 100 and maxDP100 = 420, a_nRange = 400 fits because 80 <=
                    // 100 and 440 >= 420, and the list gets "0 - 400 mbar".
                    isMeasuringRangeValid = true;

                    rangeItems.Insert(0, "0 - " + a_nRange.ToString("0.", CultureInfo.InvariantCulture) + " mbar");
                    // A concrete cell is listed with no prompt, so the range is known from here
                    // on.
                    isMeasuringRangeUnknown = false;
                }
            }

            // When nothing fit, whether no table range or the given cell, the error entry goes in
            // front of anything already listed. It becomes the selected item at index 0, and the
            // banner turns red.
            if (!isMeasuringRangeValid)
            {
                m_ctrlInfoTextBlock.Text = CStaticLanguage.rm.getString("strOverviewError");
                infoBackgroundBrush = Brushes.Red;
                rangeItems.Insert(0, CStaticLanguage.rm.getString("strOverviewErrorCell"));
            }
            else
            {
                // At least one range fits, so the banner changes from the gray shown during
                // loading to gold.
                m_ctrlInfoTextBlock.Text = CStaticLanguage.rm.getString("strOverviewWarning");
                infoBackgroundBrush = Brushes.Gold;
            }

            // When this changes the index, SelectionChanged fires and recomputes
            // isMeasuringRangeUnknown from the item now shown at index 0.
            m_ctrlRangeComboBox.SelectedIndex = 0;
        }

        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {
            // The banner stays gray while the range is still being determined.
            m_ctrlInfoTextBlock.Text = CStaticLanguage.rm.getString("strOverviewWarning");
            infoBackgroundBrush = Brushes.Gray;

            //
            // registration for events
            //
            m_communication.invokeObject = (CWPFInvokeWrapper)this;

            // The handlers are attached before readAsync is issued, so a result delivered right
            // away still reaches this window.
            m_communication.readAsyncResultEvent += new ReadResultEventHandler(m_communication_readAsyncResultEvent);
            m_communication.errorResultEvent += new ErrorEventHandler(m_communication_errorResultEvent);

            // Only an identifier equal to the empty string skips the device read.
            if (cellRangeSspID != "")
            {
                //
                // Request of cell range is done asynchronously.
                //
                m_bReadCommandInQueue = true;
                // The flag is set before the read starts so that a close requested in the meantime
                // is held back until the read answers.
                m_communication.readAsync(cellRangeSspID);
            }
            else
            {
                // There is no cell range ssp id. In order to support at least default devices fill combobox with all matching ranges

                fillMeasuringRange(cellRange);
            }
        }

        private void m_communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            // The read is over either way, so a close that was held back may now go through.
            m_bReadCommandInQueue = false;

            if (m_bClosing)
            {
                // Closes again now that no read is outstanding; Window_Closing lets it through
                // this time and releases the adapter.
                Close();
            }
            else
            {
                // cellRange keeps its prior value, -1 after construction, so on error the list is
                // normally filled from the table scan.
                fillMeasuringRange(cellRange);
            }
        }

        private void m_communication_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_bReadCommandInQueue = false;

            if (m_bClosing)
            {
                Close();
            }
            else
            {
                // The device's answer becomes the cell range. For example, 400 is checked alone
                // against the DP100 limits instead of scanning the table.
                cellRange = a_ReadEventArgs.intValue;

                fillMeasuringRange(cellRange);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Recorded first so that a read still in flight closes the window when it finishes.
            m_bClosing = true;

            if (m_bReadCommandInQueue)
            {
                // The close is cancelled while a read is outstanding; the read's result or error
                // handler calls Close again once the answer arrives.
                e.Cancel = true;
            }
            else
            {
                // A new delegate over the same method and target compares equal to the one added
                // in Window_Loaded, so this removes that subscription.
                m_communication.readAsyncResultEvent -= new ReadResultEventHandler(m_communication_readAsyncResultEvent);
                m_communication.errorResultEvent -= new ErrorEventHandler(m_communication_errorResultEvent);
                // Detaches the window from the adapter before the adapter is disposed; after this
                // the window must not use m_communication again.
                m_communication.invokeObject = null;

                ((IDisposable)m_communication).Dispose();
            }
        }

        private void m_ctrlRangeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The range counts as unknown only when the selected item is the select-cell prompt; a
            // concrete range or the error entry makes it false.
            isMeasuringRangeUnknown = rangeItems[m_ctrlRangeComboBox.SelectedIndex] == CStaticLanguage.rm.getString("strOverviewSelectCell");
        }
    }
}
