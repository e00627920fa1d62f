using System;
using System.Windows;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4ModuleChooser;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Converts the open configuration to another version of the same module, chosen in the module
    /// chooser limited to the current module; disabled while a device connection is open.
    /// </summary>
    public class CConvertVersionCommand : ICommand
    {
        public CConvertVersionCommand()
        {
            CProgramm.applicationControlManager.isDeviceConnectionOpenChangedEvent += new EventHandler(applicationControlManager_isDeviceConnectionOpenChangedEvent);
        }

        void applicationControlManager_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                // The event may come from a worker thread; the handler posts itself to the UI
                // thread before raising CanExecuteChanged.
                if (CProgramm.applicationControlManager.invokeObject.isInvokeRequired)
                {
                    CProgramm.applicationControlManager.invokeObject.beginInvoke(new EventHandler(this.applicationControlManager_isDeviceConnectionOpenChangedEvent), new object[] { sender, e });
                    return;
                }
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return !CProgramm.applicationControlManager.isDeviceConnectionOpen;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            CChooseModuleDlg dlg = new CChooseModuleDlg();
            // Family and module limit the tree to the current module, so only its versions are
            // offered.
            dlg.family = CProgramm.database.moduleFullKey.Split('\\')[0];
            dlg.moduleKey = CProgramm.database.moduleKey;
            // Language choice, device detection and the link button are hidden, since only a
            // version of the open module is picked here.
            dlg.showLanguageSelection = false;
            dlg.showLanguageInfoFooter = false;
            dlg.deviceAutoDetection = false;
            dlg.showLinkButton = false;
            dlg.Owner = Application.Current.MainWindow;
            // A cancelled dialog, version 0 or the version already open leaves the configuration
            // unchanged and never reaches convertVersion.
            if (!(dlg.ShowDialog() ?? false) || dlg.version == 0 || dlg.version == CProgramm.database.versionTable.currentVersionNr)
            {
                return;
            }
            try
            {
                bool bDataLossWarning;
                bool bValuesChanged;
                bool bHasVariableSettings;
                CProgramm.applicationControlManager.convertVersion(dlg.version, out bDataLossWarning, out bValuesChanged, out bHasVariableSettings);
            }
            catch (Exception x)
            {
                // Conversion errors are shown to the user; the configuration is whatever
                // convertVersion left.
                CHandledExceptionDlg.show(x);
            }
        }

        #endregion
    }
}
