/*
 * A developer tool window for the host application, shown as a dockable add-on control. It offers
 * several diagnostics: capturing Trace output into memory and listing it, logging host and
 * database events with a time stamp, and forcing a garbage collection. It also holds test actions
 * that build, save and reload a virtual folder of parameters, answer parameter reads and writes
 * for odd ids from a one-second timer, export and render a directory view to XML and PNG, shift
 * file ids on save and load, and load a file under the current database's header. All of these
 * work through m_database and m_applicationRemoteControl, which stay null until setDatabase runs,
 * so the host must call it before any button or check box is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.SSGUIF;



namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
  public partial class CDevInfoControl : UserControl, IAddOnWindow, INotifyPropertyChanged
  {
    /// <summary>
    /// Fixed identity returned by guid; it is static, so every instance reports the same value.
    /// </summary>
    private static readonly System.Guid m_guid = new Guid("7F15F2EE-D2A6-47f9-A65E-11C3E4139314");
    /// <summary>
    /// Ticks on the dispatcher thread once the read test is armed and an online read has started
    /// it; each tick rewrites the captured parameters.
    /// </summary>
    private readonly DispatcherTimer m_onlineTimer = new DispatcherTimer();
    /// <summary>
    /// Odd-id parameters taken from the latest online read request; it is emptied and refilled on
    /// each such request.
    /// </summary>
    private readonly List<IBaseParameter> m_onlineParameters = new List<IBaseParameter>();

    // Logging
    private CWPFInvokeWrapper m_invokeObject;
    /// <summary>
    /// The capture chain runs memory stream to writer to listener; the Checked handler builds it
    /// and the Unchecked handler drains and closes it.
    /// </summary>
    private TextWriterTraceListener m_textListener;
    private TextWriter m_textWriter;
    private MemoryStream m_memStream;
    /// <summary>
    /// Given by setDatabase; every event and test handler dereferences it.
    /// </summary>
    private IBaseDatabase m_database;
    /// <summary>
    /// Taken from the database by setDatabase with "as", so it is null when that value has another
    /// type.
    /// </summary>
    private IApplicationRemoteControl m_applicationRemoteControl;
    /// <summary>
    /// Folder made by the add button; the delete and save buttons set it back to null.
    /// </summary>
    private ITV4DirectoryTreeNode m_newDirTreeNode;
    /// <summary>
    /// Fields for the three parameters made under that folder; each click of the add button
    /// overwrites them.
    /// </summary>
    private ITV4TreeNode m_newParameterTreeNode1;
    private ITV4TreeNode m_newParameterTreeNode2;
    private ITV4TreeNode m_newParameterTreeNode3;

    public CDevInfoControl()
    {
      InitializeComponent();

      // Bound to this control; the cross-thread handlers use it to run themselves again on the UI
      // thread.
      m_invokeObject = new CWPFInvokeWrapper(this);
    }

    public Guid guid => m_guid;

    public TDockSituations defaultDock => TDockSituations.dockBottom;

    /// <summary>
    /// Flags are combined, so the host may float the window or dock it at the bottom or right, and
    /// docks it at the bottom by default.
    /// </summary>
    public TDockSituations allowedDocking => TDockSituations.floating | TDockSituations.dockBottom | TDockSituations.dockRight;

    public Guid mergeWithWindow => Guid.Empty;

    public int order => 1003;

    public object frameworkElement => this;

    public string windowTitle => "Entwickler-Fenster";

    /// <summary>
    /// Asks the host for an initial size of 600 by 200.
    /// </summary>
    public TSize requestedSize => new TSize(600, 200);

    public event EventHandler visiblityRequestedEvent;

    public event PropertyChangedEventHandler PropertyChanged;

    #region Logging
    /// <summary>
    /// Starts capturing: the list is cleared, and from here on every Trace write also lands in a
    /// memory stream. The stream starts with 1 MiB of capacity and grows beyond it if needed.
    /// </summary>
    private void m_ctrlLoggingCheckBox_Checked(object sender, RoutedEventArgs e)
    {
      m_ctrlLoggingListBox.Items.Clear();
      m_memStream = new MemoryStream(1024 * 1024);

      m_textWriter = new StreamWriter(m_memStream);
      m_textListener = new TextWriterTraceListener(m_textWriter);
      Trace.Listeners.Add(m_textListener);
    }

    /// <summary>
    /// Ends capturing and shows the result. It relies on the Checked handler having built the
    /// stream, writer and listener first.
    /// </summary>
    private void m_ctrlLoggingCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
      // Detaching the listener first stops further Trace writes from reaching the stream while it
      // is being read.
      Trace.Listeners.Remove(m_textListener);

      // Both flushes are needed so text buffered in the listener and in the writer reaches the
      // stream before it is read.
      m_textListener.Flush();
      m_textWriter.Flush();
      // Writing left the position at the end, so without the rewind the reader would see nothing.
      m_memStream.Seek(0, SeekOrigin.Begin);
      TextReader textReader = new StreamReader(m_memStream);

      // readLog turns the raw text into list items; the save button expects them to be strings or
      // CLoggingGroup objects.
      foreach (object item in CLoggingGroup.readLog(textReader))
      {
        m_ctrlLoggingListBox.Items.Add(item);
      }

      // Closing the reader and writer also closes the shared memory stream. The field is then
      // cleared so the next check starts fresh.
      m_textListener.Close();
      m_textWriter.Close();
      m_memStream.Close();
      textReader.Close();

      m_memStream = null;
    }
    #endregion Logging

    #region EventLogging
    /// <summary>
    /// Attaches one logging handler per event, each adding a time-stamped line to the event list.
    /// Three of these events are reached through a cast to CTV4BaseDatabase, which throws
    /// InvalidCastException for any other database type.
    /// </summary>
    private void m_ctrlEventLoggingCheckBox_Checked(object sender, RoutedEventArgs e)
    {
      m_applicationRemoteControl.currentHoverTreeNodeChangedEvent += m_applicationRemoteControl_currentHoverTreeNodeChangedEvent;
      m_applicationRemoteControl.currentDirectoryChangedEvent += m_applicationRemoteControl_currentDirectoryChangedEvent;
      m_applicationRemoteControl.currentSelectedTreeNodesChangedEvent += m_applicationRemoteControl_currentSelectedTreeNodesChangedEvent;
      m_applicationRemoteControl.allChangedEvent += m_applicationRemoteControl_allChangedEvent;
      m_applicationRemoteControl.fileNameChangedEvent += m_applicationRemoteControl_fileNameChanged;
      m_applicationRemoteControl.isOnlineModeChangedEvent += m_applicationRemoteControl_isOnlineModeChangedEvent;
      m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += m_applicationRemoteControl_listViewRebuildAndTreeVisualsEvent;
      m_applicationRemoteControl.rebuildNothingEvent += m_applicationRemoteControl_rebuildNothingEvent;
      m_applicationRemoteControl.versionChangedEvent += m_applicationRemoteControl_versionChangedEvent;
      m_applicationRemoteControl.versionChangingEvent += m_applicationRemoteControl_versionChangingEvent;
      m_applicationRemoteControl.versionNotChangedEvent += m_applicationRemoteControl_versionNotChangedEvent;
      m_applicationRemoteControl.isDeviceConnectionOpenChangedEvent += m_applicationRemoteControl_isDeviceConnectionOpenChangedEvent;
      m_applicationRemoteControl.defaultsLoadedEvent += m_applicationRemoteControl_defaultsLoadedEvent;

      m_applicationRemoteControl.onlineModeProblemEvent += communicationThread_onlineModeProblemEvent;

      m_database.languageChangedEvent += m_database_languageChangedEvent;
      m_database.userLevelChangedEvent += m_database_userLevelChangedEvent;

      ((CTV4BaseDatabase)m_database).moduleLoadedInDefaultLanguageEvent += CDevInfoControl_moduleLoadedInDefaultLanguageEvent;

      ((CTV4BaseDatabase)m_database).tv4ActionChangedEvent += CDevInfoControl_tv4ActionChangedEvent;

      ((CTV4BaseDatabase)m_database).xmlFileChangedEvent += CDevInfoControl_xmlFileChangedEvent;

      // The list is cleared after subscribing, so only events from this session appear.
      m_ctrlEventLoggingListBox.Items.Clear();
    }

    private void m_applicationRemoteControl_defaultsLoadedEvent(object sender, EventArgs e)
    {
      // Each entry is the time of day followed by the event name and, for most events, the current
      // value of the property the event is about.
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": defaultsLoadedEvent");
    }

    private void m_applicationRemoteControl_currentHoverTreeNodeChangedEvent(object sender, EventArgs e)
    {
      // The hover node may have been cleared, so null is logged explicitly instead of reading an
      // id from it.
      if (m_applicationRemoteControl.currentHoverTreeNode != null)
      {
        m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": currentHoverTreeNodeChangedEvent (id=" + m_applicationRemoteControl.currentHoverTreeNode.id + ")");
      }
      else
      {
        m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": currentHoverTreeNodeChangedEvent ( null )");
      }
    }

    private void m_applicationRemoteControl_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
    {
      // Handles being raised off the UI thread: the wrapper calls this same handler again on the
      // UI thread. The return keeps the entry from being added twice or from the wrong thread.
      if (m_invokeObject.isInvokeRequired)
      {
        m_invokeObject.invoke(new EventHandler(m_applicationRemoteControl_isDeviceConnectionOpenChangedEvent), sender, e);
        return;
      }

      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": isDeviceConnectionOpenChangedEvent (isDeviceConnectionOpen=" + m_applicationRemoteControl.isDeviceConnectionOpen + ")");
    }

    private void CDevInfoControl_xmlFileChangedEvent(object sender, EventArgs e)
    {
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": xmlFileChangedEvent");
    }

    private void CDevInfoControl_tv4ActionChangedEvent(object sender, EventArgs e)
    {
      // Same thread hand-off as the connection handler, before the list box is touched.
      if (m_invokeObject.isInvokeRequired)
      {
        m_invokeObject.invoke(new EventHandler(CDevInfoControl_tv4ActionChangedEvent), sender, e);
        return;
      }

      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": tv4ActionChangedEvent (tv4Action=" + ((CTV4BaseDatabase)m_database).tv4Action + ")");
    }

    private void CDevInfoControl_moduleLoadedInDefaultLanguageEvent(object sender, EventArgs e)
    {
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": moduleLoadedInDefaultLanguageEvent");
    }

    private void communicationThread_onlineModeProblemEvent(object a_sender, COnlineProblemEventArgs a_args)
    {
      // The args object appears in the log through its ToString.
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": onlineModeProblemEvent (args=" + a_args + ")");
    }

    private void m_database_userLevelChangedEvent(object sender, EventArgs e)
    {
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": userLevelChangedEvent (userLevel=" + m_database.userLevel + ")");
    }

    private void m_database_languageChangedEvent(object sender, EventArgs e)
    {
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": languageChangedEvent (language=" + m_database.language + ")");
    }

    private void m_applicationRemoteControl_versionNotChangedEvent(object sender, EventArgs e)
    {
      // All three version handlers log the version table's current number at the moment the event
      // is handled.
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay
        + ": versionNotChangedEvent (currentVersionNr=" + m_database.versionTable.currentVersionNr + ")");
    }

    private void m_applicationRemoteControl_versionChangingEvent(object sender, EventArgs e)
    {
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": versionChangingEvent (currentVersionNr=" + m_database.versionTable.currentVersionNr + ")");
    }

    private void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
    {
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": versionChangedEvent (currentVersionNr=" + m_database.versionTable.currentVersionNr + ")");
    }

    private void m_applicationRemoteControl_rebuildNothingEvent(object sender, EventArgs e)
    {
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": rebuildNothingEvent");
    }

    private void m_applicationRemoteControl_listViewRebuildAndTreeVisualsEvent(object sender, EventArgs e)
    {
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": listViewRebuildAndTreeVisualsEvent");
    }

    private void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
    {
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": isOnlineModeChangedEvent (isOnlineMode=" + m_applicationRemoteControl.isOnlineMode + ")");
    }

    private void m_applicationRemoteControl_fileNameChanged(object sender, EventArgs e)
    {
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": fileNameChangedEvent (fileName=" + m_applicationRemoteControl.fileName + ")");
    }

    private void m_applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e)
    {
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": allChangedEvent (rebuildAllByDatabaseChange=" + e.rebuildAllByDatabaseChange + ")");
    }

    private void m_applicationRemoteControl_currentSelectedTreeNodesChangedEvent(object sender, EventArgs e)
    {
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": currentSelectedTreeNodesChangedEvent (Count=" + m_applicationRemoteControl.currentSelectedTreeNodes.Count + ")");
    }

    private void m_applicationRemoteControl_currentDirectoryChangedEvent(object sender, EventArgs e)
    {
      // The current directory is cast to ITV4TreeNode to read fullName; a directory of another
      // type would throw here.
      m_ctrlEventLoggingListBox.Items.Add(DateTime.Now.TimeOfDay + ": currentDirectoryChangedEvent (fullName=" + ((ITV4TreeNode)m_applicationRemoteControl.currentDirectory).fullName + ")");
    }

    /// <summary>
    /// Detaches exactly the handlers the Checked handler attached, using the same casts, so logging
    /// stops with the check box.
    /// </summary>
    private void m_ctrlEventLoggingCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
      m_applicationRemoteControl.currentHoverTreeNodeChangedEvent -= m_applicationRemoteControl_currentHoverTreeNodeChangedEvent;
      m_applicationRemoteControl.currentDirectoryChangedEvent -= m_applicationRemoteControl_currentDirectoryChangedEvent;
      m_applicationRemoteControl.currentSelectedTreeNodesChangedEvent -= m_applicationRemoteControl_currentSelectedTreeNodesChangedEvent;
      m_applicationRemoteControl.allChangedEvent -= m_applicationRemoteControl_allChangedEvent;
      m_applicationRemoteControl.fileNameChangedEvent -= m_applicationRemoteControl_fileNameChanged;
      m_applicationRemoteControl.isOnlineModeChangedEvent -= m_applicationRemoteControl_isOnlineModeChangedEvent;
      m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent -= m_applicationRemoteControl_listViewRebuildAndTreeVisualsEvent;
      m_applicationRemoteControl.rebuildNothingEvent -= m_applicationRemoteControl_rebuildNothingEvent;
      m_applicationRemoteControl.versionChangedEvent -= m_applicationRemoteControl_versionChangedEvent;
      m_applicationRemoteControl.versionChangingEvent -= m_applicationRemoteControl_versionChangingEvent;
      m_applicationRemoteControl.versionNotChangedEvent -= m_applicationRemoteControl_versionNotChangedEvent;
      m_applicationRemoteControl.isDeviceConnectionOpenChangedEvent -= m_applicationRemoteControl_isDeviceConnectionOpenChangedEvent;
      m_applicationRemoteControl.defaultsLoadedEvent -= m_applicationRemoteControl_defaultsLoadedEvent;

      m_applicationRemoteControl.onlineModeProblemEvent -= communicationThread_onlineModeProblemEvent;

      m_database.languageChangedEvent -= m_database_languageChangedEvent;
      m_database.userLevelChangedEvent -= m_database_userLevelChangedEvent;

      ((CTV4BaseDatabase)m_database).moduleLoadedInDefaultLanguageEvent -= CDevInfoControl_moduleLoadedInDefaultLanguageEvent;

      ((CTV4BaseDatabase)m_database).tv4ActionChangedEvent -= CDevInfoControl_tv4ActionChangedEvent;

      ((CTV4BaseDatabase)m_database).xmlFileChangedEvent -= CDevInfoControl_xmlFileChangedEvent;
    }

    /// <summary>
    /// Keeps the database and looks up the remote control the host stored on it under the key
    /// "ApplicationRemoteControl".
    /// </summary>
    internal void setDatabase(IBaseDatabase a_database)
    {
      m_database = a_database;
      m_applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
    }
    #endregion EventLogging

    /// <summary>
    /// Shows heap size before and after a forced full collection. The first reading does not
    /// collect; the second passes true, so the runtime collects again before reporting. For
    /// example, 52,428,800 bytes shows as 51200 kb, since integer division drops any remainder.
    /// </summary>
    private void m_ctrlGCCollect_Click(object sender, RoutedEventArgs e)
    {
      long before = GC.GetTotalMemory(false);
      // A forced, blocking collection of every generation; waiting for finalizers then lets
      // objects freed by them be reclaimed by the next reading.
      GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
      GC.WaitForPendingFinalizers();
      long after = GC.GetTotalMemory(true);

      CMessageBox.Show("Vorher:" + before / 1024 + "kb, Nachher:" + after / 1024 + "kb");
    }

    private void m_ctrlExecuteCommandButton_Click(object sender, RoutedEventArgs e)
    {
      // The typed text goes to the host unchanged, as one command string.
      m_applicationRemoteControl.executeCommand(m_ctrlCommandTextBox.Text);
    }

    /// <summary>
    /// Saves only the Trace capture list, not the event list. Plain strings become one line each,
    /// and a group becomes its main text followed by its sub lines, each indented by a tab.
    /// </summary>
    private void m_ctrlSaveLogButton_Click(object sender, RoutedEventArgs e)
    {
      SaveFileDialog saveFileDialog = new SaveFileDialog();
      saveFileDialog.Filter = "*.log|*.log";
      if (saveFileDialog.ShowDialog() is true)
      {
        StreamWriter writer = new StreamWriter(saveFileDialog.FileName);
        foreach (var item in m_ctrlLoggingListBox.Items)
        {
          if (item is string line)
          {
            writer.WriteLine(line);
          }
          if (item is CLoggingGroup group)
          {
            writer.WriteLine(group.mainText);
            foreach (string subLine in group.subText)
            {
              writer.WriteLine("\t" + subLine);
            }
          }
        }
        writer.Close();
      }
    }

    private void m_ctrlFireEventsButton_Click(object sender, RoutedEventArgs e)
    {
      // The same call every tree-changing button in this window ends with.
      m_applicationRemoteControl.fireEvents(true);
    }

    private void m_ctrlAddParameters_Click(object sender, RoutedEventArgs e)
    {
      // A virtual folder below the root with three value parameters, which the delete and save
      // buttons work on; the read/write test serves those of them with odd ids.
      m_newDirTreeNode = m_applicationRemoteControl.createVirtualDirectory(m_database.currentTreeTable.rootNode, CMyDirType.singelton);
      // All three parameters are visible and writeable; the read/write test then answers for those
      // of them whose ids are odd.
      TTreeItemFlags flags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
      // Each call adds one value parameter under the new folder, using the arguments shown. A
      // second click makes a new folder, and the fields then refer only to the newest one.
      m_newParameterTreeNode1 = m_applicationRemoteControl.createVirtualValueParameter("Parameter 1", m_newDirTreeNode, flags, "", "", "%0.0lf", "", 0, 100, 0, "Dev1", 1);
      m_newParameterTreeNode2 = m_applicationRemoteControl.createVirtualValueParameter("Parameter 2", m_newDirTreeNode, flags, "", "", "%0.0lf", "", 0, 100, 0, "Dev2", 1);
      m_newParameterTreeNode3 = m_applicationRemoteControl.createVirtualValueParameter("Parameter 3", m_newDirTreeNode, flags, "", "", "%0.0lf", "", 0, 100, 0, "Dev3", 1);

      m_applicationRemoteControl.fireEvents(true);
    }

    private void m_ctrlDeleteParameter_Click(object sender, RoutedEventArgs e)
    {
      // The null check makes a repeated click, or a click before any folder exists, do nothing.
      if (m_newDirTreeNode != null)
      {
        m_applicationRemoteControl.deleteVirtualTreeNode(m_newDirTreeNode);
        m_newDirTreeNode = null;

        m_applicationRemoteControl.fireEvents(true);
      }
    }

    /// <summary>
    /// Round trip of the virtual tree. Every virtual node of this folder type is written into a
    /// data set and copied to an XML file; the folder is then deleted and rebuilt from the same
    /// data set. The rebuilt nodes are not stored in the fields, so the delete button has nothing
    /// to act on afterwards.
    /// </summary>
    private void m_ctrlSaveParameter_Click(object sender, RoutedEventArgs e)
    {
      var ds = new CTurboDataSet();
      m_applicationRemoteControl.saveVirtualTreeToDataset(ds, CMyDirType.singelton);

      // The XML copy is written before the tree is torn down, so the file shows the state that was
      // saved.
      ds.saveXml(@"C:\Users\devuser\Desktop\TestSaveTree.xml");

      m_applicationRemoteControl.deleteVirtualTreeNode(m_newDirTreeNode);
      m_newDirTreeNode = null;
      m_newParameterTreeNode1 = null;
      m_newParameterTreeNode2 = null;
      m_newParameterTreeNode3 = null;

      m_applicationRemoteControl.loadVirtualTreeFromDataset(ds, CMyDirType.singelton);

      m_applicationRemoteControl.fireEvents(true);

    }

    /// <summary>
    /// Arms the read/write test by attaching the handlers and preparing the timer, left disabled
    /// until an online read arrives. The button is disabled afterwards, so the handlers are
    /// attached once and do not run twice per event.
    /// </summary>
    private void m_ctrlReadParametersTest_Click(object sender, RoutedEventArgs e)
    {
      m_applicationRemoteControl.readParametersEvent += m_applicationRemoteControl_readParametersEvent;
      m_applicationRemoteControl.writeParametersEvent += m_applicationRemoteControl_writeParametersEvent;
      m_applicationRemoteControl.readOnlineParametersEvent += m_applicationRemoteControl_readOnlineParametersEvent;
      m_applicationRemoteControl.isOnlineModeChangedEvent += m_applicationRemoteControl_OnlineModeEvent;
      m_onlineTimer.Interval = TimeSpan.FromSeconds(1);
      m_onlineTimer.IsEnabled = false;
      m_onlineTimer.Tick += m_onlineTimer_Tick;

      m_ctrlReadParametersTest.IsEnabled = false;
    }

    /// <summary>
    /// Leaving online mode stops the timer; only the next online read request starts it again.
    /// </summary>
    private void m_applicationRemoteControl_OnlineModeEvent(object sender, EventArgs e)
    {
      if (!m_applicationRemoteControl.isOnlineMode)
      {
        m_onlineTimer.Stop();
      }
    }

    /// <summary>
    /// Each captured parameter gets the current second as its value, marked as coming from the
    /// device and time-stamped now. A tick at 12:00:37 sets the value "37".
    /// </summary>
    private void m_onlineTimer_Tick(object sender, EventArgs e)
    {
      foreach (ITV4Parameter parameter in m_onlineParameters)
      {
        parameter.errorMessage = null;
        parameter.setValueAndParameterSource(DateTime.Now.Second.ToString(), TParameterDataSource.device);
        parameter.lastDeviceTime = DateTime.Now;
      }
    }

    /// <summary>
    /// Moves every odd-id parameter out of the request into m_onlineParameters; even ids remain in
    /// the request list. After RemoveAt the later items shift down, so i is stepped back to check
    /// the item that moved in. With ids 4, 5, 7, 8: i=1 removes 5, and 7 is then checked at index
    /// 1.
    /// </summary>
    private void m_applicationRemoteControl_readOnlineParametersEvent(object sender, CParameterCommunicationEventArgs e)
    {
      m_onlineParameters.Clear();

      for (int i = 0; i < e.communicationParameters.Count; i++)
      {
        if (e.communicationParameters[i].id % 2 != 0)
        {
          m_onlineParameters.Add(e.communicationParameters[i]);

          e.communicationParameters.RemoveAt(i);
          i--;
        }
      }

      // The timer starts even when no odd id was found; its ticks then change nothing.
      m_onlineTimer.Start();
    }

    /// <summary>
    /// Odd-id writes are accepted as if the device took them: the error is cleared and the source
    /// set to device, but the value is not changed. They are removed from the request with the same
    /// index step-back.
    /// </summary>
    private void m_applicationRemoteControl_writeParametersEvent(object sender, CParameterCommunicationEventArgs e)
    {
      for (int i = 0; i < e.communicationParameters.Count; i++)
      {
        if (e.communicationParameters[i].id % 2 != 0)
        {
          ITV4Parameter parameter = (ITV4Parameter)e.communicationParameters[i];
          parameter.errorMessage = null;
          parameter.parameterSource = TParameterDataSource.device;
          parameter.lastDeviceTime = DateTime.Now;

          e.communicationParameters.RemoveAt(i);
          i--;
        }
      }
    }

    /// <summary>
    /// A one-off read answered the way the timer answers it: the current second as value, from the
    /// device, time-stamped now.
    /// </summary>
    private void m_applicationRemoteControl_readParametersEvent(object sender, CParameterCommunicationEventArgs e)
    {
      for (int i = 0; i < e.communicationParameters.Count; i++)
      {
        if (e.communicationParameters[i].id % 2 != 0)
        {
          ITV4Parameter parameter = (ITV4Parameter)e.communicationParameters[i];
          parameter.errorMessage = null;
          parameter.setValueAndParameterSource(DateTime.Now.Second.ToString(), TParameterDataSource.device);
          parameter.lastDeviceTime = DateTime.Now;

          e.communicationParameters.RemoveAt(i);
          i--;
        }
      }
    }

    /// <summary>
    /// Exports the directory of the node stored under key 601 to an XML file, then renders its
    /// print view to a PNG file.
    /// </summary>
    private void m_ctrlTestExportAndPrintBotton_Click(object sender, RoutedEventArgs e)
    {
      CTV4Directory directory = (CTV4Directory)m_database.currentTreeTable.nodeDictionary[601].treeItemDirectory;

      CTurboDataSet dataSet = new CTurboDataSet();
      directory.sif.exportToDataSet(dataSet);
      dataSet.saveXml(@"c:\users\devuser\Desktop\Exporttest.xml");

      DrawingVisual drawingVisual = new DrawingVisual();
      DrawingContext drawingContext = drawingVisual.RenderOpen();
      // The drawing area is the view's minimum print size, starting at the origin.
      Rect bounds = new Rect(new System.Windows.Point(0, 0), ((CWPF_SIFWrapper)directory.sifGUI).getMinPrintSize());

      ((CWPF_SIFWrapper)directory.sifGUI).print(drawingContext, bounds);

      // A DrawingVisual only keeps what was drawn once its context is closed, so this must come
      // before rendering.
      drawingContext.Close();

      // Render the Drawing into a RenderTargetBitmap.
      System.Windows.Media.Imaging.RenderTargetBitmap bmp = new System.Windows.Media.Imaging.RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
      bmp.Render(drawingVisual);

      // Save it to file.
      System.Windows.Media.Imaging.PngBitmapEncoder png = new System.Windows.Media.Imaging.PngBitmapEncoder();
      png.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bmp));

      // The using block closes the file even if encoding fails.
      using (Stream stm = File.Create(@"c:\users\devuser\Desktop\Exporttest.png"))
      {
        png.Save(stm);
      }
    }

    /// <summary>
    /// Forces every node of the current tree to count as visible by attaching an override handler
    /// to each one. Each click attaches one more handler per node, but the result stays true.
    /// </summary>
    private void m_ctrlMakeAllTreeNodeVisible_Click(object sender, RoutedEventArgs e)
    {
      foreach (IBaseTreeNode item in m_database.currentTreeTable.nodeList)
      {
        ((ITV4TreeNode)item).isItemVisibleOverrideEvent += node_isItemVisibleOverrideEvent;
      }

      m_applicationRemoteControl.fireEvents(true);
    }

    /// <summary>
    /// Answers true for any node, whatever its own flags say.
    /// </summary>
    private void node_isItemVisibleOverrideEvent(object sender, CIsItemOverrideEventArgs e)
    {
      e.result = true;
    }

    /// <summary>
    /// While checked, ids are raised by 1000 when a file is saved and lowered by 1000 when one is
    /// loaded. For example, 42 is saved as 1042 and read back as 42. A file saved while checked
    /// comes back with its ids only if the box is checked when loading.
    /// </summary>
    private void m_ctrlModifyTroIDs_Checked(object sender, RoutedEventArgs e)
    {
      m_applicationRemoteControl.saveTroFileIDEvent += applicationRemoteControl_saveTroFileIDEvent;
      m_applicationRemoteControl.loadTroFileIDEvent += applicationRemoteControl_loadTroFileIDEvent;
    }

    private void m_ctrlModifyTroIDs_Unchecked(object sender, RoutedEventArgs e)
    {
      m_applicationRemoteControl.saveTroFileIDEvent -= applicationRemoteControl_saveTroFileIDEvent;
      m_applicationRemoteControl.loadTroFileIDEvent -= applicationRemoteControl_loadTroFileIDEvent;
    }

    private void applicationRemoteControl_saveTroFileIDEvent(object sender, CTroFileIDEventArgs e)
    {
      e.id = e.id + 1000;
    }

    private void applicationRemoteControl_loadTroFileIDEvent(object sender, CTroFileIDEventArgs e)
    {
      e.id = e.id - 1000;
    }

    private void m_ctrlZoomDataLoggerButton_Click(object sender, RoutedEventArgs e)
    {
      // Sends four commands with the same name and different arguments, in this order.
      m_applicationRemoteControl.executeCommand("Datalogger.SetAxeCurrentRange", false, 0, 0, 5);
      m_applicationRemoteControl.executeCommand("Datalogger.SetAxeCurrentRange", true, 0, 20, 40);
      m_applicationRemoteControl.executeCommand("Datalogger.SetAxeCurrentRange", true, 1, -2, 2);
      m_applicationRemoteControl.executeCommand("Datalogger.SetAxeCurrentRange", true, 2, 0, 3);
    }

    private void startNewFile_Click(object sender, RoutedEventArgs e)
    {
      m_applicationRemoteControl.newFile("3730_3", 301500001, new string[] { "/nosplash" });
    }

    /// <summary>
    /// Loads a chosen file under the current database. If the dialog returns false or null, nothing
    /// happens. The filter pattern also matches extensions that only begin with "tro".
    /// </summary>
    private void m_ctrlLoadAnyTroFileButton_Click(object sender, RoutedEventArgs e)
    {
      OpenFileDialog openFileDialog = new OpenFileDialog();
      openFileDialog.Filter = "Tro Dateien|*.tro*";
      if (openFileDialog.ShowDialog() != true) return;

      try
      {
        CTroFile troFile = new CTroFile();

        troFile.readFromFile(openFileDialog.FileName);
        // The file's header is overwritten with the open database's module key and current version
        // number, so it is loaded as if it had been written for them.
        troFile.headerData.database = ((CTV4BaseDatabase)m_database).moduleKey;
        troFile.headerData.version = m_database.versionTable.currentVersionNr.ToString();

        
        m_applicationRemoteControl.loadFile(openFileDialog.FileName, troFile, TTV4Action.None);
      }
      catch (Exception exception)
      {
        MessageBox.Show(exception.Message);
      }
    }

    /// <summary>
    /// Folder type used to mark the virtual folders that the add, save and reload buttons create
    /// and select. The private constructor means instances are made only through the static
    /// property. The folders are printable, visible, searchable and shown in navigation, but cannot
    /// be moved by drag and drop, cut, pasted or deleted, and they have no folder images.
    /// </summary>
    private class CMyDirType : IDirectoryType
    {
      private CMyDirType()
      {
      }

      public static CMyDirType singelton { get; set; } = new CMyDirType();
      public bool isPrintable => true;
      public bool isVisibleInNormalTree => true;
      public bool isSearchable => true;
      public bool isInNavigation => true;
      public bool isDragAndDropMoveAllowed => false;
      public object closedFolderImage { get; set; } = null;
      public object openFolderImage { get; set; } = null;
      public bool isCutable => false;
      public bool isPasteable => false;
      public bool isDeleteable => false;
    }
  }
}
