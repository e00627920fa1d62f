/*
 * Information bar showing the module root name, current version, an optional beta marker and the
 * device address, coloured by build type, plus the current connection. The constructor hooks
 * database, application, communication and beta-assembly events, and every handler funnels into
 * updateInfoBar or updateConnectionString. The subscription to the address parameter is tracked in
 * a field and moved on version changes, because the current protocol table and its address can
 * change then. Methods that may run on other threads repost themselves to the control's thread
 * first.
 */
namespace IXRIRIO.View4
{
  using System;
  using System.Diagnostics;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Documents;
  using System.Windows.Media;
  using IXRIRIO.CommonWPFControls;
  using IXRIRIO.CoreObjects;
  using IXRIRIO.PureBaseTools;
  using IXRIRIO.TrovisView4SettingsManager;
  using IXRIRIO.TV4Interfaces;

  public partial class CInfoBar : UserControl
  {
    /// <summary>
    /// The address parameter currently subscribed to, kept so the handler can be removed from it
    /// later; null while no subscription exists.
    /// </summary>
    private IBaseParameter m_addressParameter = null;

    public CInfoBar()
    {
      InitializeComponent();
      // In the designer no database exists, so no events are hooked and the bar keeps its XAML
      // defaults.
      if( CProgramm.database == null )
        return; // Designmode

      CProgramm.database.languageChangedEvent += new EventHandler( database_languageChangedEvent );
      CProgramm.applicationControlManager.versionChangedEvent += new EventHandler( versionTable_versionChangedEvent );
      BetaVersionAttribute.betaAssemblyLoadedEvent += new EventHandler( BetaVersionAttribute_betaAssemblyLoadedEvent );
      CProgramm.applicationControlManager.communicationChangedEvent += new EventHandler( ApplicationControlManager_communicationChangedEvent );
      CProgramm.applicationControlManager.communicationManager.communicationConnectionChangedEvent += new EventHandler( CommunicationManager_communicationConnectionChangedEvent );
      CProgramm.applicationControlManager.isOnlineModeChangedEvent += new EventHandler( ApplicationControlManager_isOnlineModeChangedEvent );

      this.updateAddressEvent();
    }

    /// <summary>
    /// Chooses between the read-only text and the clickable link based on online mode alone.
    /// </summary>
    private void ApplicationControlManager_isOnlineModeChangedEvent(object sender, EventArgs e)
    {
      if (CProgramm.applicationControlManager.isOnlineMode)
      {
        m_ctrlReadOnlyInfoBarConnectionTextBlock.Visibility = Visibility.Visible;
        m_ctrlInfoBarConnectionTextBlock.Visibility = Visibility.Collapsed;
      }
      else
      {
        m_ctrlReadOnlyInfoBarConnectionTextBlock.Visibility = Visibility.Collapsed;
        m_ctrlInfoBarConnectionTextBlock.Visibility = Visibility.Visible;
      }
    }

    private void CommunicationManager_communicationConnectionChangedEvent( object sender, EventArgs e )
    {
      this.updateConnectionString();
    }

    private void updateAddressEvent()
    {
      // When called off the owning thread, the method queues itself onto that thread and returns,
      // so the rest always runs on the UI thread.
      if( ((CWPFInvokeWrapper)this).isInvokeRequired )
      {
        ((CWPFInvokeWrapper)this).invoke( new Action( delegate () { this.updateAddressEvent(); } ) );
        return;
      }

      if( m_addressParameter != null)
      {
        // Removal with a fresh delegate works because delegates compare equal by target and
        // method. Removing first keeps at most one subscription and detaches from the old table's
        // parameter.
        m_addressParameter.parameterValueChangedEvent -= new TParameterValueChangedDelegate( address_parameterValueChangedEvent );
        m_addressParameter = null;
      }

      if( CProgramm.database.currentMainTable.currentSdcProtocolTable.address != null )
      {
        CProgramm.database.currentMainTable.currentSdcProtocolTable.address.parameterValueChangedEvent += new TParameterValueChangedDelegate( address_parameterValueChangedEvent );
        m_addressParameter = CProgramm.database.currentMainTable.currentSdcProtocolTable.address;
      }
    }

