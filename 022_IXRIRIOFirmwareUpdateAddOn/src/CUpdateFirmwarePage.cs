using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// The page that runs the update: entering it starts the firmware update manager, which the
    /// pages before have set up; the page shows the running step and its progress and moves on to
    /// the finish page when the update has completed, failed or was canceled.
    /// </summary>
    internal class CUpdateFirmwarePage : CWizardPage, IFirmwareUpdateGUI
    {
        private readonly TextBlock m_ctrlSubFunctionTextBlock = new TextBlock() { Name = "m_ctrlSubFunctionTextBlock", TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) };
        private readonly ProgressBar m_ctrlProgressBar = new ProgressBar() { Name = "m_ctrlProgressBar", Height = 20, Minimum = 0, Maximum = 100 };
        private readonly CFinishPage m_finishPage;
        private readonly IMessageBoxProvider m_messageBoxProvider;

        public CUpdateFirmwarePage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
        {
            rm = a_rm;
            database = a_database;
            m_messageBoxProvider = (IMessageBoxProvider)a_database.getAdditionalValue("MessageBoxProvider");
            innerContent = new StackPanel() { Margin = new Thickness(10), Children = { m_ctrlSubFunctionTextBlock, m_ctrlProgressBar } };
            titleText = rm.getString("strUpdateFirmwarePageTitle");
            firmwareUpdateManager = new CFirmwareUpdateManager(this, new CWPFInvokeWrapper(this));
            m_finishPage = new CFinishPage(a_rm, a_database);
            nextPage = m_finishPage;
            allowMoveNext = false;
            enterPageEvent += (s, e) => start();
        }

        /// <summary>
        /// Set up by the page before (file, connection, the steps of the update line).
        /// </summary>
        public CFirmwareUpdateManager firmwareUpdateManager { get; }

        public CWPFLanguageResourceManager rm { get; }

        public IBaseDatabase database { get; }

        private void start()
        {
            allowMovePrev = false;
            Window window = (Window)this.getLogicalParentByType(typeof(Window));
            // closing the wizard while the update runs ends the manager with it
            window.Closed += (s, e) => firmwareUpdateManager.Dispose();
            firmwareUpdateManager.start();
        }

        public string getUserFolderDirectory()
        {
            return ((IApplicationRemoteControl)database.getAdditionalValue("ApplicationRemoteControl")).localModuleFilesPath;
        }

        public void updateSubFunctionText(string a_strText)
        {
            m_ctrlSubFunctionTextBlock.Text = a_strText;
        }

        public void setProgressUpdate(int a_nPercent)
        {
            m_ctrlProgressBar.IsIndeterminate = a_nPercent < 0;
            m_ctrlProgressBar.Value = Math.Max(a_nPercent, 0);
        }

        public void showInformation(string a_strText)
        {
            m_messageBoxProvider.Show(a_strText, rm.getString("strInformation"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
        }

        public bool showRestartMessage()
        {
            return m_messageBoxProvider.Show(rm.getString("strRestartDeviceMsg"), rm.getString("strInformation"), ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Information) == ProviderMessageBoxResultEx.OK;
        }

        public void updateCanceled(bool a_bByUser)
        {
            finish(rm.getString(a_bByUser ? "strUserAbort" : "strUpdateCanceled"));
        }

        public void processError(string a_strError)
        {
            finish(a_strError);
        }

        public void completed()
        {
            finish(null);
        }

        /// <summary>
        /// Ends the update and shows the finish page, with the error when there is one.
        /// </summary>
        private void finish(string a_strError)
        {
            firmwareUpdateManager.Dispose();
            if (a_strError != null)
            {
                m_finishPage.setErrorText(a_strError);
            }
            allowMoveNext = true;
            ((CWizardWindow)this.getLogicalParentByType(typeof(CWizardWindow))).moveNext();
        }
    }
}
