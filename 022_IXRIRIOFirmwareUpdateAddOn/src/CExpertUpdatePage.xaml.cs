using IXRIRIO.CommonWPFControls.Wizard;
using System.IO;
using IXRIRIO.TV4Interfaces;
using System;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;

namespace IXRIRIO.FirmwareUpdateAddOn
{
	/// <summary>
	/// Interaction logic for CExpertUpdatePage.xaml
	/// </summary>
	public partial class CExpertUpdatePage : CWizardPage
	{
		#region variables

		/// <summary>
		/// the current language resource manager
		/// </summary>
		private CWPFLanguageResourceManager m_rm;

		/// <summary>
		/// the following page
		/// </summary>
		private CUpdateFirmwarePage m_updateFirmwarePage;

		/// <summary>
		/// the application remote control for connecting
		/// </summary>
		private IApplicationRemoteControl m_applicationRemoteControl;

		/// <summary>
		/// the current database
		/// </summary>
		private IBaseDatabase m_database;

		/// <summary>
		/// a valid connection able to update
		/// </summary>
		private bool m_bValidConnection;

		/// <summary>
		/// the internal guid for unique identification of the remote control connection
		/// </summary>
		private Guid m_connectGUID = Guid.NewGuid();
		#endregion variables

		#region constructor
		/// <summary>
		/// the standard constructor including the default language resource manager and the current database
		/// </summary>
		/// <param name="a_rm">the current language resource manager</param>
		/// <param name="a_database">the current database</param>
		public CExpertUpdatePage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
		{
            // Builds the page, hides the file info until a readable file is chosen and keeps the
            // wizard from moving on until both a valid file and a valid connection are confirmed.
            InitializeComponent();
            this.logoImageSource = FindResource("firmwareUpdateImage") as ImageSource;

			m_rm = a_rm;
            m_rm.translateControl(this);

			m_database = a_database;
			
			// Connecting and disconnecting both go through this remote control, so it has to be
			// present before the page is entered.
			m_applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

			// handle file information
			updateFileInfo();

            // moving on is allowed only with a valid file and a valid connection
            allowMoveNext = false;

            // create question page
			m_updateFirmwarePage = new CUpdateFirmwarePage(m_rm, m_database);
			// The update page is created once and shared, so the file name and connection set here
			// end up on the same firmware update manager it uses.
			nextPage = m_updateFirmwarePage;

			// connect to device when entering this page
			this.enterPageEvent += new EventHandler(CExpertUpdatePage_enterPageEvent);
		}
		#endregion constructor

		#region private methods
		/// <summary>
		/// close parent window
		/// </summary>
		private void close()
		{
			// disconnect
			disconnect();

			// close
            Window wizardWindow = (Window)this.getLogicalParentByType(typeof(Window));
			// The wizard window is found by walking up the logical tree, so this only works after
			// the page has been placed in a Window.
			wizardWindow.Close();
		}

		/// <summary>
		/// check the connection after the remote control has connected to the device
		/// </summary>
		private void connectToDeviceCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
		{
			// If the connect fails, the wizard is closed without an update; every early exit here
			// goes through close(), which disconnects first.
			if (a_result != AsyncCommResult.OK)
			{
                close();
				return;
			}

			// The adapter is disposed in the finally block, so it is released on every path,
			// including the early returns after a message box.
			IEasyCommunicationAdapter easyCommunicationAdapter = m_database.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter;
			try
			{
                IMessageBoxProvider messageBoxProvider = m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;

				IRemoteClientConnection remoteClientConnection = easyCommunicationAdapter.getRemoteClientConnection();
				string connectionString = remoteClientConnection.connection;
				// Only serial (com), usb, winusb and udp connections are accepted. The check
				// ignores case and leading or trailing spaces, so " COM3" counts as com.
				if (!connectionString.ToLowerInvariant().Trim().StartsWith("com", System.StringComparison.Ordinal)
					&& !connectionString.ToLowerInvariant().Trim().StartsWith("usb", System.StringComparison.Ordinal)
                    && !connectionString.ToLowerInvariant().Trim().StartsWith("winusb", System.StringComparison.Ordinal)
					&& !connectionString.ToLowerInvariant().Trim().StartsWith("udp", System.StringComparison.Ordinal))
				{
                    messageBoxProvider.Show(m_rm.getString("strWrongConnectionTypeMsg"),
                        m_rm.getString("strWrongConnectionTypeMsgDesc"),
                        m_rm.getString("strError"),
						ProviderMessageBoxButtons.OK,
						ProviderMessageBoxIcon.Warning,
						ProviderMessageBoxDefaultButton.Button1);
					close();
					return;
				}
				// The connection string is passed on before the local check, but if that check
				// fails the wizard is closed anyway.
				m_updateFirmwarePage.firmwareUpdateManager.connection = connectionString;

				if (!remoteClientConnection.isLocalConnection)
				{
                    messageBoxProvider.Show(m_rm.getString("strNotLocalConnectionMsg"),
                        m_rm.getString("strNotLocalConnectionMsgDesc"),
                        m_rm.getString("strError"),
						ProviderMessageBoxButtons.OK,
						ProviderMessageBoxIcon.Warning,
						ProviderMessageBoxDefaultButton.Button1);
                    close();
					return;
				}
				// The device is released again once the connection has been checked; the update
				// step uses the stored connection string instead.
				disconnect();

				m_bValidConnection = true;
				// Run again so that allowMoveNext can become true now that the connection is
				// valid.
				updateFileInfo();
			}
			finally
			{
				easyCommunicationAdapter.Dispose();
			}			
		}

