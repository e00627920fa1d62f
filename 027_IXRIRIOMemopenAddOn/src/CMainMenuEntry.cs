/*
 * Adds a submenu to the host's main menu in which each item runs one command object against the
 * shared database and language resource manager. The constructor first reads version lists from
 * the settings and builds and translates the items. It then subscribes to the remote control's
 * connection and version events. The command-pen and logging items are shown only while the
 * database's current version number is in the matching list. All items are disabled while a device
 * connection is open, and language changes retranslate the whole submenu.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IXRIRIO.MemopenAddOn
{
  public class CMainMenuEntry : IAddOnMenuItem
  {
    MenuItem m_ctrlMemopenMainMenuItem;
    MenuItem m_ctrlMemopenReadMenuItem;
    MenuItem m_ctrlMemopenWriteMenuItem;
    MenuItem m_ctrlMemopenChangeStatusMenuItem;
    MenuItem m_ctrlMemopenCommandPenMenuItem;
    MenuItem m_ctrlMemopenReadLoggingMenuItem;
    MenuItem m_ctrlMemopenConnectionMenuItem;
    /// <summary>
    /// Kept as a field so it can be hidden together with the logging item, while the two unnamed
    /// separators are always shown.
    /// </summary>
    Separator m_ctrlLoggingSeparator;

    IBaseDatabase m_database;
    IApplicationRemoteControl m_applicationRemoteControl;
    /// <summary>
    /// Filled only by readVersionsFromSettings, and stays empty when its key is missing or empty,
    /// which keeps the matching item collapsed for every version.
    /// </summary>
    List<int> m_nCommandPenVersions = new List<int>();
    List<int> m_nLoggingVersions = new List<int>();

    public string parentMenuItemName
    {
      get { return "m_ctrlMainMenu"; }
    }

    public string nextName
    {
      get { return "m_ctrlOptionMenuItem"; }
    }

    public int nextOffset
    {
      get { return 0; }
    }

    public int order
    {
      get { return 2000; }
    }

    public object menuItem
    {
      get { return m_ctrlMemopenMainMenuItem; }
    }

    /// <summary>
    /// The same instance goes to every command created by a click and is switched to the current
    /// language by applyLanguage.
    /// </summary>
    CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("MemopenAddOnLanguages.xml");

    public CMainMenuEntry(IBaseDatabase a_database, Dictionary<string, string> a_otherSettings)
    {
      m_database = a_database;
      // Must run before updateVisiblityOfMenuItems at the end of the constructor, which checks
      // these lists.
      readVersionsFromSettings(a_otherSettings);
      m_database.languageChangedEvent += m_database_languageChangedEvent;

      // Header values are keys, and the bracketed numbers equal each item's position in Items
      // after the adds below, where separators take positions 2, 5 and 7.
      this.m_ctrlMemopenMainMenuItem = new System.Windows.Controls.MenuItem() { Header = "MenuItem.Header", Name = "m_ctrlMemopenMainMenuItem" };      
      this.m_ctrlMemopenReadMenuItem = new System.Windows.Controls.MenuItem() { Header = "MenuItem.Items[0].Header", Name = "m_ctrlMemopenReadMenuItem" };
      this.m_ctrlMemopenReadMenuItem.Click += new System.Windows.RoutedEventHandler(this.m_ctrlMemopenReadMenuItem_Click);
      this.m_ctrlMemopenWriteMenuItem = new System.Windows.Controls.MenuItem() { Header = "MenuItem.Items[1].Header", Name = "m_ctrlMemopenWriteMenuItem" };
      this.m_ctrlMemopenWriteMenuItem.Click += new System.Windows.RoutedEventHandler(this.m_ctrlMemopenWriteMenuItem_Click);
      this.m_ctrlMemopenChangeStatusMenuItem = new System.Windows.Controls.MenuItem() { Header = "MenuItem.Items[3].Header", Name = "m_ctrlMemopenChangeStatusMenuItem" };
      this.m_ctrlMemopenChangeStatusMenuItem.Click += new System.Windows.RoutedEventHandler(this.m_ctrlMemopenChangeStatusMenuItem_Click);
      this.m_ctrlMemopenCommandPenMenuItem = new System.Windows.Controls.MenuItem() { Header = "MenuItem.Items[4].Header", Name = "m_ctrlMemopenCommandPenMenuItem" };
      this.m_ctrlMemopenCommandPenMenuItem.Click += new System.Windows.RoutedEventHandler(this.m_ctrlMemopenCommandPenMenuItem_Click);
      this.m_ctrlMemopenReadLoggingMenuItem = new System.Windows.Controls.MenuItem() { Header = "MenuItem.Items[6].Header", Name = "m_ctrlMemopenReadLoggingMenuItem" };
      this.m_ctrlMemopenReadLoggingMenuItem.Click += new System.Windows.RoutedEventHandler(this.m_ctrlMemopenReadLoggingMenuItem_Click);
      this.m_ctrlMemopenConnectionMenuItem = new System.Windows.Controls.MenuItem() { Header = "MenuItem.Items[8].Header", Name = "m_ctrlMemopenConnectionMenuItem" };
      this.m_ctrlMemopenConnectionMenuItem.Click += new System.Windows.RoutedEventHandler(this.m_ctrlMemopenConnectionMenuItem_Click);

      m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenReadMenuItem);
      m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenWriteMenuItem);
      m_ctrlMemopenMainMenuItem.Items.Add(new Separator());
      m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenChangeStatusMenuItem);
      m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenCommandPenMenuItem);      
      m_ctrlLoggingSeparator = new Separator();
      m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlLoggingSeparator);
      m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenReadLoggingMenuItem);      

      m_ctrlMemopenMainMenuItem.Items.Add(new Separator());
      m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenConnectionMenuItem);     

      // Runs only after all items are added, so translateControl reaches the whole submenu.
      applyLanguage();
      // If the value is missing, the cast yields null and the next subscription throws
      // NullReferenceException. A value of another type throws InvalidCastException here.
      m_applicationRemoteControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
      m_applicationRemoteControl.isDeviceConnectionOpenChangedEvent += applicationRemoteControl_isDeviceConnectionOpenChangedEvent;
      m_applicationRemoteControl.versionChangedEvent += m_applicationRemoteControl_versionChangedEvent;
      // Sets only visibility, so items stay enabled until the first connection event arrives.
      updateVisiblityOfMenuItems();
    }

    private void readVersionsFromSettings(Dictionary<string, string> a_otherSettings)
    {
      string nCommandPenVersions;
      // TryGetValue leaves null when the key is missing, which the IsNullOrEmpty check skips. A
      // null dictionary throws here instead.
      a_otherSettings.TryGetValue("CommandPenVersions", out nCommandPenVersions);

      if (!string.IsNullOrEmpty(nCommandPenVersions))
      {
        // For example, "3,7" yields 3 and 7, while "3,,7" or a non-numeric part makes int.Parse
        // throw FormatException out of the constructor.
        foreach (var rawWertPart in nCommandPenVersions.Split(','))
        {
          m_nCommandPenVersions.Add(int.Parse(rawWertPart));
        }
      }

      string nLoggingVersions;
      a_otherSettings.TryGetValue("LoggingVersions", out nLoggingVersions);

      if (!string.IsNullOrEmpty(nLoggingVersions))
      {
        foreach (var rawWertPart in nLoggingVersions.Split(','))
        {
          m_nLoggingVersions.Add(int.Parse(rawWertPart));
        }
      }
    }

    private void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
    {
      updateVisiblityOfMenuItems();
    }

    private void updateVisiblityOfMenuItems()
    {
      // With list [3,7], current version 7 shows the item and version 5 collapses it, so it takes
      // no space in the menu.
      if (m_nCommandPenVersions.Contains(m_database.versionTable.currentVersionNr))
        m_ctrlMemopenCommandPenMenuItem.Visibility = Visibility.Visible;
      else
        m_ctrlMemopenCommandPenMenuItem.Visibility = Visibility.Collapsed;

      // The separator is switched with the logging item so no stray line is left when the item is
      // hidden.
      if (m_nLoggingVersions.Contains(m_database.versionTable.currentVersionNr))
      {
        m_ctrlMemopenReadLoggingMenuItem.Visibility = Visibility.Visible;
        m_ctrlLoggingSeparator.Visibility = Visibility.Visible;
      }
      else
      {
        m_ctrlMemopenReadLoggingMenuItem.Visibility = Visibility.Collapsed;
        m_ctrlLoggingSeparator.Visibility = Visibility.Collapsed;
      }
    }

    private void applicationRemoteControl_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
    {
      // The closure reads isDeviceConnectionOpen when it runs, not when the event fired. The cast
      // holds because Items contains only MenuItem and Separator objects, and the separators and
      // the connection item are disabled too.
      MethodInvoker method = () => {
        foreach (var item in m_ctrlMemopenMainMenuItem.Items)
        {
          ((FrameworkElement)item).IsEnabled = !m_applicationRemoteControl.isDeviceConnectionOpen;
        }
      };

      // The update is queued through the wrapper for the menu item, so this handler returns before
      // the items change.
      new CWPFInvokeWrapper(m_ctrlMemopenMainMenuItem).beginInvoke(method);
    }

    private void m_ctrlMemopenReadMenuItem_Click(object sender, RoutedEventArgs e)
    {
      // Each click builds a fresh command, so nothing carries over between clicks.
      var cmd = new CReadMemoPenCommand(m_database, m_rm);
      cmd.read();
    }

    private void m_ctrlMemopenWriteMenuItem_Click(object sender, RoutedEventArgs e)
    {
      var cmd = new CWriteMemoPenCommand(m_database, m_rm);
      cmd.write();
    }

    private void m_ctrlMemopenChangeStatusMenuItem_Click(object sender, RoutedEventArgs e)
    {
      var cmd = new CReadWriteStatusMemoPenCommand(m_database, m_rm);
      cmd.readWriteStatus();
    }

    private void m_ctrlMemopenCommandPenMenuItem_Click(object sender, RoutedEventArgs e)
    {
      var cmd = new CCommandMemoPenCommand(m_database, m_rm);
      cmd.writeCommandPen();
    }

    private void m_ctrlMemopenReadLoggingMenuItem_Click(object sender, RoutedEventArgs e)
    {
      var cmd = new CReadLoggingMemoPenCommand(m_database, m_rm);
      cmd.readLogging();
    }

    private void m_ctrlMemopenConnectionMenuItem_Click(object sender, RoutedEventArgs e)
    {
      CMemoPenBaseCommand memoPenCommand = new CMemoPenBaseCommand(m_database, m_rm);
      memoPenCommand.showConnectionDlg();
    }
    
    private void m_database_languageChangedEvent(object sender, EventArgs e)
    {
      applyLanguage();
    }

    /// <summary>
    /// The language is set before translateControl so the texts come out in the new language.
    /// </summary>
    private void applyLanguage()
    {
      m_rm.setLanguage(m_database.language);
      m_rm.translateControl(m_ctrlMemopenMainMenuItem);
    }
  }
}
