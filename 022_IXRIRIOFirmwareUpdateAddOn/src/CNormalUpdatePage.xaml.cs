/*
 * Wizard page that reads the device's firmware information when it is entered, then offers the
 * firmware update lines that apply to it. When entry is raised, the read starts; on completion
 * firmwareWasReadCallback hides the wait animation, enables Next, fills possibleLines, checks
 * protocol and connection, and sets currentFirmwareLineIndex to 0. That index change shows the
 * chosen line's versions, readme and variants, and pushes its settings into the next page's
 * firmwareUpdateManager. A failed read or any failed connection check closes the hosting window
 * through close(true). Picking a variant in the combo box sets the firmware file path on the same
 * manager.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.SSP;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// Interaction logic for CNormalUpdatePage.xaml
    /// </summary>
    public partial class CNormalUpdatePage : CWizardPage
    {
        /// <summary>
        /// One offered update line; updateLineIndex points back into the config file's lines, while
        /// the item's position in possibleLines is what currentFirmwareLineIndex selects.
        /// </summary>
        public class CUpdateLineDesc
        {
            public Int32 updateLineIndex { get; set; }
            public String updatedFirmwareVersionText { get; set; }
            public Boolean isDowngrade { get; set; }
            public Boolean isUpdateNotToLatest { get; set; }
        }

        /// <summary>
        /// Rebuilt by updatePossibleUpdateLines after each completed read; currentFirmwareLineIndex
        /// is a position in this list, not a config line index.
        /// </summary>
        public ObservableCollection<CUpdateLineDesc> possibleLines { get; } = new ObservableCollection<CUpdateLineDesc>();

        //current language
        private CWPFLanguageResourceManager m_rm_AddonResourceManager = null;
        private IBaseDatabase m_database = null;
        private CFirmwareUpdatesConfigFile m_firmwareUpdatesConfigFile;
        private CUpdateFirmwarePage m_updateFirmwarePage;
        private CReadFirmwareInfosManager m_readFirmwareInfosManager;

        internal CNormalUpdatePage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database, CFirmwareUpdatesConfigFile a_firmwareUpdatesConfigFile)
        {
            this.InitializeComponent();

            // Binding the page to itself lets the XAML reach possibleLines and
            // currentFirmwareLineIndex.
            this.DataContext = this;
            logoImageSource = FindResource("firmwareUpdateImage") as ImageSource;

            m_rm_AddonResourceManager = a_rm;
            m_database = a_database;
            m_firmwareUpdatesConfigFile = a_firmwareUpdatesConfigFile;

            m_rm_AddonResourceManager.translateControl(this);

            enterPageEvent += CNormalUpdatePage_enterPageEvent;

            // Next stays disabled until firmwareWasReadCallback runs, so the user cannot advance
            // before the device has been read.
            allowMoveNext = false;

            // The follow-up page is built here because its firmwareUpdateManager must exist before
            // checkConnection and the variant selection write the connection, file name and line
            // settings into it.
            m_updateFirmwarePage = new CUpdateFirmwarePage(m_rm_AddonResourceManager, m_database);
            nextPage = m_updateFirmwarePage;

            m_readFirmwareInfosManager = new CReadFirmwareInfosManager(m_database, m_firmwareUpdatesConfigFile, true);

            // A failed read closes the wizard window and passes the error flag on to the
            // disconnect.
            m_readFirmwareInfosManager.readFailedEvent += (s, e) =>
            {
                close(true);
            };

            m_readFirmwareInfosManager.readCompletedEvent += firmwareWasReadCallback;
        }


        private Boolean isConnectionValid(String a_strConnection)
        {
            // Null or empty connection text fails at once, before the config file is consulted.
            if (String.IsNullOrEmpty(a_strConnection))
            {
                return false;
            }

            // Only this local copy is lowered and trimmed; checkConnection still hands the
            // untouched string to the update manager.
            a_strConnection = a_strConnection.ToLowerInvariant().Trim();

            String strBootloaderVersion = "";

            // The bootloader parameter is optional; without it an empty version is passed to the
            // config check.
            IBaseParameter bootloaderParameter = m_firmwareUpdatesConfigFile.getBootloaderParameter();

            if (bootloaderParameter is not null)
            {
                strBootloaderVersion = bootloaderParameter.Value;
            }

            return m_firmwareUpdatesConfigFile.isConnectionPossible(a_strConnection, strBootloaderVersion);
        }

        private void firmwareWasReadCallback(object sender, EventArgs args)
        {
            m_ctrlWaitAnimation.Visibility = Visibility.Collapsed;

            allowMoveNext = true;

            // Parking the index at -1 while the list is rebuilt makes any change callback return
            // before it indexes possibleLines, and guarantees that the later set to 0 counts as a
            // change even if the index was already 0.
            currentFirmwareLineIndex = -1;

            checkUpdatePossibilities();

            checkConnection();

            currentFirmwareLineIndex = 0;

            currentFirmwareLineIndexChanged();
        }

        private void checkConnection()
        {
            // Every failure branch below shows its error through this provider and then closes the
            // window, so only one error is reported.
            var msg_box = m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;


            // The check is a case-sensitive substring test on the protocol library name.
            if (!m_database.currentMainTable.currentSdcProtocolTable.library.Contains("SSP"))
            {
                msg_box.Show(m_rm_AddonResourceManager.getString("strWrongCommunicationProtocolTypeMsg"),
                    m_rm_AddonResourceManager.getString("strWrongCommunicationProtocolTypeDesc"),
                    m_rm_AddonResourceManager.getString("strError"),
                    ProviderMessageBoxButtons.OK,
                    ProviderMessageBoxIcon.Error,
                    ProviderMessageBoxDefaultButton.Button1);

                close(true);
                return;
            }

            // The adapter is fetched twice, and each block disposes the instance it got when it
            // ends.
            using (IEasyCommunicationAdapter easyCommAdapter = m_database.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter)
            {
                if (!easyCommAdapter.getRemoteClientConnection().isLocalConnection)
                {
                    msg_box.Show(m_rm_AddonResourceManager.getString("strNotLocalConnectionMsg"),
                                m_rm_AddonResourceManager.getString("strNotLocalConnectionMsgDesc"),
                                m_rm_AddonResourceManager.getString("strError"),
                                ProviderMessageBoxButtons.OK,
                                ProviderMessageBoxIcon.Error,
                                ProviderMessageBoxDefaultButton.Button1);

                    close(true);
                    return;
                }
            }

            using (IEasyCommunicationAdapter easyCommAdapter = m_database.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter)
            {
                String strConnection = easyCommAdapter.getRemoteClientConnection().connection;

                if (!isConnectionValid(strConnection))
                {
                    msg_box.Show(m_rm_AddonResourceManager.getString("strWrongConnectionTypeMsg"),
                                m_rm_AddonResourceManager.getString("strWrongConnectionTypeMsgDesc"),
                                m_rm_AddonResourceManager.getString("strError"),
                                ProviderMessageBoxButtons.OK,
                                ProviderMessageBoxIcon.Error,
                                ProviderMessageBoxDefaultButton.Button1);

                    close(true);
                    return;
                }

                // The raw connection string is stored, not the lowered and trimmed form used for
                // validation.
                m_updateFirmwarePage.firmwareUpdateManager.connection = strConnection;
            }   /* using connection adapter */
        }

        /// <summary>
        /// Position in possibleLines of the line on show; each change runs
        /// currentFirmwareLineIndexChanged through the property's metadata callback.
        /// </summary>
        public Int32 currentFirmwareLineIndex
        {
            get { return (int)GetValue(currentFirmwareLineIndexProperty); }
            set { SetValue(currentFirmwareLineIndexProperty, value); }
        }
        public static readonly DependencyProperty currentFirmwareLineIndexProperty = DependencyProperty.Register("currentFirmwareLineIndex", typeof(Int32), typeof(CNormalUpdatePage),
                new FrameworkPropertyMetadata(0, (s, e) => { (s as CNormalUpdatePage).currentFirmwareLineIndexChanged(); }));

        /// <summary>
        /// Shows the selected line and configures the update manager for it. For example, a line
        /// with one variant still fills the combo box and selects its default, but keeps the combo
        /// box and its label hidden.
        /// </summary>
        private void currentFirmwareLineIndexChanged()
        {

            // Everything line-specific is hidden first, so a negative index or an empty list
            // leaves no stale readme or variants visible.
            m_ctrlUpdateReadmeGroupBox.Visibility = Visibility.Hidden;

            m_ctrlVariantTextBlock.Visibility = Visibility.Hidden;
            m_ctrlVariantComboBox.Visibility = Visibility.Hidden;

            if (currentFirmwareLineIndex < 0)
            {
                return;
            }

            if (possibleLines.Count == 0)
            {
                return;
            }

            Int32 intUpdateLineIndex = possibleLines[currentFirmwareLineIndex].updateLineIndex;

            if (!m_firmwareUpdatesConfigFile.isUpdateAvailable(intUpdateLineIndex))
            {
                // For a line without an available update, the version text replaces the
                // placeholder and the page loses its next page.
                showNoUpdateContent(m_rm_AddonResourceManager.getString("strNormalUpdateTextBlockNoUpdate").Replace("$currentVersion$",
                    m_firmwareUpdatesConfigFile.getDisplayCurrentVersion(intUpdateLineIndex)));
                return;
            }

            m_ctrlUpdateReadmeGroupBox.Visibility = Visibility.Visible;

            m_ctrlUpdateFromInfoTextBlock.Text = m_rm_AddonResourceManager.getString("strNormalUpdateFromTextBlock").Replace("$currentVersion$",
                    m_firmwareUpdatesConfigFile.getDisplayCurrentVersion(intUpdateLineIndex));
            m_ctrlUpdateToInfoTextBlock.Text = m_rm_AddonResourceManager.getString("strNormalUpdateToTextBlock").Replace("$newVersion$",
                    possibleLines[currentFirmwareLineIndex].updatedFirmwareVersionText);

            m_ctrlUpdateReadmeTextBlock.Text = m_firmwareUpdatesConfigFile.getReadme(intUpdateLineIndex);

            // Clearing the items sets SelectedItem to null, which the SelectionChanged handler
            // ignores.
            m_ctrlVariantComboBox.Items.Clear();

            // The variant picker is shown only when there is a real choice, that is, two or more
            // variants.
            if (m_firmwareUpdatesConfigFile.getVariantsCount(intUpdateLineIndex) > 1)
            {
                m_ctrlVariantTextBlock.Visibility = Visibility.Visible;
                m_ctrlVariantComboBox.Visibility = Visibility.Visible;
            }

            for (int i = 0; i < m_firmwareUpdatesConfigFile.getVariantsCount(intUpdateLineIndex); i++)
            {
                m_ctrlVariantComboBox.Items.Add(new CFileVariantEntry
                {
                    file = m_firmwareUpdatesConfigFile.getFirmwareFile(intUpdateLineIndex, i),
                    description = m_firmwareUpdatesConfigFile.getVariantDescription(intUpdateLineIndex, i),
                }
                    );
            }

            // Setting the default index raises SelectionChanged, which writes the chosen variant's
            // file path into the update manager.
            m_ctrlVariantComboBox.SelectedIndex = m_firmwareUpdatesConfigFile.getDefaultVariant(intUpdateLineIndex);

            // The config for this line and variant is applied after the selection, so it uses the
            // variant index that is actually selected.
            m_firmwareUpdatesConfigFile.applyConfigToFirmwareUpdateManager(m_updateFirmwarePage.firmwareUpdateManager, intUpdateLineIndex, m_ctrlVariantComboBox.SelectedIndex);
        }


        private void checkUpdatePossibilities()
        {
            IBaseParameter firmwareParameter = m_firmwareUpdatesConfigFile.getFirmwareParameter();

            #region Check for updates

            // The read firmware version is trimmed before matching; the bootloader version is
            // passed as read, or as empty when the config has no bootloader parameter.
            String strVersion = firmwareParameter.Value.Trim();
            String strBootloaderVersion = "";

            IBaseParameter bootloaderParameter = m_firmwareUpdatesConfigFile.getBootloaderParameter();

            if (bootloaderParameter is not null)
            {
                strBootloaderVersion = bootloaderParameter.Value;
            }

            updatePossibleUpdateLines(strVersion, strBootloaderVersion);

            if (possibleLines.Count == 0)
            {
                // No matching line means the read version is unknown to the config; the message
                // shows the parameter's processed value.
                showNoUpdateContent(m_rm_AddonResourceManager.getString("strNormalUpdateTextBlockNoUpdateUnknown").Replace("$readedVersion$", firmwareParameter.getProcessed()));
                return;
            }

            #endregion
        }

        /// <summary>
        /// Reuses the "from" text block for the message, clears the bottom text and drops the next
        /// page, which leaves the wizard no page to advance to.
        /// </summary>
        private void showNoUpdateContent(String a_strText)
        {
            m_ctrlUpdateFromInfoTextBlock.Text = a_strText;
            this.bottomText = "";
            nextPage = null;

        }

        /// <summary>
        /// Builds one entry for each line index the config file accepts for these versions, in the
        /// order the config returns them.
        /// </summary>
        private void updatePossibleUpdateLines(String a_strRawCurrentVersion, String a_strRawBootloaderVersion)
        {
            possibleLines.Clear();

            foreach (int updateLine in m_firmwareUpdatesConfigFile.getPossibleUpdateLineIndexes(a_strRawCurrentVersion, a_strRawBootloaderVersion))
            {
                CUpdateLineDesc updateDesc = new()
                {
                    updateLineIndex = updateLine,
                    updatedFirmwareVersionText = m_firmwareUpdatesConfigFile.getDisplayUpdatedVersion(updateLine),
                    isDowngrade = m_firmwareUpdatesConfigFile.getIsDowngrade(updateLine),
                    isUpdateNotToLatest = m_firmwareUpdatesConfigFile.getIsUpdateNotToLatest(updateLine)
                };

                // The downgrade mark wins over the not-latest mark; for example, a line that is
                // both gets only the localized downgrade suffix in parentheses.
                if (updateDesc.isDowngrade)
                {
                    updateDesc.updatedFirmwareVersionText += " (" + m_rm_AddonResourceManager.getString("strDowngrade") + ")";
                }
                else if (updateDesc.isUpdateNotToLatest)
                {
                    updateDesc.updatedFirmwareVersionText += " (" + m_rm_AddonResourceManager.getString("strNotMostCurrentVersion") + ")";
                }

                possibleLines.Add(updateDesc);
            }
        }

        /// <summary>
        /// Disconnects the reader first. Without a parent the page sits in no window, so only the
        /// disconnect happens; otherwise the nearest logical Window ancestor is closed.
        /// </summary>
        private void close(Boolean a_bError)
        {
            m_readFirmwareInfosManager.disconnect(a_bError);

            if (Parent is null)
            {
                return;
            }

            ((this as DependencyObject).getLogicalParentByType(typeof(Window)) as Window).Close();
        }

        private void CNormalUpdatePage_enterPageEvent(object sender, EventArgs e)
        {
            // The read starts again each time the page is entered, and its completion or failure
            // rebuilds the page.
            m_readFirmwareInfosManager.startRead(false);
        }

        private void m_ctrlVariantComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection occurs while the items are cleared during a line change, and no
            // path is written then.
            if (m_ctrlVariantComboBox.SelectedItem == null) { return; }

            CFileVariantEntry selectedEntry = (CFileVariantEntry)m_ctrlVariantComboBox.SelectedItem;

            // The variant's file name is resolved against the module directory the database
            // provides.
            m_updateFirmwarePage.firmwareUpdateManager.fileName = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as String, selectedEntry.file);
        }
    }
}