    private void ApplicationControlManager_communicationChangedEvent( object sender, EventArgs e )
    {
      this.updateInfoBar();
    }

    private void address_parameterValueChangedEvent( IBaseParameter a_sender, EventArgs a_args )
    {
      this.updateInfoBar();
    }

    private void BetaVersionAttribute_betaAssemblyLoadedEvent( object sender, EventArgs e )
    {
      this.updateInfoBar();
    }

    /// <summary>
    /// A new version can bring a new protocol table, so the text is rebuilt and the address
    /// subscription is moved.
    /// </summary>
    private void versionTable_versionChangedEvent( object sender, EventArgs e )
    {
      this.updateInfoBar();
      this.updateAddressEvent();
    }

    private void database_languageChangedEvent( object sender, EventArgs e )
    {
      this.updateInfoBar();
    }

    public void updateInfoBar()
    {
      bool bBetaVersion = BetaVersionAttribute.isBetaAppDomain();
      bool bNightlyBuild = BetaVersionAttribute.isNightlyBuildAppDomain();
      // True when the two module directory lookups, which differ only in their boolean argument,
      // return different paths; it is one condition for showing the detour button.
      bool bModuleInstalledDirectory = CSettingsManager.getModuleDirectory( CProgramm.database.moduleFullKey, false ) != CSettingsManager.getModuleDirectory( CProgramm.database.moduleFullKey, true );

      // Nightly builds take precedence over beta builds; ordinary builds use the system highlight
      // colours so the bar follows the Windows theme.
      if( bNightlyBuild )
      {
        Background = Brushes.Black;
        m_ctrlInfoBarTextBlock.Foreground = Brushes.White;

        m_ctrlNightlyImage.Visibility = Visibility.Visible;
      }
      else
      {
        if (bBetaVersion)
        {
          this.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x96, 0x96, 0xC8));
          this.m_ctrlInfoBarTextBlock.Foreground = Brushes.White;

          this.m_ctrlInfoBarTextBlock.ToolTip = "Beta Version";
        }
        else
        {
          this.Background = SystemColors.HighlightBrush;
          this.m_ctrlInfoBarTextBlock.Foreground = SystemColors.HighlightTextBrush;
        }
      }
      this.m_ctrlInfoBarViewContent.Background = Background;

      // These indicators are only ever made visible here, so once shown they stay shown for the
      // life of the control.
      if( bModuleInstalledDirectory ||
        CWindowsSettingsManagerProvider.isFamilyConfigInLocalPath( CProgramm.database.moduleFullKey ) ||
        CWindowsSettingsManagerProvider.isModuleConfigInLocalPath( CProgramm.database.moduleFullKey ) )
      {
        m_ctrlDetourImageButton.Visibility = Visibility.Visible;
      }
      if( CApplicationConfig.isAlphaFamily )
      {
        this.m_ctrlAlphaTextBlock.Visibility = Visibility.Visible;
      }
      if( CApplicationConfig.isXXXXFamily )
      {
        this.m_ctrlXXXXTextBlock.Visibility = Visibility.Visible;
      }

      string addressInfo = "";

      // The address is appended only when the protocol table enables it and its processed value is
      // non-empty.
      if( CProgramm.database.currentMainTable.currentSdcProtocolTable.addressInfobar )
      {
        string str = CProgramm.database.currentMainTable.currentSdcProtocolTable.address.getProcessed();

        if( !String.IsNullOrEmpty( str ) )
          addressInfo = ", " + CProgramm.database.currentMainTable.currentSdcProtocolTable.address.name + " " + str;
      }

      String betaInfo = "";
      if( !CProgramm.database.versionTable.isVersionReleased( CProgramm.database.versionTable.currentVersionIndex ) &&
        !CApplicationConfig.hideBETAinInfoBar )
      {
        betaInfo = " (Beta)";
      }
      // Example: root "Main", unreleased version "V2" and address "Addr" with value "5" give
      // "Main, V2 (Beta), Addr 5".
      m_ctrlInfoBarTextBlock.Text = CProgramm.database.currentTreeTable.rootNode.treeItemDirectory.name + ", " + CProgramm.database.versionTable.currentVersionName + betaInfo + addressInfo;

