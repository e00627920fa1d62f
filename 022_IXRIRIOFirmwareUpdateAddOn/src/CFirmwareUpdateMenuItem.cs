/*
 * Supplies a firmware-update menu item that a host application places under its device menu, and
 * opens the firmware update wizard when it is clicked. The constructor wires the item to the
 * database's language changes and to the remote control's connection-state changes, so its text
 * follows the current language and it is enabled only while no device connection is open. Clicking
 * goes through startWizard, which asks the remote control about unsaved data before showing the
 * modal wizard.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    public class CFirmwareUpdateMenuItem : IAddOnMenuItem
    {
        /// <summary>
        /// Shared with every wizard opened here, so the wizard uses the language this item last
        /// set.
        /// </summary>
        private CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("FirmwareUpdateAddOnLanguages.xml");

        private MenuItem m_ctrlFirmwareUpdateMenuItem = new MenuItem() { Name = "m_ctrlFirmwareUpdateMenuItem" };
        private IApplicationRemoteControl m_applicationRemoteControl;
        private IBaseDatabase m_database;

        public CFirmwareUpdateMenuItem(IBaseDatabase a_database)
        {
            m_database = a_database;
            a_database.languageChangedEvent += new EventHandler(a_database_languageChangedEvent);
            // The cast throws if the stored value is not an IApplicationRemoteControl.
            m_applicationRemoteControl = ((IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl"));
            m_applicationRemoteControl.isDeviceConnectionOpenChangedEvent += new EventHandler(m_applicationRemoteControl_isDeviceConnectionOpenChangedEvent);
            // Translates once here so the first text matches the current language before any
            // change event fires.
            translateControl();
            m_ctrlFirmwareUpdateMenuItem.Click += new RoutedEventHandler(m_ctrlFirmwareUpdateMenuItem_Click);
        }

        /// <summary>
        /// Re-enables the item in every case, but opens the wizard only when the connection
        /// succeeded and was not aborted.
        /// </summary>
        void connectCallback(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAborted, Object a_tag)
        {
            m_ctrlFirmwareUpdateMenuItem.IsEnabled = true;
            if (!a_bSuccessful)
                return;
            if (a_bAborted)
                return;
            startWizard();
        }

        private void startWizard()
        {
            // A false result cancels the update before any wizard is created.
            if (!m_applicationRemoteControl.checkSaveRequired())
                return;
            CFirmwareUpdateWizard wizard = new CFirmwareUpdateWizard(m_rm, m_database);
            // Owning the wizard by the main window keeps the modal dialog above it.
            wizard.Owner = Application.Current.MainWindow;
            try
            {
                wizard.ShowDialog();
            }
            catch (Exception exc)
            {
                // Shows the error and closes the wizard instead of letting the exception escape
                // the click handler.
                CHandledExceptionDlg.show(exc);
                wizard.Close();
            }
        }

        void m_ctrlFirmwareUpdateMenuItem_Click(object sender, RoutedEventArgs e)
        {
            startWizard();
        }

        void a_database_languageChangedEvent(object sender, EventArgs e)
        {
            translateControl();
        }

        private void translateControl()
        {
            m_rm.setLanguage(m_database.language);
            m_rm.translateControl(m_ctrlFirmwareUpdateMenuItem);
        }

        void m_applicationRemoteControl_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            MethodInvoker mi = () =>
                {
                    m_ctrlFirmwareUpdateMenuItem.IsEnabled = !m_applicationRemoteControl.isDeviceConnectionOpen;
                };
            // Queued onto the menu item's thread, because WPF controls may only be changed on the
            // thread that owns them.
            new CWPFInvokeWrapper(m_ctrlFirmwareUpdateMenuItem).beginInvoke(mi);
        }

        #region IAddOnMenuItem Members

        public string parentMenuItemName
        {
            get { return "m_ctrlDeviceMenuItem"; }
        }

        public string nextName
        {
            get { return null; }
        }

        public Int32 nextOffset
        {
            get { return 0; }
        }

        public Int32 order
        {
            get { return 4001; }
        }

        public Object menuItem
        {
            get { return m_ctrlFirmwareUpdateMenuItem; }
        }

        #endregion
    }
}
