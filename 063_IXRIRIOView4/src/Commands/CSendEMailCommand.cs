/*
 * Sends the current tree as an e-mail attachment through the MAPI wrapper, disabled while a device
 * connection is open. Execute first saves a copy into the temp folder, attaches that file and asks
 * the wrapper to send; a failed send becomes an exception carrying the wrapper's error text, so it
 * ends in the same warning box as a failed save.
 */
using System;
using System.IO;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.Win32Mapi;

namespace IXRIRIO.View4.Commands
{
    public class CSendEMailCommand : ICommand
    {
        #region constructors and desctructors
        public CSendEMailCommand()
        {
            CProgramm.applicationControlManager.isDeviceConnectionOpenChangedEvent += new EventHandler(applicationControlManager_isDeviceConnectionOpenChangedEvent);
        }
        #endregion

        #region event handling
        void applicationControlManager_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                if (CProgramm.applicationControlManager.invokeObject.isInvokeRequired)
                {
                    // Posts itself asynchronously onto the invoke object's thread and stops here;
                    // the posted call raises the event.
                    CProgramm.applicationControlManager.invokeObject.beginInvoke(new EventHandler(this.applicationControlManager_isDeviceConnectionOpenChangedEvent), new object[] { sender, e });
                    return;
                }

                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return !CProgramm.applicationControlManager.isDeviceConnectionOpen;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                CMapi mapi = new CMapi();

                string tempTroFileName = createTempTroFile();

                mapi.Attach(tempTroFileName);

                // send email
                if (!mapi.sendAttachmentEMail())
                {
                    throw new Exception(mapi.Error());
                }
            }
            catch (Exception x)
            {
                CMessageBox.Show(x.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private string createTempTroFile()
        {
            // Reuses the current file's name, e.g. plant.tro from C:\data\plant.tro; without one,
            // a random name with the plain or family-specific extension is generated.
            string troFileName = Path.GetFileName(CProgramm.applicationControlManager.fileName);

            if (string.IsNullOrEmpty(troFileName))
            {
                if (string.IsNullOrEmpty(CApplicationConfig.family))
                {
                    troFileName = Path.GetRandomFileName() + @".tro";
                }
                else
                {
                    troFileName = Path.GetRandomFileName() + @".tro_" + CApplicationConfig.family;
                }
            }

            string tempPath = Path.GetTempPath();

            string fullTroFileName = Path.Combine(tempPath, troFileName);

            // Saved with an explicit path, so no dialog appears and the returned path is what gets
            // attached.
            CProgramm.applicationControlManager.saveFileAs(fullTroFileName, CProgramm.database.currentTreeTable.rootNode);

            return fullTroFileName;
        }

        #endregion
    }
}