      if( bNightlyBuild )
      {
        Assembly localModuleAssembly = Assembly.GetEntryAssembly();

        // Build is counted as days and Revision as two-second steps from this base, the scheme
        // .NET uses for wildcard version numbers; a Revision of 100 adds 200 seconds.
        DateTime buildDate = new DateTime( 2000, 1, 1 );
        buildDate += TimeSpan.FromDays( localModuleAssembly.GetName().Version.Build );
        buildDate += TimeSpan.FromSeconds( localModuleAssembly.GetName().Version.Revision * 2 );

        m_ctrlInfoBarTextBlock.Text += " (Build " + buildDate.ToShortDateString() + ", " + buildDate.ToShortTimeString() + ")";
      }

      // Must run after the foreground is set above, because the connection views copy it.
      this.updateConnectionString();
      m_ctrlInfoBarViewContent.updateContent();
    }

    private void updateConnectionString()
    {
      if( ((CWPFInvokeWrapper)this).isInvokeRequired )
      {
        ((CWPFInvokeWrapper)this).invoke( new Action( delegate () { this.updateConnectionString(); } ) );
        return;
      }

      this.m_ctrlInfoBarConnectionHyperlink.Foreground = this.m_ctrlInfoBarTextBlock.Foreground;
      this.m_ctrlReadOnlyInfoBarConnectionTextBlock.Foreground = this.m_ctrlInfoBarTextBlock.Foreground;

      String strCommunicationDisplayString = CProgramm.applicationControlManager.communicationManager.communicationConnectionDisplayString;

      // Both connection views are reset here; with a connection, online mode decides which one
      // is shown.
      this.m_ctrlReadOnlyInfoBarConnectionTextBlock.Visibility = Visibility.Collapsed;
      if( !String.IsNullOrEmpty( strCommunicationDisplayString ) )
      {
        bool bOnlineMode = CProgramm.applicationControlManager.isOnlineMode;
        // Offline, the clickable link is shown so the connection dialog can be opened from it;
        // online, only the read-only text is shown.
        this.m_ctrlInfoBarConnectionTextBlock.Visibility = bOnlineMode ? Visibility.Collapsed : Visibility.Visible;
        this.m_ctrlReadOnlyInfoBarConnectionTextBlock.Visibility = bOnlineMode ? Visibility.Visible : Visibility.Collapsed;
        this.m_ctrlInfoBarConnectionHyperlink.Inlines.Clear();
        this.m_ctrlInfoBarConnectionHyperlink.Inlines.Add( new Run( "@ " + strCommunicationDisplayString ) );

        this.m_ctrlReadOnlyInfoBarConnectionTextBlock.Text = "@ " + strCommunicationDisplayString;
      }
      else
      {
        // Without a connection, both views are hidden and their texts emptied.
        this.m_ctrlInfoBarConnectionTextBlock.Visibility = Visibility.Collapsed;
        this.m_ctrlInfoBarConnectionHyperlink.Inlines.Clear();
        this.m_ctrlReadOnlyInfoBarConnectionTextBlock.Text = "";
      }
    }

    private void M_ctrlDetourImageButton_Click( object sender, RoutedEventArgs e )
    {
      // Opens the database file with its shell-associated program.
      Process.Start(new ProcessStartInfo(CProgramm.database.databaseFilename) {UseShellExecute = true});
    }

    private void m_ctrlInfoBarConnectionHyperlink_Click( object sender, RoutedEventArgs e )
    {
      CProgramm.applicationControlManager.beginShowConnectionDialog( new asyncCommunicationDelegate( actionCompletedCallback ), null );
    }

    private void actionCompletedCallback( AsyncCommResult a_result, bool a_bVersionConverted, object a_tag )
    {

    }
  }
}