		/// <summary>
		/// disconnect the remote control from the device
		/// </summary>
		private void disconnect()
		{
			m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGUID, null, true, null);
		}

        /// <summary>
        /// connect to device when entering this page
        /// </summary>
        private void CExpertUpdatePage_enterPageEvent(object sender, EventArgs e)
        {
			// connect to device
			m_applicationRemoteControl.beginConnectToDevice(m_connectGUID, connectToDeviceCallback, false, true, null);
        }
        #endregion private methods

        #region events
        /// <summary>
        /// Event for changing firmware update file and save it with the firmware update manager
        /// </summary>
        private void m_ctrlFileName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			updateFileInfo();
		}

		/// <summary>
		/// Update file info in the view and the firmware update manager.
		/// </summary>
		private void updateFileInfo()
		{
			// An empty or missing path hides the whole info group, which also blocks the next
			// step.
			if (m_ctrlFileNameTextBox.Text == "" || !File.Exists(m_ctrlFileNameTextBox.Text))
			{
				// file does not exist
				m_ctrlFileInfoGroupBox.Visibility = Visibility.Hidden;
			}
			else
			{
				m_ctrlFileInfoGroupBox.Visibility = Visibility.Visible;
				m_ctrlFileErrorTextBlock.Text = "";

				try
				{
                    // load a firmware update file which contains a firmware with variant data
					CFirmwareFileStorage firmwareUpdateFileStorage = CFirmwareFileStorage.loadFromFirmwareFiles(new string[] { m_ctrlFileNameTextBox.Text }); // get version

                    // fill meta information in the view
                    var metaDataDictionary = firmwareUpdateFileStorage.firmwareFiles[0].metaDataDic;
                    // Both metadata keys must be present and of the expected type; a missing key
                    // or a null cast throws, and the catch turns that into the error text.
                    CBootloaderStringsMetaDataItem bootloaderStrings = metaDataDictionary["APP_DESC"] as CBootloaderStringsMetaDataItem;
                    CVersionMetaDataItem version = metaDataDictionary["FW_VER"] as CVersionMetaDataItem;
					m_ctrlBootLoaderStringTextBlock.Text = bootloaderStrings.ToString();
					m_ctrlFirmwareVersionTextBlock.Text = version.ToString();

					// save a valid file with the firmware update manager
					m_updateFirmwarePage.firmwareUpdateManager.fileName = m_ctrlFileNameTextBox.Text;
					// The info grid is shown only after a successful load, and allowMoveNext
					// depends on that visibility.
					m_ctrlInfoGrid.Visibility = Visibility.Visible;
				}
				catch (Exception e)
				{
					// Load errors leave the group visible so the message can be shown, while the
					// hidden grid blocks moving on.
					m_ctrlInfoGrid.Visibility = Visibility.Hidden;
					m_ctrlFileErrorTextBlock.Text = e.Message;
				}
			}

			// Moving on needs a loaded file and a confirmed connection, in either order: this runs
			// after every text change and again after the connect callback.
			this.allowMoveNext = m_ctrlFileInfoGroupBox.Visibility == Visibility.Visible && m_ctrlInfoGrid.Visibility == Visibility.Visible && m_bValidConnection;
		}

		/// <summary>
		/// Event for choosing a firmware update file
		/// </summary>
		private void m_ctrlChooseSAMFileButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = m_rm.getString("strFileFilter");
			if (dlg.ShowDialog() == true)
			{
				// Setting the text fires TextChanged, which runs updateFileInfo for the chosen
				// file.
				m_ctrlFileNameTextBox.Text = dlg.FileName;
			}
		}
        #endregion events
    }
}
