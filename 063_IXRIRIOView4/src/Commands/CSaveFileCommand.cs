/*
 * Routed save command whose static handlers save the current tree to the file name the control
 * manager already holds, falling back to the save-as dialog when that name is empty or not an
 * absolute path. The static constructor registers saveFile as the control manager's save callback.
 * canExecute disables saving while a device connection is open, and execute reports access,
 * security and I/O errors as warnings and anything else through the handled-exception dialog.
 */
using System;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.Commands
{
    public class CSaveFileCommand : RoutedUICommand
    {
        #region constructors and destructors

        static CSaveFileCommand()
        {
            CProgramm.applicationControlManager.saveFileAskUserCallback = CSaveFileCommand.saveFile;
        }
        #endregion

        #region event handling

        /// <summary>
        /// Off the UI thread it posts itself asynchronously; on the UI thread it asks WPF to
        /// requery all commands, since a RoutedUICommand has no CanExecuteChanged of its own to
        /// raise.
        /// </summary>
        void applicationControlManager_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            if (CProgramm.applicationControlManager.invokeObject.isInvokeRequired)
            {
                CProgramm.applicationControlManager.invokeObject.beginInvoke(new EventHandler(this.applicationControlManager_isDeviceConnectionOpenChangedEvent), new object[] { sender, e });
            }
            else
                CommandManager.InvalidateRequerySuggested();
        }
        #endregion

        #region command handling
        public static void canExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !CProgramm.applicationControlManager.isDeviceConnectionOpen;
        }

        /// <summary>
        /// The parameter is ignored; the save targets the root node of the current tree table.
        /// </summary>
        public static void execute(object parameter)
        {
            try
            {
                CProgramm.applicationControlManager.saveFile(CProgramm.database.currentTreeTable.rootNode);
            }
            catch (UnauthorizedAccessException x)
            {
                CMessageBox.Show(x.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (System.Security.SecurityException x)
            {
                CMessageBox.Show(x.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (System.IO.IOException x)
            {
                CMessageBox.Show(x.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception x)
            {
                CHandledExceptionDlg.show(x);
            }
        }
        #endregion

        #region handler for save operation
        /// <summary>
        /// this method is called from the save all command too.
        /// 
        /// It is just here to avoid circular dependency between save command and save all command. 
        /// </summary>
        /// <param name="a_directoryTreeNode"></param>
        public static Boolean saveFile(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            // No name, or a relative one such as plant.tro, counts as never saved and opens the
            // dialog; an absolute one like C:\data\plant.tro is written directly and reported as
            // saved.
            if (string.IsNullOrEmpty(CProgramm.applicationControlManager.fileName) || !System.IO.Path.IsPathRooted(CProgramm.applicationControlManager.fileName))
            {
                return CSaveFileAsCommand.saveFileAs(a_directoryTreeNode);
            }
            else
            {
                CProgramm.applicationControlManager.saveFileAs(CProgramm.applicationControlManager.fileName, a_directoryTreeNode);
                return true;
            }
        }
        #endregion
    }
}
