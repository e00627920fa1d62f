/*
 * Uploads an 8 KB binary file to the box as a chain of text commands. The Start click reads the
 * file into m_byteArray and sends the LOAD_SYMTAB header. Each write-completion callback then
 * sends the next 64-byte block as hex, and after block 128 it requests the RESULT read. Read
 * completion or an error writes every sent line (m_sb) to a text file. m_bCommandInQueue and
 * m_bClosing delay closing the window until the outstanding request has answered.
 */
using System;
using System.Text;
using System.Windows;
using Microsoft.Win32;

using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.PureBaseTools;
using System.IO;

namespace IXRIRIO.TrovisGSM_TV4 
{
  public partial class CUploadFileWindow : Window
  {
    /// <summary>
    /// Default text shown until a file has been picked; it is not a real path.
    /// </summary>
    public static DependencyProperty fileNameProperty =
      DependencyProperty.Register("fileName", typeof(string), typeof(CUploadFileWindow),
        new FrameworkPropertyMetadata("Zieldatei suchen..."));

    public static DependencyProperty progressStateProperty =
      DependencyProperty.Register("progressState", typeof(int), typeof(CUploadFileWindow),
        new FrameworkPropertyMetadata(0));
    
    public static DependencyProperty isProgressVisibleProperty =
      DependencyProperty.Register("isProgressVisible", typeof(bool), typeof(CUploadFileWindow),
      new FrameworkPropertyMetadata(false));

    public static DependencyProperty isFileNameValidProperty =
      DependencyProperty.Register("isFileNameValid", typeof(bool), typeof(CUploadFileWindow),
      new FrameworkPropertyMetadata(false));

    private IApplicationInfo m_applicationInfo;
    private IEasyCommunicationAdapter m_communication;
    /// <summary>
    /// Set once closing is requested; every callback then closes the window instead of continuing
    /// the transfer.
    /// </summary>
    private bool m_bClosing;
    /// <summary>
    /// True from the moment a write or read is issued until one of the three callbacks runs; while
    /// it is set, Window_Closing cancels the close.
    /// </summary>
    private bool m_bCommandInQueue;
    /// <summary>
    /// Index of the next 64-byte block to send, from 0 to 128.
    /// </summary>
    private int m_nCommand;
    
    private const string SSP_COMMAND = "SSPMSG=";
    private const string SSP_COMMAND_LOAD_SYMTAB = "SSPMSG=LOAD_SYMTAB";
    private const string SSP_COMMAND_RESULT = "SSPMSG=RESULT";
    private static readonly char[] HEX_TABLE = new char[]
      {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

    /// <summary>
    /// Name der zu ueberspielenden Datei
    /// </summary>
    public string fileName
    {
      get { return (string)GetValue(fileNameProperty); }
      set { SetValue(fileNameProperty, value); } 
    }

    /// <summary>
    /// Fortschrittsbalken im Fenster zum Ueberspielen
    /// </summary>
    public int progressState
    {
      get { return (int)GetValue(progressStateProperty); }
      set { SetValue(progressStateProperty, value); } 
    }

    public bool isProgressVisible
    {
      get { return (bool)GetValue(isProgressVisibleProperty); }
      set { SetValue(isProgressVisibleProperty, value); }
    }

    public bool isFileNameValid
    {
      get {  return (bool)GetValue(isFileNameValidProperty); }
      set {  SetValue(isFileNameValidProperty, value); }
    }

    /// <summary>
    /// 8192 bytes is exactly 128 blocks of 64 bytes, matching the ",8192," in the header command.
    /// </summary>
    private byte[] m_byteArray = new byte[2048 * 4];
    /// <summary>
    /// Log of every command line sent in this window's lifetime; it is saved to disk when the
    /// transfer ends or fails.
    /// </summary>
    StringBuilder m_sb = new StringBuilder();

    public CUploadFileWindow(IEasyCommunicationAdapter a_communication, 
      IApplicationInfo a_applicationInfo)
		{
      this.InitializeComponent();

      this.Icon = System.Windows.Application.Current.MainWindow.Icon;
      
      CStaticLanguage.rm.translateControl(this);
      
      DataContext = this;

      m_applicationInfo = a_applicationInfo;

      isProgressVisible = false;
      isFileNameValid = false;
      m_communication = a_communication;
      m_bClosing = false;
      m_bCommandInQueue = false;
    }
    
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // The adapter gets its invoke object before any handler is attached, so it is in place
      // before the first callback.
      m_communication.invokeObject = (IInvokeObject)((CWPFInvokeWrapper)(this));
      
      m_communication.readAsyncResultEvent += new ReadResultEventHandler(m_communication_readAsyncResultEvent);
      m_communication.errorResultEvent += m_communication_errorResultEvent;
      m_communication.writeAsyncResultEvent += new WriteResultEventHandler(m_communication_writeAsyncResultEvent);
    }

