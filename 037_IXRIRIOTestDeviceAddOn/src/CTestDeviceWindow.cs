/*
 * Lets the user build a list of device parameters from the host program's tree, run tests over
 * them and keep the results, plus an error count, for display. CTreeNodeTestEntry wraps one
 * parameter tree node and derives its error and OK flags from the result text. The window gathers
 * entries from the host's context menus, and a CollectionChanged handler plus per-entry
 * PropertyChanged handlers keep errorCount equal to the number of entries in error. setDatabase
 * has to run before any menu, load or save action, since those all use m_database and the
 * remote-control object it supplies. The list is saved as a two-table dataset, with a VERSION row
 * and one IDs row per entry, to files chosen by the user or to a per-device default path on
 * unload, and it is restored from them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using Microsoft.Win32;
using System.IO;
using IXRIRIO.CommonWPFControls;
using System.Windows.Threading;

namespace IXRIRIO.TestDeviceAddOn
{   
  /// <summary>
  /// Bindable wrapper for one parameter tree node in the test list, carrying its latest result text
  /// and the flags derived from it.
  /// </summary>
  public class CTreeNodeTestEntry : INotifyPropertyChanged
  {
    internal CTreeNodeTestEntry(IBaseTreeNode a_node)
    {
      treeNode = a_node;
    }

    public IBaseTreeNode treeNode { get; private set; }
    
    private string m_strTestResult;

    
    public bool isError { get; private set; }
    public bool isOK { get; private set; }
    /// <summary>
    /// Starts true, so a new entry shows as repeated until the window's updateRepeatedParameters
    /// recomputes every entry.
    /// </summary>
    private bool m_bIsRepeatedParameter = true;

    /// <summary>
    /// Raises PropertyChanged only on a real change, so repeated recomputation does not cause
    /// needless UI updates.
    /// </summary>
    public bool isRepeatedParameter
    {
      get { return m_bIsRepeatedParameter; }
      set
      {
        if (value != m_bIsRepeatedParameter)
        {
          m_bIsRepeatedParameter = value;
          if (PropertyChanged!=null)
            PropertyChanged(this, new PropertyChangedEventArgs("isRepeatedParameter"));
        }
      }
    }
    
    
    /// <summary>
    /// Joins the ids of the parameters that depend on this one, each prefixed with '&amp;' and
    /// separated by commas. Ids 3 and 12 give "&amp;3,&amp;12". No dependent list gives an empty
    /// string.
    /// </summary>
    public string directLinks
    {
      get
      {
        string returnValue = "";

        var dependetParameters = treeNode.treeItemParameter.getDirectCommunicationDependetParameters();
        if (dependetParameters == null)
          return returnValue;

        foreach (var parameter in dependetParameters)
        {
          if (returnValue != "")
            returnValue += ",";
          returnValue += "&" + parameter.id.ToString();
        }
        return returnValue;
      }
    }
    
    public string testResult
    {
      get
      {
        return m_strTestResult;
      }
      // The old flags are saved before checkText recomputes them, so isError and isOK are
      // announced only when they actually flip. The window's errorCount bookkeeping relies on
      // that, because it adds or subtracts one for every isError notification.
      set 
      {
        if (m_strTestResult!=value)
        {
          m_strTestResult=value;
          bool oldIsEror = this.isError;
          bool oldIsOK = this.isOK;
          checkText();

          if (PropertyChanged != null)
          {
            PropertyChanged(this, new PropertyChangedEventArgs("testResult"));
            if (oldIsEror != this.isError)
              PropertyChanged(this, new PropertyChangedEventArgs("isError"));
            if (oldIsOK != this.isOK)
              PropertyChanged(this, new PropertyChangedEventArgs("isOK"));
          }
        }
      }
    }

    /// <summary>
    /// The two checks are independent substring tests, so a text containing both "Fehler" and "OK"
    /// sets both flags. Text containing neither clears both.
    /// </summary>
    private void checkText()
    {
      isError = m_strTestResult.Contains("Fehler");
      isOK = m_strTestResult.Contains("OK");      
    }

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion
  }

  /// <summary>
  /// Interaction logic for CTestDeviceWindow.xaml
  /// </summary>
  public partial class CTestDeviceWindow : UserControl, IAddOnWindow, INotifyPropertyChanged
  {
    /// <summary>
    /// Dependency properties let XAML bindings see changes to the seed, the error count and the
    /// progress text without any PropertyChanged calls.
    /// </summary>
    public static DependencyProperty randomSeedProperty = DependencyProperty.Register(
        "randomSeed",                   // Property name
        typeof(int),                    // Property type
        typeof(CTestDeviceWindow),           // Property owner class
        new FrameworkPropertyMetadata(0));

    public int randomSeed
    {
      get { return (int)GetValue(randomSeedProperty); }
      set { SetValue(randomSeedProperty, value); }
    }

    public static DependencyProperty errorCountProperty = DependencyProperty.Register(
        "errorCount",                   // Property name
        typeof(int),                    // Property type
        typeof(CTestDeviceWindow),           // Property owner class
        new FrameworkPropertyMetadata(0));

    public int errorCount
    {
      get { return (int)GetValue(errorCountProperty); }
      set { SetValue(errorCountProperty, value); }
    }

    public static DependencyProperty progressTextProperty = DependencyProperty.Register(
        "progressText",                   // Property name
        typeof(string),                    // Property type
        typeof(CTestDeviceWindow),           // Property owner class
        new FrameworkPropertyMetadata(null));

    public string progressText
    {
      get { return (string)GetValue(progressTextProperty); }
      set { SetValue(progressTextProperty, value); }
    }
    
    
    private IBaseDatabase m_database;
    private IApplicationRemoteControl m_applicationRemoteControl;

    /// <summary>
    /// Stores the database and subscribes to the host's context-menu event. It assumes the database
    /// supplies an IApplicationRemoteControl under the "ApplicationRemoteControl" key.
    /// </summary>
    internal void setDatabase(IBaseDatabase a_database)
    {
      m_database = a_database;
      m_applicationRemoteControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
      m_applicationRemoteControl.contextMenuPopupEvent += m_applicationRemoteControl_contextMenuPopupEvent;      
    }

    /// <summary>
    /// Adds an "add to this add-on" item to host context menus. List-view menus always get it.
    /// Tree-view menus get it only when the popup comes from "CommonTreeAddOn". A separator goes in
    /// only if the menu already has items, and cancelPopup is cleared so the menu still opens when
    /// this item is its only content.
    /// </summary>
    void m_applicationRemoteControl_contextMenuPopupEvent(object sender, CContextMenuPopupEventArgs e)
    {
      ContextMenu contextMenu = e.contextMenu as ContextMenu;
      
      if (e.contextMenuPopupSource == TContextMenuPopupSource.ListView)
      {        
        MenuItem menuItem = new MenuItem()
        {
          Header = "Hinzufügen zu TestDeviceAddOn"
        };
        menuItem.Click+=ctrlAddListViewMenuItem_Click;
        if (contextMenu.Items.Count > 0)
          contextMenu.Items.Add(new Separator());        
        contextMenu.Items.Add(menuItem);
        e.cancelPopup = false;
      }

      if (e.contextMenuPopupSource == TContextMenuPopupSource.TreeView)
      {
        if (e.addOnName == "CommonTreeAddOn")
        {
          MenuItem menuItem = new MenuItem()
          {
            Header = "Hinzufügen zu TestDeviceAddOn"
          };
          menuItem.Click += ctrlAddTreeMenuItem_Click;
          // The popup situation travels in Tag; ctrlAddTreeMenuItem_Click later casts it to
          // IBaseTreeNode.
          menuItem.Tag = e.popupSituation;
          if (contextMenu.Items.Count > 0)
            contextMenu.Items.Add(new Separator());
          contextMenu.Items.Add(menuItem);
          e.cancelPopup = false;
        }
      }
    }

    /// <summary>
    /// Adds the clicked tree node and all its parameter descendants, then recomputes the repeated
    /// flags across the whole list.
    /// </summary>
    private void ctrlAddTreeMenuItem_Click(object sender, RoutedEventArgs e)
    {
      this.addTreeNodeToList((IBaseTreeNode)((MenuItem)sender).Tag);
      updateRepeatedParameters();
    }

    /// <summary>
    /// Uses the host's current selection instead of a Tag, because a list-view menu can act on
    /// several selected nodes at once.
    /// </summary>
    private void ctrlAddListViewMenuItem_Click(object sender, RoutedEventArgs e)
    {
      foreach (IBaseTreeNode node in m_applicationRemoteControl.currentSelectedTreeNodes)
      {
        addTreeNodeToList(node);
      }
      updateRepeatedParameters();
    }

    
    #region properties    

    private ObservableCollection<CTreeNodeTestEntry> m_treeNodeList = new ObservableCollection<CTreeNodeTestEntry>();
    public IList<CTreeNodeTestEntry> treeNodeList
    {
      get
      {
        return this.m_treeNodeList;
      }
    }

    #endregion

    #region construction and clearning up

    public CTestDeviceWindow()
    {
      InitializeComponent();
      this.DataContext = this;

      m_treeNodeList.CollectionChanged += m_treeNodeList_CollectionChanged;
    }

    /// <summary>
    /// Keeps errorCount and the entry subscriptions in step with adds and removes. An entry that
    /// already has an error result, as when loaded with results, counts as soon as it is added. A
    /// Reset, as raised by Clear, brings no OldItems, so callers that clear the list must undo the
    /// counts and subscriptions first.
    /// </summary>
    void m_treeNodeList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.OldItems != null)
      {
        foreach (CTreeNodeTestEntry entry in e.OldItems)
        {
          if (entry.isError)
            this.errorCount--;
          entry.PropertyChanged -= entry_PropertyChanged;
        }
      }
      
      if (e.NewItems != null)
      {
        foreach (CTreeNodeTestEntry entry in e.NewItems)
        {
          if (entry.isError)
            this.errorCount++;          
          entry.PropertyChanged += entry_PropertyChanged;
        }
      }
    }

    /// <summary>
    /// Only isError changes matter. Each notification flips the flag, so one increment or decrement
    /// keeps the count exact.
    /// </summary>
    void entry_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName=="isError")
      {
        if (((CTreeNodeTestEntry)sender).isError)
          this.errorCount++;
        else
          this.errorCount--;
      }
    }
    #endregion

    #region IAddOnWindow implementation
    public Guid guid
    {
      get { return new Guid("BDAB10E8-6E64-4256-94B0-2762EEDA4302"); }
    }

    public TDockSituations defaultDock
    {
      get { return TDockSituations.dockBottom; }
    }

    public TDockSituations allowedDocking
    {
      // Flags are OR-combined, allowing every docking side, floating and multi-dock.
      get { return TDockSituations.dockLeft | TDockSituations.dockTop | TDockSituations.dockRight | TDockSituations.dockBottom | TDockSituations.floating | TDockSituations.multiDock; }
    }

    public Guid mergeWithWindow
    {
      get { return Guid.Parse("DF5086E0-0CA8-44B6-94EE-6A36D1D20A57"); }
    }

    public int order
    {
      get { return 0; }
    }

    public object frameworkElement
    {
      get { return this; }
    }

    public string windowTitle
    {
      get { return "Geräte-Test"; }
    }

    public TSize requestedSize
    {
      get { return new TSize(400,400); }
    }
    
    public event EventHandler visiblityRequestedEvent;
    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

 

    #region private methods
    /// <summary>
    /// Depth-first walk that adds the given node, if it is a parameter, and then every parameter
    /// below it. Nodes already in the list are added again; duplicates are marked through
    /// isRepeatedParameter instead.
    /// </summary>
    private void addTreeNodeToList(IBaseTreeNode a_node)
    {
      if (a_node.treeItemType == TTreeItemTypes.cParameter )
        m_treeNodeList.Add(new CTreeNodeTestEntry(a_node));
      foreach (IBaseTreeNode node in a_node.childNodes)
      {
        addTreeNodeToList(node);
      }
    }    
    #endregion

    #region private event handlers

    private void m_ctrlDefaultValueTestButton_Click(object sender, RoutedEventArgs e)
    {
      CDefaultValuesTest test = new CDefaultValuesTest(treeNodeList, m_database);
      executeTest(test);
    }

    /// <summary>
    /// Each test object is new, so its progress event is wired up here every time before execute
    /// runs.
    /// </summary>
    private void executeTest(CBaseTest a_test)
    {
      a_test.progressEvent+=a_test_progressEvent;
      a_test.execute();
    }

    void a_test_progressEvent(object sender, CProgressEventArgs e)
    {
      this.progressText = e.progressText;
    }

    private void m_ctrlRangeTestButton_Click(object sender, RoutedEventArgs e)
    {
      CRangesTest test = new CRangesTest(treeNodeList, m_database);
      executeTest(test);
    }

    /// <summary>
    /// The seed is bumped after each run, so the next random or persistent test draws a different
    /// sequence. The seed the user set is used only for the first run.
    /// </summary>
    private void m_ctrlRandomValuesTestButton_Click(object sender, RoutedEventArgs e)
    {
      CRandomWriteTest test = new CRandomWriteTest(randomSeed, treeNodeList, m_database, false);
      executeTest(test);
      randomSeed++;
    }

    private void m_ctrlPersistentTestButton_Click(object sender, RoutedEventArgs e)
    {
      CRandomWriteTest test = new CRandomWriteTest(randomSeed, treeNodeList, m_database, true);
      executeTest(test);
      randomSeed++;
    }

    /// <summary>
    /// Removes the last selected item over and over. The loop relies on each removal from the bound
    /// list also shrinking SelectedItems.
    /// </summary>
    private void DeleteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      while (m_ctrlListView.SelectedItems.Count > 0)
      {
        treeNodeList.Remove((CTreeNodeTestEntry)m_ctrlListView.SelectedItems[m_ctrlListView.SelectedItems.Count-1]);
      }
      updateRepeatedParameters();
    }

    /// <summary>
    /// Any read or validation failure, including the version checks and number parsing in
    /// loadFromDataset, is caught here and shown through the host's message-box provider.
    /// </summary>
    private void LoadMenuItem_Click(object sender, RoutedEventArgs e)
    {
      OpenFileDialog dlg = new OpenFileDialog()
      {
        Filter = "*.troTestCollection|*.troTestCollection"
      };
      bool? result = dlg.ShowDialog(Application.Current.MainWindow);
      if (result == true)
      {
        CTurboDataSet dataset = new CTurboDataSet();
        try
        {
          dataset.readXml(dlg.FileName);
          loadFromDataset(dataset, true);
        }
        catch (Exception exc)
        {
          ((IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider")).Show(exc);
        }
      }
    }

    /// <summary>
    /// Rebuilds the list from a saved dataset. The file must name the same ModuleKey and current
    /// version number as the open database, or an exception is thrown before the list is touched.
    /// Each IDs row is taken only if its TID is still a parameter node whose parameter id equals
    /// PID. Other rows are counted and their names collected for a warning. a_bLoadResults decides
    /// whether saved result texts are restored.
    /// </summary>
    private void loadFromDataset(CTurboDataSet a_ds, bool a_bLoadResults)
    {
      CTurboDataTable versiontable = a_ds.getTable("VERSION");
      if (versiontable == null)
      {
        throw new FileFormatException("VERSION Tabelle konnte nicht gefunden werden.");
      }

      if (!versiontable.containsColumn("Device"))
      {
        throw new FileFormatException("Device Spalte konnte in VERSION Tabelle nicht gefunden werden.");
      }
     
      if (!versiontable.containsColumn("VER"))
      {
        throw new FileFormatException("VER Spalte konnte in VERSION Tabelle nicht gefunden werden.");
      }
     
      // Only row 0 of VERSION is read. int.Parse throws if VER is not numeric.
      string device = versiontable.getItem("Device", 0);
      int ver = int.Parse(versiontable.getItem("VER",0));
      
      if (device != m_database.getAdditionalValue("ModuleKey").ToString())
      {
        throw new Exception("Die Datei ist für ein anderes Gerät (" + device + ").");
      }
      if (ver != m_database.versionTable.currentVersionNr)
      {
        throw new Exception("Die Datei ist für eine andere Version des Gerätes (" + ver.ToString() + ").");
      }

      string notloadednodes = "";
      int notloadedcount=0;
      CTurboDataTable idtable = a_ds.getTable("IDs");
      if (idtable == null)
      {
        throw new FileFormatException("IDs Tabelle konnte nicht gefunden werden.");
      }
      // An IDs table with no rows returns here, before the column checks. The current list is then
      // left as it was instead of being emptied.
      if (idtable.rowCount == 0)
        return ;
      
      if (!idtable.containsColumn("TID"))
      {
        throw new FileFormatException("TID Spalte konnte in IDs Tabelle nicht gefunden werden.");
      }

      if (!idtable.containsColumn("PID"))
      {
        throw new FileFormatException("PID Spalte konnte in IDs Tabelle nicht gefunden werden.");
      }

      if (!idtable.containsColumn("Name"))
      {
        throw new FileFormatException("Name Spalte konnte in IDs Tabelle nicht gefunden werden.");
      }

      if (!idtable.containsColumn("Result"))
      {
        throw new FileFormatException("Result Spalte konnte in IDs Tabelle nicht gefunden werden.");
      }
     
      // Undoes the error counts and handlers by hand, because Clear raises a Reset with no
      // OldItems and the CollectionChanged handler would otherwise miss these entries.
      foreach (CTreeNodeTestEntry entry in m_treeNodeList)
      {
        if (entry.isError)
          this.errorCount--;
        entry.PropertyChanged -= entry_PropertyChanged;
      }
      this.treeNodeList.Clear();
      for (int rowindex=0; rowindex<idtable.rowCount; rowindex++)
      {
        int tid = int.Parse(idtable.getItem("TID", rowindex));
        int pid = int.Parse(idtable.getItem("PID", rowindex));

        if (m_database.currentTreeTable.nodeDictionary.ContainsKey(tid))
        {
          IBaseTreeNode node = m_database.currentTreeTable.nodeDictionary[tid];
          if (node.treeItemType == TTreeItemTypes.cParameter)
          {
            if (node.treeItemParameter.id == pid)
            {
              if (a_bLoadResults)
                treeNodeList.Add(new CTreeNodeTestEntry(node) { testResult = idtable.getItem("Result", rowindex) });
              else
                treeNodeList.Add(new CTreeNodeTestEntry(node));
              continue;
            }
          }
        }
        notloadedcount++;
        notloadednodes += "Parameter '" + idtable.getItem("Name", rowindex) + "'" + Environment.NewLine;
      }

      if (notloadedcount>0)
      {
        notloadednodes = notloadedcount.ToString() + " Parameter konnten nicht zugeordnet werden (TROVIS-VIEW Datenbank wurde umgebaut):" + Environment.NewLine + notloadednodes;
        ((IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider")).Show("Es wurden nicht alle Parameter geladen.", notloadednodes, "TestDeviceAddOn", ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
      }
      updateRepeatedParameters();
    }
    
    /// <summary>
    /// The first entry for a parameter id, in list order, is not repeated, and later ones are. Ids
    /// 5, 7, 5 give false, false, true.
    /// </summary>
    private void updateRepeatedParameters()
    {
      HashSet<int> idList = new HashSet<int>();
      foreach (CTreeNodeTestEntry entry in m_treeNodeList)
      {
        if (!idList.Contains(entry.treeNode.treeItemParameter.id))
        {
          idList.Add(entry.treeNode.treeItemParameter.id);
          entry.isRepeatedParameter = false;
        }
        else
        {
          entry.isRepeatedParameter = true;
        }
      }
    }

    private void SaveAsMenuItem_Click(object sender, RoutedEventArgs e)
    {
      SaveFileDialog dlg = new SaveFileDialog()
      {
        Filter = "*.troTestCollection|*.troTestCollection"
      };
      bool? result = dlg.ShowDialog(Application.Current.MainWindow);
      if (result == true)
      {
        CTurboDataSet  dataset = generateDataSet();
        try
        {
          dataset.saveXml(dlg.FileName);
        }
        catch (Exception exc)
        {
          ((IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider")).Show(exc);
        }
      }     
    }

    /// <summary>
    /// Writes the layout that loadFromDataset expects: an IDs table with TID, PID, Name and Result
    /// per entry, in list order, and a one-row VERSION table holding the ModuleKey and the current
    /// version number.
    /// </summary>
    private CTurboDataSet generateDataSet()
    {
      CTurboDataSet dataset = new CTurboDataSet();
      CTurboDataTable table = new CTurboDataTable("IDs");
      table.addColumn("TID");
      table.addColumn("PID");
      table.addColumn("Name");
      table.addColumn("Result");
      foreach (CTreeNodeTestEntry entry in treeNodeList)
      {
        table.addRow(new string[] { entry.treeNode.id.ToString(), entry.treeNode.treeItemParameter.id.ToString(), entry.treeNode.treeItemParameter.name, entry.testResult });
      }
      dataset.addTable(table);

      CTurboDataTable versiontable = new CTurboDataTable("VERSION");
      versiontable.addColumn("Device");
      versiontable.addColumn("VER");
      versiontable.addRow(new string[] { m_database.getAdditionalValue("ModuleKey").ToString() , m_database.versionTable.currentVersionNr.ToString()});

      dataset.addTable(versiontable);
      return dataset;
    }

    /// <summary>
    /// One file per device key and version under the local application-data folder, e.g.
    /// TestDevice_&lt;key&gt;_&lt;ver&gt;.troTestCollection. A different version never picks up
    /// another version's list.
    /// </summary>
    private string getDefaultPath()
    {
      return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TestDevice_" + m_database.getAdditionalValue("ModuleKey").ToString() + "_" + m_database.versionTable.currentVersionNr.ToString() + ".troTestCollection");
    }

    /// <summary>
    /// Saves the list automatically whenever the control unloads, overwriting the default file.
    /// Errors are reported, not thrown.
    /// </summary>
    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
      string path = getDefaultPath();
      try
      {
        CTurboDataSet dataset = generateDataSet();
        dataset.saveXml(path);
      }
      catch (Exception exc)
      {
        ((IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider")).Show(exc);
      }     

    }

    /// <summary>
    /// Restores the saved list only into an empty list, so re-loading the control does not replace
    /// entries already present. Results are not restored here, only the parameter selection.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      if (this.treeNodeList.Count > 0)
        return;

      string path = getDefaultPath();

      if (!File.Exists(path))
        return;

      try
      {
        CTurboDataSet dataset = new CTurboDataSet();
        dataset.readXml(path);
        loadFromDataset(dataset, false);
      }
      catch (Exception exc)
      {
        ((IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider")).Show(exc);
      }
    }

    #endregion



    
   
  }
}
