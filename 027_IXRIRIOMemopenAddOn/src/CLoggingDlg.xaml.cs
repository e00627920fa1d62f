/*
 * Reads logging data blocks from a memo pen one at a time and saves them as a log file for the
 * trend viewer. The constructor subscribes to the adapter's read and error events. Window_Loaded
 * registers one CRC region per block and requests the first block. Each read result decodes the
 * hex reply into the data-block structure, appends a timestamp and one value per logged parameter,
 * and requests the next block until maxDataSetCount blocks have been read. readReady asks for a
 * file name, and saveLogFile writes an XML data set with info, main, per-parameter and combo value
 * tables and asks the application to load it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using Microsoft.Win32;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.MemopenAddOn
{
  public partial class CLoggingDlg : Window
  {
    /// <summary>Table with default colors for logging values.</summary>
    private static readonly Color[] DEFAULT_COLOR_TABLES = { Colors.Red, Colors.Green, Colors.Blue, Color.FromRgb(230, 200, 0), Colors.Magenta, Colors.Cyan, Colors.DarkRed, Colors.DarkGreen };

    CWPFLanguageResourceManager m_rm;
    TLoggingHeader m_loggingHeader;
    CMempenLoggingDatabase m_loggingDatabase;
    IEasyCommunicationAdapter m_easyCommAdapter;
    IApplicationRemoteControl m_applicationRemoteControl;
    IMessageBoxProvider m_messageBoxProvider;
    IBaseDatabase m_database;
    /// <summary>
    /// True while a close would come from the user. Every close the dialog performs itself sets it
    /// to false first, so Window_Closing lets those closes through.
    /// </summary>
    bool m_bExternalClose = true;
    /// <summary>
    /// Set by Window_Closing and checked by readNextBlock before each request, so an abort takes
    /// effect only after the pending read has finished.
    /// </summary>
    bool m_bAbort;

    /// <summary>
    /// Registered as a dependency property with default 0 so it can be bound through the
    /// DataContext set in the constructor. It counts the blocks read so far and also selects the
    /// address of the next block.
    /// </summary>
    public static readonly DependencyProperty dataSetIndexProperty = DependencyProperty.Register("dataSetIndex", typeof(int), typeof(CLoggingDlg), new FrameworkPropertyMetadata(0));
    public int dataSetIndex
    {
      get { return (int)GetValue(dataSetIndexProperty); }
      set { SetValue(dataSetIndexProperty, value); }
    }

    /// <summary>
    /// Values keyed by parameter id, with one entry per block read. saveLogFile pairs them with
    /// m_loggedTimeStamps by position, so each list must grow in step with the timestamps.
    /// </summary>
    private Dictionary<int, List<string>> m_loggedData = new Dictionary<int, List<string>>();
    private List<int> m_loggedTimeStamps = new List<int>();
    /// <summary>
    /// Index into DEFAULT_COLOR_TABLES for parameters without their own color; it wraps after the
    /// eight entries.
    /// </summary>
    private int m_nCurrentColorCounter = 0;

    /// <summary>Size of the logging header.</summary>
    const int HEADER_SIZE = 16;

    public int maxDataSetCount
    {
      get 
      {
        // Each block is the structure's bytes plus 2 CRC bytes, and blocks fill the 64 KiB after
        // the header. For example, 10 data bytes give 12-byte blocks and (65536 − 16) / 12 = 5460
        // data sets.
        int blockSize = structure.size.totalBytes + 2; //data + CRC
        return (65536 - HEADER_SIZE) / blockSize;
      }
    }

    public string firmwareVersion
    {
      get 
      {
        // The version number is split at the hundreds with a two-digit remainder, for example 123
        // gives "1.23" and 205 gives "2.05".
        return (m_loggingHeader.nVersion / 100).ToString() + "." + (m_loggingHeader.nVersion % 100).ToString("00");
      }
    }

    public int serialNr
    {
      get
      {
        return m_loggingHeader.nSerialNumber;
      }
    }

    public string beginTime
    {
      get
      {
        // nBeginTime is taken as minutes. Hours and minutes are not zero-padded, and days are
        // shown only when at least one, for example 1505 minutes give "1.1:5".
        TimeSpan time = TimeSpan.FromMinutes(m_loggingHeader.nBeginTime);
        string strTime = "";
        strTime = time.Hours.ToString() + ":" + time.Minutes.ToString();
        if (time.Days > 0)
        {
          strTime = time.Days.ToString() + "." + strTime;
        }

        return strTime;
      }
    }

    /// <summary>The structure used to read from the pen.</summary>
    CStruct<CMempenLoggingDatabaseCommand, CMempenLoggingDatabaseCommand> structure
    {
      get { return m_loggingDatabase.structDict["STRUCT_DATABLOCK"]; }
    }

    /// <summary>Initialise the CLoggingDlg.</summary>
    public CLoggingDlg(CWPFLanguageResourceManager a_rm, TLoggingHeader a_loggingHeader, CMempenLoggingDatabase a_loggingDatabase, IEasyCommunicationAdapter a_easyCommAdapter, IApplicationRemoteControl a_applicationRemoteControl, IMessageBoxProvider a_messageBoxProvider, IBaseDatabase a_database)
    {
      InitializeComponent();
      m_rm = a_rm;
      m_loggingHeader = a_loggingHeader;
      // Runs after InitializeComponent so the controls it translates already exist.
      m_rm.translateControl(this);

      m_loggingDatabase = a_loggingDatabase;
      m_easyCommAdapter = a_easyCommAdapter;
      // Removed again in Window_Closed so the adapter stops calling into a closed dialog.
      m_easyCommAdapter.readAsyncResultEvent += m_easyCommAdapter_readAsyncResultEvent;
      m_easyCommAdapter.errorResultEvent += m_easyCommAdapter_errorResultEvent;
      m_applicationRemoteControl = a_applicationRemoteControl;
      m_messageBoxProvider = a_messageBoxProvider;
      m_database = a_database;

      // Must follow the assignment of m_loggingDatabase, because structure and maxDataSetCount
      // read from it.
      initLoggedDataDict();

      this.DataContext = this;
    }

    /// <summary>Initialize a dictionary with logged data.</summary>
    private void initLoggedDataDict()
    {
      for (int loopIndex = 0; loopIndex < structure.parameters.Count; loopIndex++)
      {
        if (structure.parameters[loopIndex].id != "TIME" && structure.parameters[loopIndex].id.StartsWith("&", StringComparison.Ordinal))
        {
          int parameterId = int.Parse(structure.parameters[loopIndex].id.Substring(1));
          // Pre-sized to maxDataSetCount, the most blocks that will ever be read.
          m_loggedData.Add(parameterId, new List<string>(maxDataSetCount));
        }
      }
    }

    /// <summary>Catch an error while reading from the pen.</summary>
    void m_easyCommAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
    {
      // An error before any block was read leaves nothing to save, so the dialog shows an error
      // and closes. A later error saves the blocks read so far.
      if (dataSetIndex == 0)
      {
        m_messageBoxProvider.Show(m_rm.getString("strNoLoggingDataReadedError"), m_rm.getString("strNoLoggingDataReadedErrorDesc"), m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error);
        m_bExternalClose = false;
        this.Close();
      }
      else
      {
        readReady();
      }
    }

    /// <summary>Receives the asynchronous read response from the pen.</summary>
    void m_easyCommAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
    {
      //convert string to byte array
      byte[] readBytes = new byte[a_ReadEventArgs.Value.Length / 2];
      for (int loopIndex = 0; loopIndex < readBytes.Length; loopIndex++)
      {
        // Each pair of characters is one hex byte, for example "0A1F" gives 0x0A, 0x1F; a trailing
        // odd character is dropped by the integer division above.
        readBytes[loopIndex] = Convert.ToByte(a_ReadEventArgs.Value.Substring(loopIndex * 2, 2), 16);
      }

      // Overwrites the structure's parameter values with this block, so they must be copied out
      // before the next read.
      structure.setParameterValuesFromByteArray(readBytes, 0, readBytes.Length, false);

      for (int loopIndex = 0; loopIndex < structure.parameters.Count; loopIndex++)
      {
        if (structure.parameters[loopIndex].id == "TIME")
        {
          m_loggedTimeStamps.Add(int.Parse(structure.parameters[loopIndex].parameterValue));
        }
        else if (structure.parameters[loopIndex].id.StartsWith("&", StringComparison.Ordinal))
        {
          int parameterId = int.Parse(structure.parameters[loopIndex].id.Substring(1));
          // Value parameters store the processed text converted from the raw value, while other
          // parameters keep the raw string.
          if (m_database.currentParameterTable.parameters[parameterId] is IBaseValueParameter)
          {
            IBaseValueParameter param = m_database.currentParameterTable.parameters[parameterId] as IBaseValueParameter;
            m_loggedData[parameterId].Add(param.getProcessedFromRaw(structure.parameters[loopIndex].parameterValue).Value);                   
          }
          else
          {
            m_loggedData[parameterId].Add(structure.parameters[loopIndex].parameterValue);
          }
        }
      }

      // Incrementing also moves currentBlockAddr forward, so readNextBlock requests the following
      // block.
      dataSetIndex++;
      if (dataSetIndex < maxDataSetCount)
      {
        readNextBlock();
      }
      else
      {
        readReady();
      }
    }

    /// <summary>Save and use the read logging data from the pen.</summary>
    private void readReady()
    {
      // ask for output file
      SaveFileDialog saveFileDialog = new SaveFileDialog();
      saveFileDialog.Filter = "*.log|*.log";
      bool? dlgResult = saveFileDialog.ShowDialog(this);
      
      // Cancelling the file dialog skips saving but still closes the dialog with DialogResult
      // true.
      if (dlgResult == true)
      {
        saveLogFile(saveFileDialog.FileName);
      }

      m_bExternalClose = false; // already closed here
      this.DialogResult = true; // mimic a successful command execution
      this.Close();
    }

    private void saveLogFile(string a_strFilename)
    {
      try
      {
        CTurboDataSet turboDataSet = new CTurboDataSet();

        // Holds a single COMMENT row with the begin time, for example "t=1.1:5".
        CTurboDataTable infoTable = new CTurboDataTable("_INFO");
        infoTable.addColumn("Name");
        infoTable.addColumn("Value");
        infoTable.addRow(new string[] { "COMMENT", "t=" + beginTime });
        turboDataSet.addTable(infoTable);

        CTurboDataTable mainTable = new CTurboDataTable("_MAIN");
        mainTable.addColumn("ID");
        mainTable.addColumn("Name");
        mainTable.addColumn("Unit");
        mainTable.addColumn("Color");
        mainTable.addColumn("DrawState");
        mainTable.addColumn("DrawPointStyle");
        mainTable.addColumn("LineColor");
        mainTable.addColumn("PointColor");
        mainTable.addColumn("DashStyle");
        mainTable.addColumn("ComboboxTable");
        turboDataSet.addTable(mainTable);

        // Each logged parameter gets one row in _MAIN and one X/Y table named by its structure
        // position plus one, which matches the row's ID column.
        for (int loopIndex = 0; loopIndex < structure.parameters.Count; loopIndex++)
        {
          if (structure.parameters[loopIndex].id != "TIME" && structure.parameters[loopIndex].id.StartsWith("&", StringComparison.Ordinal))
          {
            int parameterId = int.Parse(structure.parameters[loopIndex].id.Substring(1));
            // Every logged parameter must exist in the current parameter table. Otherwise the
            // exception stops the saving and is shown by the catch below.
            if (!m_database.currentParameterTable.parameters.ContainsKey(parameterId))
            {
              throw new Exception("Unable to find parameter with id " + parameterId + " in Table: " + m_database.currentParameterTable.name);
            }

            ITV4Parameter tv4Parameter = m_database.currentParameterTable.parameters[parameterId] as ITV4Parameter;  
            // defaultColor is unpacked as alpha, red, green and blue from the high byte down. A
            // value of 0 means no color, and the next default color is used instead.
            Color color = Color.FromArgb((byte)((tv4Parameter.defaultColor >> 24) & 0xFF), (byte)((tv4Parameter.defaultColor >> 16) & 0xFF), (byte)((tv4Parameter.defaultColor >> 8) & 0xFF), (byte)((tv4Parameter.defaultColor) & 0xFF));
            if (tv4Parameter.defaultColor == 0)
            {
              color = DEFAULT_COLOR_TABLES[m_nCurrentColorCounter];
              m_nCurrentColorCounter++;
              // For example, after Colors.DarkGreen at index 7 the counter returns to 0, which is
              // Red.
              m_nCurrentColorCounter = m_nCurrentColorCounter % DEFAULT_COLOR_TABLES.Length;
            }

            // Packs red into the low byte and blue into bits 16 to 23 and drops alpha, for example
            // Red gives 255 and Blue gives 16711680.
            uint colorValue = (((uint)color.B << 16) + ((uint)color.G << 8) + color.R);
                
            string comboBoxName = "";
            Dictionary<string, int> dictValueMapping = new Dictionary<string, int>();
            if (tv4Parameter is IBaseComboParameter)
            {
              IBaseComboParameter comboParameter = tv4Parameter as IBaseComboParameter;
              // The GUID suffix keeps the name of each value table unique within the data set.
              comboBoxName = "VALUES_" + Guid.NewGuid().ToString();

              IBaseUserTable table = comboParameter.getLinkedTable();
              CTurboDataTable valueTable = new CTurboDataTable(comboBoxName);
              valueTable.addColumn("ID");
              valueTable.addColumn("Value");

              string[] supportedValues = table.getCurrentNameColumn(tv4Parameter.id, comboParameter.getValueColumn(), comboParameter.getNameColumn(), tv4Parameter.rangeString);
              int uniqueValueIndex = 0;
              // Null names are skipped and duplicates are kept once, and each name gets the next
              // index from 0, for example "Off", "On", "Off" gives Off=0 and On=1.
              foreach (string strName in System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Where(supportedValues, (strName) => strName != null)))
              {
                valueTable.addRow(new string[] { uniqueValueIndex.ToString(), strName });
                dictValueMapping.Add(strName, uniqueValueIndex);
                uniqueValueIndex++;
              }

              turboDataSet.addTable(valueTable);
            }
            else if ((!double.IsInfinity(tv4Parameter.minValue) && !double.IsInfinity(tv4Parameter.maxValue) && tv4Parameter.minValue != double.MinValue && tv4Parameter.maxValue != double.MaxValue && tv4Parameter.minValue != -7.922816251426434e+28 && tv4Parameter.maxValue != 7.922816251426434e+28))
            {
              IBaseValueParameter valueParam = tv4Parameter as IBaseValueParameter;
              string strMinValue = (string)valueParam.getProcessedFromRaw(valueParam.minValue.ToString("r", System.Globalization.CultureInfo.InvariantCulture));
              string strMaxValue = (string)valueParam.getProcessedFromRaw(valueParam.maxValue.ToString("r", System.Globalization.CultureInfo.InvariantCulture));

              // Turns a comma decimal separator into a point so the invariant-culture parse below
              // accepts it, for example "1,5" becomes "1.5".
              strMinValue = strMinValue.Replace(",", ".");
              strMaxValue = strMaxValue.Replace(",", ".");

              double minValue;
              double maxValue;
              if (double.TryParse(strMinValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out minValue) && double.TryParse(strMaxValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out maxValue))
              {
                //add a small margin to the y axis so that min and max values will better visible
                double areaSize = maxValue - minValue;
                minValue = minValue - areaSize * 0.05;
                maxValue = maxValue + areaSize * 0.05;
                minValue.ToString("r", System.Globalization.CultureInfo.InvariantCulture);
                maxValue.ToString("r", System.Globalization.CultureInfo.InvariantCulture);
              }
            }

            // The ComboboxTable column names the value table for combo parameters and stays empty
            // for all others.
            mainTable.addRow(new string[] { (loopIndex + 1).ToString(), tv4Parameter.name, tv4Parameter.unit, colorValue.ToString(), "1", "Cross", CColorHelper.getStringFromColor(color), CColorHelper.getStringFromColor(color), "Solid", comboBoxName });

            CTurboDataTable parameterTable = new CTurboDataTable((loopIndex + 1).ToString());
            parameterTable.addColumn("X");
            parameterTable.addColumn("Y");

            // X values are running sums of the logged times, for example times 5, 5 and 10 give X
            // values 5, 10 and 20.
            long timeStamp = 0;
            for (int dataIndex = 0; dataIndex < m_loggedTimeStamps.Count; dataIndex++)
            {
              timeStamp += m_loggedTimeStamps[dataIndex];
              // Uses the timestamp's position, which relies on each block adding exactly one value
              // per parameter.
              string value = m_loggedData[parameterId][dataIndex];

              if (tv4Parameter is IBaseComboParameter)
              {
                // A raw combo value is turned into its name and then into that name's index from
                // the value table. Names missing from the table are written as "---".
                value = (string)(tv4Parameter as IBaseComboParameter).getProcessedFromRaw(value);
                if (dictValueMapping.ContainsKey(value))
                {
                  value = dictValueMapping[value].ToString();
                }
                else
                { 
                  value = "---"; // doesn't exist
                }
              }

              parameterTable.addRow(new string[] { timeStamp.ToString(), value });
            }

            turboDataSet.addTable(parameterTable);
          }
        }

        turboDataSet.saveXml(a_strFilename);
      }
      catch (Exception Ex)
      {
        // The error is only shown, and the load below still runs with the chosen file name.
        m_messageBoxProvider.Show(Ex);
      }

      //load file
      m_applicationRemoteControl.executeCommand("TrendViewer.loadLogFile", a_strFilename);
    }

    /// <summary>When the window is loaded, read first data block.</summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // The CRC regions are registered before the first block is requested.
      setCRCRegion();
      readNextBlock();
    }

    /// <summary>Reads the next block of logging data from the pen.</summary>
    private void readNextBlock()
    {
      if (m_bAbort)
      {
        m_bExternalClose = false; //cancel already done
        this.Close();
        return;
      }

      // Built from block address, header size and structure byte count, for example block 0 with
      // 10 data bytes gives "l16;16:10".
      m_easyCommAdapter.readAsync("l" + currentBlockAddr.ToString() + ";" + HEADER_SIZE.ToString() + ":" + structure.size.totalBytes);
    }

    /// <summary>Determines the start address of the current block.</summary>
    /// <returns>The start address of the current data block.</returns>
    int currentBlockAddr
    {
      get 
      {
        // Uses the same 2-byte CRC spacing as maxDataSetCount, for example dataSetIndex 2 with 10
        // data bytes gives 16 + 2 × 12 = 40.
        return HEADER_SIZE + dataSetIndex * (structure.size.totalBytes + 2); 
      }
    }

    /// <summary>Sets the CRC regions.</summary>
    private void setCRCRegion()
    {
      SortedList<string, string> crcRegions = new SortedList<string, string>();
      for (int loopIndex = 0; loopIndex < maxDataSetCount; loopIndex++)
      {
        int nStartAddress = HEADER_SIZE + (structure.size.totalBytes + 2) * loopIndex;
        int nEndAddress = nStartAddress + structure.size.totalBytes;
        // One entry per block covers its data bytes, with the address right after the data, where
        // its 2 CRC bytes lie, in front. For example, block 0 with 10 bytes gives "l26=16:25".
        crcRegions.Add("CRC_LOGGING_BLOCK_" + loopIndex.ToString(), "l" + nEndAddress.ToString() + "=" + nStartAddress.ToString() + ":" + (nEndAddress - 1).ToString());
      }

      m_applicationRemoteControl.setCommunicationParams(crcRegions);
    }

    /// <summary>When the window is closed by user request, set abort, otherwise ensure menu operation to cancel.</summary>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // A user close is cancelled and turned into an abort, and the cancel button is disabled.
      // readNextBlock closes the dialog once the pending read completes.
      if (m_bExternalClose)
      {
        m_bAbort = true;
        m_ctrlCancelButton.IsEnabled = false;
        e.Cancel = true;
      }
    }

    /// <summary>Event is thrown when the dialog was closed.</summary>
    private void Window_Closed(object sender, EventArgs e)
    {
      // Matches the subscriptions made in the constructor.
      m_easyCommAdapter.readAsyncResultEvent -= m_easyCommAdapter_readAsyncResultEvent;
      m_easyCommAdapter.errorResultEvent -= m_easyCommAdapter_errorResultEvent;
    }
  }
}
