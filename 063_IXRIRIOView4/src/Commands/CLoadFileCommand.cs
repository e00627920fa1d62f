using System;
using System.IO;
using System.Security;
using System.Windows.Input;
using Microsoft.Win32;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Loads a file chosen by the user; disabled while a device connection is open. The enabled
    /// state is provided by the static canExecute rather than an instance CanExecute.
    /// </summary>
    public class CLoadFileCommand : RoutedUICommand
    {
        #region command handling
        public static void canExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !CProgramm.applicationControlManager.isDeviceConnectionOpen;
        }

        public static void execute(object parameter)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Offers the same file types as the save dialog: with a family, its own extension
            // first and the plain "*.tro" of older files second.
            if (string.IsNullOrEmpty(CApplicationConfig.family))
            {
                openFileDialog.Filter = CGUIResourceManager.resourceManager.getString("strSaveTroFilesFilter") + @"|*.tro";
            }
            else
            {
                openFileDialog.Filter = CGUIResourceManager.resourceManager.getString("strSaveTroFilesFilter") + @"|*.tro_" + CApplicationConfig.family
                    + @"|" + CGUIResourceManager.resourceManager.getString("strSaveOldTroFilesFilter") + @"|*.tro";
            }

            if (!(openFileDialog.ShowDialog() ?? false))
            {
                return;
            }

            try
            {
                // False means the load was refused (for example the user kept unsaved changes),
                // so the file does not enter the recent file list.
                if (CProgramm.applicationControlManager.loadFile(openFileDialog.FileName))
                {
                    CRecentFileList.openFile(openFileDialog.FileName);
                }
            }
            catch (UnauthorizedAccessException x)
            {
                CMessageBox.Show(x.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (SecurityException x)
            {
                CMessageBox.Show(x.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (IOException x)
            {
                CMessageBox.Show(x.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception x)
            {
                CHandledExceptionDlg.show(x);
            }
        }
        #endregion
    }
}
