/*
 * Saves the current tree under a file name the user picks, both as a command and as the static
 * callback the control manager uses when it must ask for a save-as name. The static constructor
 * registers saveFileAs as that callback the first time the type is used. The command is disabled
 * while a device connection is open, and connection changes are moved onto the invoke object's
 * thread before CanExecuteChanged is raised. Execute adds a completed save to the recent-file list
 * and shows file-system errors as warnings, others in the handled-exception dialog.
 */
using System;
using System.IO;
using System.Security;
using System.Windows.Input;
using Microsoft.Win32;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.Commands
{
    public class CSaveFileAsCommand : ICommand
    {
        #region constructors and destructors

        static CSaveFileAsCommand()
        {
            // Runs once, before the first instance or static member is used, so the callback stays
            // unset until something touches this type.
            CProgramm.applicationControlManager.saveFileAsAskUserCallback = CSaveFileAsCommand.saveFileAs;
        }

        public CSaveFileAsCommand()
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
                    // Posts this handler asynchronously with the same arguments and returns; the
                    // posted call finds isInvokeRequired false and raises the event.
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
                // Only a true result adds the control manager's current file name to the
                // recent-file list.
                if (CProgramm.applicationControlManager.saveFileAs(CProgramm.database.currentTreeTable.rootNode))
                {
                    CRecentFileList.openFile(CProgramm.applicationControlManager.fileName);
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
                // Failures other than access, security or I/O errors go to the handled-exception
                // dialog instead of a plain warning.
                CHandledExceptionDlg.show(x);
            }
        }

        /// <summary>
        /// Do the SafeFileAs Handling from all the other commands.
        /// </summary>
        /// <param name="a_directoryTreeNode"></param>
        /// <returns></returns>
        public static bool saveFileAs(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            // Kept as the filter if reading the resource strings throws, since the finally block
            // assigns whatever filter holds then.
            string filter = @"TROVIS-VIEW Files|*.tro";

            try
            {
                if (string.IsNullOrEmpty(CApplicationConfig.family))
                {
                    filter = CGUIResourceManager.resourceManager.getString("strSaveTroFilesFilter") + @"|*.tro";
                }
                else
                {
                    // With family "X" the filter becomes "<save text>|*.tro_X|<old save
                    // text>|*.tro", so the family extension is offered first and plain .tro
                    // second.
                    filter = CGUIResourceManager.resourceManager.getString("strSaveTroFilesFilter") + @"|*.tro_" + CApplicationConfig.family;
                    filter += @"|" + CGUIResourceManager.resourceManager.getString("strSaveOldTroFilesFilter") + @"|*.tro";
                }

                if (!string.IsNullOrEmpty(CProgramm.applicationControlManager.fileName))
                {
                    // Only the base name is preset, so C:\data\plant.tro is offered as plant.
                    saveFileDialog.FileName = Path.GetFileNameWithoutExtension(CProgramm.applicationControlManager.fileName);
                }
            }
            catch (Exception)
            {
                // do nothing, we just don't want the filename set
            }
            finally
            {
                saveFileDialog.Filter = filter;
            }

            // A null result, the dialog closed without a choice, counts as cancel and returns
            // false without saving.
            if ((saveFileDialog.ShowDialog() ?? false))
            {
                // The node argument decides which tree is written to the chosen path.
                CProgramm.applicationControlManager.saveFileAs(saveFileDialog.FileName, a_directoryTreeNode);

                return true;
            }

            return false;
        }
        #endregion
    }
}
