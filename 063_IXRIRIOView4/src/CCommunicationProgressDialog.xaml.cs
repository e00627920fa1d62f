/*
 * Shows a modal progress window while the communication manager runs a command, and mirrors that
 * progress on the main window's taskbar button. The manager singleton listens to the communication
 * manager's start and done events. On start it either reuses the open dialog or creates one and
 * blocks in ShowDialog, and the dialog sets the caller's AutoResetEvent once it has loaded.
 * Progress events move the bar and append a line to the list whenever the action changes or
 * progress falls back, and they turn the bar red on error. A close by the user only requests
 * stopCommunication and is refused until externalClose marks the dialog done, called from the done
 * handler either directly or after a 500 ms timer once no owned windows remain.
 */
using System;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Win32;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using System.Windows.Shell;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaktionslogik für CCommunicationProgressDialog.xaml
    /// </summary>
    public partial class CCommunicationProgressDialog : Window
    {
        /// <summary>
        /// Assigned by the manager before ShowDialog; it must be non-null by the time Loaded fires,
        /// because the Loaded handler calls Set on it unchecked.
        /// </summary>
        internal AutoResetEvent signalReady { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_applicationControlManager">Application control manager</param>
        public CCommunicationProgressDialog(CTV4ApplicationControlManager a_applicationControlManager)
        {
            InitializeComponent();

            m_applicationControlManager = a_applicationControlManager;

            // Initialize and translate GUI controls
            CGUIResourceManager.resourceManager.translateControl(this);

            // register necessary events
            m_applicationControlManager.communicationManager.progressChangedEvent += new CTV4CommunicationManager.progressEventHandler(communicationThread_progressChangedEvent);
            // Readiness is signalled from Loaded rather than from the constructor, so whoever
            // waits on signalReady is released only after the window has actually loaded.
            this.Loaded += new RoutedEventHandler(CCommunicationProgressDialog_Loaded);
        }

        private void CCommunicationProgressDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                // Puts the taskbar button into normal progress display for the lifetime of the
                // dialog; OnClosed resets it to None.
                Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
            }
            signalReady.Set();
        }

        void communicationThread_progressChangedEvent(object a_sender, CProgressEventArgs a_args)
        {
            m_ctrlProgressBar.Value = a_args.progress;
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                // ProgressValue takes a fraction; on a 0..100 bar a value of 40 gives 40 / 100 =
                // 0.4.
                Application.Current.MainWindow.TaskbarItemInfo.ProgressValue = m_ctrlProgressBar.Value / (m_ctrlProgressBar.Maximum - m_ctrlProgressBar.Minimum);
            }
            // A list line is due when the action text changes or when progress drops below the
            // last value. For example, a previous 80 followed by 10 with the same action "Read"
            // adds "Read..." again. Because m_nLastProgress starts at int.MaxValue, the first
            // event always qualifies.
            if (m_nLastProgress > a_args.progress || m_strLastAction != a_args.action)
            {
                // Once the user has asked to stop, the cancel button is disabled and no further
                // actions are listed.
                if (m_ctrlCancelButton.IsEnabled)
                {
                    m_ctrlListBox.Items.Add(new System.Windows.Controls.ListBoxItem() { Content = a_args.action + "..." });

                    IXRIRIO.PureBaseTools.MethodInvoker d = () =>
                    {
                        m_ctrlListBox.ScrollIntoView(m_ctrlListBox.Items[m_ctrlListBox.Items.Count - 1]);
                    };
                    // The scroll is queued at Background priority so it runs after the list has
                    // laid out the newly added item.
                    this.Dispatcher.BeginInvoke(d, System.Windows.Threading.DispatcherPriority.Background, null);

                    m_strLastAction = a_args.action;
                }
            }
            m_nLastProgress = a_args.progress;

            // The error look is never cleared while the dialog is open; only OnClosed sets the
            // taskbar state back to None.
            if (a_args.hasError)
            {
                m_ctrlProgressBar.Foreground = Brushes.Red;
                if (Application.Current != null && Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Error;
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // A new delegate for the same instance method removes the earlier subscription,
            // because delegates compare by target and method. Without it the communication manager
            // would keep calling into this closed window.
            m_applicationControlManager.communicationManager.progressChangedEvent -= new CTV4CommunicationManager.progressEventHandler(communicationThread_progressChangedEvent);
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // if not done, then we kill the Transfermanager, 'cause the user manually closed this window
            if (!m_bDone)
            {
                // The first manual close stops the communication and disables the button. Later
                // attempts are simply cancelled until the done path calls externalClose.
                if (m_ctrlCancelButton.IsEnabled)
                {
                    m_applicationControlManager.communicationManager.stopCommunication();
                    m_ctrlCancelButton.IsEnabled = false;
                }
                e.Cancel = true;
            }
        }

        internal void externalClose()
        {
            if (!m_bDone)
            {
                // m_bDone is set before closing so that OnClosing lets this close through instead
                // of cancelling it.
                m_bDone = true;
                this.DialogResult = true;
                this.Close();
            }
        }

        private CTV4ApplicationControlManager m_applicationControlManager;
        private bool m_bDone = false;
        /// <summary>
        /// Starts at int.MaxValue so that the first progress event counts as a drop and its action
        /// gets listed.
        /// </summary>
        int m_nLastProgress = int.MaxValue;
        string m_strLastAction = "";
    }

    /// <summary>
    /// Singleton that keeps at most one progress dialog open, driven by the communication manager's
    /// start and done events. init must run before any command starts.
    /// </summary>
    public class CCommunicationProgressDialogManager
    {
        /// <summary>
        /// Interval in milliseconds between checks for remaining owned windows before the dialog is
        /// closed.
        /// </summary>
        const int CLOSE_WINDOW_DELAY = 500;

        /// <summary>
        /// Private Constructor
        /// </summary>
        private CCommunicationProgressDialogManager()
        {
        }

        /// <summary>
        /// the singleton instance
        /// </summary>
        static public CCommunicationProgressDialogManager cpdm
        {
            get
            {
                return m_singelton;
            }
        }

        public void init(CTV4ApplicationControlManager a_applicationControlManager)
        {
            m_applicationControlManager = a_applicationControlManager;

            // Handlers are added on every call, so init is meant to be called once.
            m_applicationControlManager.communicationManager.communicationCommandStartEvent +=new EventHandler<CCommunicationCommandStartEventArgs>(CTV4BaseCommunicationCommand_communicationCommandStartEvent);
            m_applicationControlManager.communicationManager.communicationCommandDoneEvent += new CTV4CommunicationManager.communicationCommandDoneEventHandler(communicationThread_communicationCommandDoneEvent);
        }

        /// <summary>
        /// Fires every 500 ms and returns while the dialog still owns windows. It stops itself and
        /// closes the dialog only once none remain.
        /// </summary>
        void delayTimer_Tick(object sender,EventArgs e)
        {
            if (m_dlg.OwnedWindows.Count > 0)
            {
                return;
            }
            m_delayTimer.Stop();
            m_delayTimer = null;

            m_dlg.externalClose();
            m_dlg = null;
        }

        void CTV4BaseCommunicationCommand_communicationCommandStartEvent(object sender, CCommunicationCommandStartEventArgs a_args)
        {
            // A command that starts while the dialog is still open reuses it. Any pending delayed
            // close is cancelled, and the waiter is released at once since the dialog has already
            // loaded.
            if (m_dlg != null)
            {
                if (m_delayTimer != null)
                {
                    // Stop timer...
                    m_delayTimer.Stop();
                    m_delayTimer = null;
                }
                a_args.signalReady.Set();
                return;
            }

            m_dlg = new CCommunicationProgressDialog(m_applicationControlManager);
            // The main window becomes the owner only when it is visible; otherwise the dialog gets
            // its own taskbar entry so it can still be found.
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                m_dlg.Owner = Application.Current.MainWindow;
            }
            else
            {
                m_dlg.ShowInTaskbar = true;
            }
            m_dlg.signalReady = a_args.signalReady;
            // ShowDialog blocks this handler until the dialog closes; progress and done events are
            // still dispatched through its nested message loop.
            m_dlg.ShowDialog();
        }

        // just if it is out of scope
        void communicationThread_communicationCommandDoneEvent(object a_sender, CCommandDoneEventArgs a_args)
        {
            if (m_dlg != null)
            {
                // Closing an owner window also closes the windows it owns, so the close is
                // deferred while any are open.
                if (m_dlg.OwnedWindows.Count > 0)
                {
                    // there still are Owned windows, so we start a timer and see if they are getting closed in the next 0.5 seconds
                    if (m_delayTimer == null)
                    {
                        // This DispatcherTimer constructor starts the timer immediately on the
                        // current thread's dispatcher.
                        m_delayTimer = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromMilliseconds(CLOSE_WINDOW_DELAY), System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(delayTimer_Tick), System.Windows.Threading.Dispatcher.CurrentDispatcher);
                    }
                }
                else
                {
                    m_dlg.externalClose();
                    // Clearing the reference makes the next start event create a fresh dialog.
                    m_dlg = null;
                }
            }
        }
        private CCommunicationProgressDialog m_dlg = null;
        private System.Windows.Threading.DispatcherTimer m_delayTimer = null;
        private CTV4ApplicationControlManager m_applicationControlManager;
        private static CCommunicationProgressDialogManager m_singelton = new CCommunicationProgressDialogManager();
    }
}
