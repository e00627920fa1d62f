/*
 * Lets the user pick the communication protocol and open the connection or server dialogs. The
 * protocol combo box mirrors the visible protocol tables of the current main table, and choosing
 * an entry writes its position in the full table array back to sdcCurrentProtocolIndex. Each
 * button starts an asynchronous dialog through the control manager. It then holds the window's
 * thread in a polling loop until actionCompletedCallback sets m_bActionCompleted, and afterwards
 * refreshes the button captions and the server name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4;

/// <summary>
/// Interaktionslogik für CCommunicationOptionsDlg.xaml
/// </summary>
public partial class CCommunicationOptionsDlg : Window {
  private CTV4ApplicationControlManager m_applicationControlManager;
  private CWPFInvokeWrapper m_invoker;

  public CCommunicationOptionsDlg(CTV4ApplicationControlManager a_applicationControlManager) {
    InitializeComponent();

    m_applicationControlManager = a_applicationControlManager;
    m_invoker = new CWPFInvokeWrapper(this);

    CGUIResourceManager.resourceManager.translateControl(this);
    updateProtocolsComboBox();

    updateConnectionButton();
    updateServerButton();

    updateServerName();

    // Hidden, not Collapsed, so the group's space stays in the layout.
    if (!CWindowsSettingsManagerProvider.getHasSCSServerDialog(CProgramm.database.moduleFullKey)) {
      m_ctrlServerGroupBox.Visibility = Visibility.Hidden;
    }

  }

  private void updateServerName() {
    // The server name is shown only while a server is connected. Otherwise the box is cleared.
    if (m_applicationControlManager.communicationManager.isServerConnected) {
      m_ctrlServerTextBox.Text = m_applicationControlManager.communicationManager.serverName;
    } else {
      m_ctrlServerTextBox.Text = "";
    }
  }

  private void updateServerButton() {
    m_ctrlServerButton.Content = m_applicationControlManager.communicationManager.serverDialogName + "...";
  }

  private void updateConnectionButton() {
    string strConnectionDialogName = null;
    if (m_applicationControlManager.communicationManager.hasConnectionDialog) {
      strConnectionDialogName = m_applicationControlManager.communicationManager.connectionDialogName;
    }

    // Without a connection dialog, the button shows only "..." and is disabled.
    if (strConnectionDialogName == null) {
      m_ctrlConnectionButton.Content = "...";
      m_ctrlConnectionButton.IsEnabled = false;
    } else {
      m_ctrlConnectionButton.IsEnabled = true;
      m_ctrlConnectionButton.Content = strConnectionDialogName + "...";
    }
  }

  private void updateProtocolsComboBox() {
    m_ctrlProtocolComboBox.Items.Clear();
    // This stays -1, leaving nothing selected, when the current protocol is hidden.
    int nectedComboIndex = -1;

    int index = 0;
    foreach (IBaseSdcTable sdcTable in ((CBaseDatabase)CProgramm.database).currentMainTable.sdcProtcolTables) {
      if (!sdcTable.hidden) {
        ComboBoxItem comboBoxItem = new ComboBoxItem();
        comboBoxItem.Content = sdcTable.protocolName;
        comboBoxItem.Tag = sdcTable;
        m_ctrlProtocolComboBox.Items.Add(comboBoxItem);

        // index counts every table, including hidden ones, because sdcCurrentProtocolIndex indexes
        // the full array. The combo position counts only the visible tables. For example, with
        // tables [A, hidden B, C] and a current index of 2, the combo index becomes 1.
        if (index == ((CBaseDatabase)CProgramm.database).currentMainTable.sdcCurrentProtocolIndex) {
          nectedComboIndex = m_ctrlProtocolComboBox.Items.Count - 1;
        }
      }
      index++;
    }
    m_ctrlProtocolComboBox.SelectedIndex = nectedComboIndex;
  }

  private void m_ctrlProtocolComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
    // Array.IndexOf maps the chosen table back to its position in the full array, so hidden tables
    // are counted again.
    IBaseSdcTable sdcTable = (IBaseSdcTable)((ComboBoxItem)m_ctrlProtocolComboBox.SelectedItem).Tag;
    ((CBaseDatabase)CProgramm.database).currentMainTable.sdcCurrentProtocolIndex = Array.IndexOf(((CBaseDatabase)CProgramm.database).currentMainTable.sdcProtcolTables, sdcTable);
  }

  private void m_ctrlConnectionButton_Click(object sender, RoutedEventArgs e) {
    setConnectionSettings();

    // Only the connection path invalidates and fires events on the global manager afterwards. The
    // server path does not.
    CProgramm.applicationControlManager.invalidateAll();
    CProgramm.applicationControlManager.fireEvents();
  }

  private void m_ctrlServerButton_Click(object sender, RoutedEventArgs e) {
    setServerConnection();
  }

  private void setConnectionSettings() {
    // The flag is reset before the begin call, so a callback that arrives during that call is not
    // overwritten. If it were overwritten, the wait loop would never end.
    m_bActionCompleted = false;
    m_applicationControlManager.beginShowConnectionDialog(new asyncCommunicationDelegate(this.actionCompletedCallback), null);
    waitForActionComplete();

    updateServerButton();
    updateConnectionButton();
    updateServerName();

  }

  private void waitForActionComplete() {
    // The thread stays here until the callback sets the flag. Each 100 ms pass calls pumpInvokes
    // so that invocations queued on the wrapper can proceed.
    while (!m_bActionCompleted) {
      System.Threading.Thread.Sleep(100);
      m_invoker.pumpInvokes();
    }
  }

  private bool m_bActionCompleted = false;
  private bool m_bActionSuccessfull = false;
  /// <summary>
  /// This matches asyncCommunicationDelegate. Both begin calls pass null as the tag, and the
  /// version-converted flag is not used.
  /// </summary>
  public void actionCompletedCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag) {
    m_bActionSuccessfull = (a_result == AsyncCommResult.OK);
    m_bActionCompleted = true;
  }

  private void setServerConnection() {
    m_bActionCompleted = false;
    m_applicationControlManager.beginShowServerDialog(new asyncCommunicationDelegate(this.actionCompletedCallback), null);
    waitForActionComplete();

    updateServerButton();
    updateConnectionButton();
    updateServerName();

  }

} // of class CCommunicationOptionsDlg
