/*
 * Opens the user-level dialog as a modal child of the main window, enabled only while no device
 * connection is open. Connection changes are debounced through a one-second dispatcher timer, so a
 * burst of changes yields one CanExecuteChanged.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace IXRIRIO.View4.Commands
{
    public class CUserLevelDialogCommand : ICommand
    {
        #region constructors and destructors
        public CUserLevelDialogCommand()
        {
            CProgramm.applicationControlManager.isDeviceConnectionOpenChangedEvent += new EventHandler(applicationControlManager_isDeviceConnectionOpenChangedEvent);

            m_dispatcherTimer.Interval = TimeSpan.FromSeconds(1);
            m_dispatcherTimer.Tick += new EventHandler(M_dispatcherTimer_Tick);
        }

        /// <summary>
        /// Belongs to the dispatcher of the thread that constructs the command; Tick stops it, so
        /// each start fires once.
        /// </summary>
        private DispatcherTimer m_dispatcherTimer = new DispatcherTimer();

        private void M_dispatcherTimer_Tick(object sender, EventArgs e)
        {
            m_dispatcherTimer.Stop();

            CanExecuteChanged(this, EventArgs.Empty);
        }
        #endregion

        #region event handling
        void applicationControlManager_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                if (CProgramm.applicationControlManager.invokeObject.isInvokeRequired)
                {
                    CProgramm.applicationControlManager.invokeObject.beginInvoke(new EventHandler(this.applicationControlManager_isDeviceConnectionOpenChangedEvent), new object[] { sender, e });
                    return;
                }

                // Stop then Start restarts the wait: changes at 0, 0.4 and 0.8 s give one requery
                // at about 1.8 s.
                m_dispatcherTimer.Stop();

                m_dispatcherTimer.Start();
            }
        }
        #endregion

        #region ICommand メンバ

        public bool CanExecute(object parameter)
        {
            return !CProgramm.applicationControlManager.isDeviceConnectionOpen;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var window = new CUserLevelDlg();
            window.Owner = System.Windows.Application.Current.MainWindow;
            window.ShowDialog();
        }
        #endregion
    }
}