    private void m_communication_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
    {
      m_bCommandInQueue = false;

      // A close was refused while this write was pending; now that it has answered, close for real
      // and send nothing more.
      if (m_bClosing)
      {
        this.Close();
        return;
      }

      // Maps blocks to 5..95 percent: block 0 gives 5, block 64 gives 50, and 128 gives 95. The
      // final 100 is set only after the result is read.
      progressState = 5 + (int)((m_nCommand * 90.0) / 128);

      if (m_nCommand < 128)
      {
        StringBuilder sb = new StringBuilder(160);
        for (int i = 0; i < 64; i++)
        {
          // Block n covers bytes n*64 to n*64+63. Each byte becomes two uppercase hex digits (0x3C
          // gives "3C"), so a block is 128 characters.
          byte db = m_byteArray[m_nCommand * 64 + i];

          sb.Append(HEX_TABLE[db >> 4]);
          sb.Append(HEX_TABLE[db & 0x0F]);
        }

        // The sequence number has only two digits, so it wraps: block 99 is "99" and block 100 is
        // "00".
        int nNumber = m_nCommand % 100;
        string strCommandToWrite = SSP_COMMAND + nNumber.ToString("00") + "," + 
          sb.ToString();

        m_nCommand++;
        
        m_sb.AppendLine(strCommandToWrite);
        m_bCommandInQueue = true;
        m_communication.writeAsync(strCommandToWrite, "");
      }
      else
      {
        // All 128 blocks are acknowledged, so instead of another write the box is asked for its
        // result.
        m_sb.AppendLine(SSP_COMMAND_RESULT);
        
        m_bCommandInQueue = true;
        m_communication.readAsync(SSP_COMMAND_RESULT);
      }
    }

    private void m_communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
    {
      m_bCommandInQueue = false;

      if (m_bClosing)
      {
        this.Close();

        return;
      }

      // Builds the log name by replacing the extension: "C:\x\table.dat" becomes
      // "C:\x\table_ASCII.txt"; FileMode.Create overwrites an existing log.
      int nDot = fileName.LastIndexOf('.');
      string strName = nDot >= 0 ? fileName.Remove(nDot) : fileName;

      FileStream fs = new FileStream(strName + "_ASCII.txt", FileMode.Create);
      StreamWriter sw = new StreamWriter(fs);
      sw.Write(m_sb.ToString());
      sw.Close(); 
      
      // Fehlerdialog anzeigen
      IMessageBoxProvider messageBoxProvider = 
        (IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider");

      // The message includes m_nCommand, the count of blocks already sent when the error arrived.
      ProviderMessageBoxResultEx resultOk = messageBoxProvider.Show(
        "CMain::uploadFile(), " + m_nCommand.ToString(), m_applicationInfo.applicationTitle,
        ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information,
        ProviderMessageBoxDefaultButton.Button1);
    }

    private void m_communication_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
    {
      m_bCommandInQueue = false;

      if (m_bClosing)
      {
        this.Close();

        return;
      }

      // Reaching this callback means the RESULT read has answered, so the progress bar is filled
      // and hidden.
      progressState = 100;
      isProgressVisible = false;
      
      int nDot = fileName.LastIndexOf('.');
      string strName = nDot >= 0 ? fileName.Remove(nDot) : fileName;

      FileStream fs = new FileStream(strName + "_ASCII.txt", FileMode.Create);
      StreamWriter sw = new StreamWriter(fs);
      sw.Write(m_sb.ToString());
      sw.Close(); 
    }
    
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      m_bClosing = true;
      if (m_bCommandInQueue)
      {
        // Closing is postponed rather than lost: m_bClosing stays set, and the next callback calls
        // Close again once the queue is empty.
        e.Cancel = true;

        return;
      }

      // Handlers are detached before Dispose, so no callback can reach a closing window.
      m_communication.readAsyncResultEvent -= new ReadResultEventHandler(m_communication_readAsyncResultEvent);
      m_communication.errorResultEvent -= m_communication_errorResultEvent;
      m_communication.writeAsyncResultEvent -= new WriteResultEventHandler(m_communication_writeAsyncResultEvent);
      m_communication.invokeObject = null;

      m_communication.Dispose();
    }

    private void m_ctrlUploadFileBrowseButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // Configure open file dialog box 
      Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
      dlg.DefaultExt = ".dat"; // Default file extension 
      dlg.FileName = CStaticLanguage.rm.getString("strTableFile"); // Default file name 
      dlg.Filter = CStaticLanguage.rm.getString("strTableFilters");

      // Show open file dialog box 
      bool? result = dlg.ShowDialog();

      // Process open file dialog box results 
      if (result == true)
      {
        // Open document 
        fileName = dlg.FileName;

        try
        {
          // The attributes are not used; the call only checks that the chosen path exists and is
          // reachable.
          FileAttributes attributes = File.GetAttributes(fileName);
          isFileNameValid = true;
        }
        catch (System.Exception)
        {
          isFileNameValid = false;
        }
      }
    }

    private void m_ctrlUploadFileStartButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      try
      {
        using (FileStream fs = File.OpenRead(fileName))
        {
          // Reads exactly 8192 bytes; a shorter file makes ReadExactly throw, which sends nothing
          // and leaves the Start button disabled; a longer one is truncated.
          fs.ReadExactly(m_byteArray, 0, m_byteArray.Length);
        }
      }
      catch (System.Exception)
      {
        isFileNameValid = false;
        return;
      }

      // The log in m_sb is not reset here; a second upload appends to the lines of the first.
      progressState = 0;
      isProgressVisible = true;
      m_nCommand = 0;
      m_sb.AppendLine(SSP_COMMAND_LOAD_SYMTAB + ",8192,0");
      
      m_bCommandInQueue = true;

      // Only this first command is sent from here; every later one is sent from the
      // write-completion callback, one at a time.
      m_communication.writeAsync(SSP_COMMAND_LOAD_SYMTAB + ",8192,0", "");
    }
  }
}
