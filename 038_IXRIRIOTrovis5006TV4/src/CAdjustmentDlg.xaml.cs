/*
 * A dialog that reads one value from a device when it loads and sends zero and span adjustment
 * writes when buttons are clicked. All of this goes through an asynchronous communication adapter,
 * whose read, write and error events it subscribes to on load. A single flag records that a
 * request is outstanding, and each result or error handler clears it. A close attempted while a
 * request is outstanding is cancelled and remembered, so the next handler calls Close again; only
 * then are the handlers removed and the adapter disposed.
 */
namespace IXRIRIO.Trovis5006_TV4 {
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using IXRIRIO.BaseResourceManager;
    using IXRIRIO.CoreObjects;
    using IXRIRIO.PureBaseTools;
    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.TV4Interfaces;
    using IXRIRIO.StandardTrovisCommonTools3;

    public partial class CAdjustmentDlg : Window {
        // string
        public string commandZero {
            get;
            set;
        }

        // string
        public string commandSpan {
            get;
            set;
        }

        // string
        public string commandDP100 {
            get;
            set;
        }

        // bool
        public static DependencyProperty isDeviceReadProperty = DependencyProperty.Register("isDeviceRead", typeof(bool), typeof(CAdjustmentDlg), new FrameworkPropertyMetadata((bool)false));
        /// <summary>
        /// Stays false until the first read result arrives. Because DataContext is the window
        /// itself, bindings can reach this and dp100Value.
        /// </summary>
        public bool isDeviceRead {
            get { return (bool)this.GetValue(isDeviceReadProperty); }
            set { this.SetValue(isDeviceReadProperty, value); }
        }

        // double
        public static DependencyProperty dp100ValueProperty = DependencyProperty.Register("dp100Value", typeof(double), typeof(CAdjustmentDlg), new FrameworkPropertyMetadata((double)0));
        public double dp100Value {
            get { return (double)this.GetValue(dp100ValueProperty); }
            set { this.SetValue(dp100ValueProperty, value); }
        }

        /// <summary>
        /// Owned by the dialog from the constructor on and disposed in Window_Closing, so one
        /// adapter cannot serve a second dialog instance.
        /// </summary>
        private IEasyCommunicationAdapter m_communication;
        /// <summary>
        /// Set on the first close attempt and never reset, so a later result or error handler knows
        /// it must finish the deferred close.
        /// </summary>
        private bool m_bClosing;
        /// <summary>
        /// True from sending a request until its result or error event arrives; Window_Closing
        /// refuses to close while it is set.
        /// </summary>
        private bool m_bCommandInQueue;
        private IApplicationInfo m_appInfo;
        private string m_strApplicationTitle;

        public CAdjustmentDlg(IEasyCommunicationAdapter a_communication, IApplicationInfo a_appInfo) {
            InitializeComponent();
            this.Icon = Application.Current.MainWindow.Icon;
            CStaticLanguage.rm.translateControl(this);
            this.DataContext = this;

            this.m_communication = a_communication;
            this.m_appInfo = a_appInfo;
            this.m_strApplicationTitle = this.m_appInfo.applicationTitle;

            this.isDeviceRead = false;
            this.m_bClosing = false;
            this.m_bCommandInQueue = false;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////////////
        // Event Callbacks

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Handed to the adapter here and set back to null in Window_Closing before disposal.
            this.m_communication.invokeObject = (CWPFInvokeWrapper)this;
            this.m_communication.readAsyncResultEvent += new ReadResultEventHandler(m_communication_readAsyncResultEvent);
            this.m_communication.writeAsyncResultEvent += new WriteResultEventHandler(m_communication_writeAsyncResultEvent);
            this.m_communication.errorResultEvent += new ErrorEventHandler(m_communication_errorResultEvent);

            // read current values from device
            this.m_bCommandInQueue = true;
            // commandDP100 must already be set by the caller. The flag is raised before sending,
            // so closing during this first read waits for its reply.
            this.m_communication.readAsync(this.commandDP100);
        }

        private void m_communication_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs) {
            // remove command from queue
            this.m_bCommandInQueue = false;

            // Assumes the only read this dialog issues is commandDP100, so any read result is
            // taken as the DP100 value.
            this.dp100Value = a_ReadEventArgs.doubleValue;
            this.isDeviceRead = true;

            // close window
            if (this.m_bClosing) {
                this.Close();
                return;
            }
        }

        /// <summary>
        /// When a close is pending, the error closes the window without showing a message;
        /// otherwise the window stays open and the error is shown.
        /// </summary>
        private void m_communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs) {
            // remove command from queue
            this.m_bCommandInQueue = false;

            // close window
            if (this.m_bClosing) {
                this.Close();
                return;
            }

            string error;
            string errorText;
            // Splits the adapter's error string into the two text parts passed to the message box.
            CEdit.splitMessageBoxText(a_EventArgs.error, out error, out errorText);
            // Looked up by key on every error; the cast requires the application info to hold an
            // IMessageBoxProvider under that key.
            IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)this.m_appInfo.getAdditionalValue("MessageBoxProvider");
            messageBoxProvider.Show(error, errorText, this.m_strApplicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Hand, ProviderMessageBoxDefaultButton.Button1);
        }

        private void m_communication_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs) {
            // remove command from queue
            this.m_bCommandInQueue = false;

            // close window
            if (this.m_bClosing) {
                this.Close();
                return;
            }
        }

        private void m_ctrlAdjustmentZeroSendButton_Click(object sender, RoutedEventArgs e) {
            this.m_bCommandInQueue = true;
            // Writes 0 to the zero command; the reply arrives in
            // m_communication_writeAsyncResultEvent, which clears the flag.
            this.m_communication.writeAsync(this.commandZero, 0);
        }

        private void m_ctrlAdjustmentSpanSendButton_Click(object sender, RoutedEventArgs e) {
            this.m_bCommandInQueue = true;
            this.m_communication.writeAsync(this.commandSpan, 0);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (!this.m_bClosing) {
                this.m_bClosing = true;
            }

            // The cancelled close is not lost: m_bClosing is already true, so the pending
            // request's handler calls Close again and reaches the cleanup below.
            if (this.m_bCommandInQueue) {
                // cancel closing window
                e.Cancel = true;
                return;
            }

            // unregister observers
            this.m_communication.readAsyncResultEvent -= new ReadResultEventHandler(m_communication_readAsyncResultEvent);
            this.m_communication.writeAsyncResultEvent -= new WriteResultEventHandler(m_communication_writeAsyncResultEvent);
            this.m_communication.errorResultEvent -= new ErrorEventHandler(m_communication_errorResultEvent);
            this.m_communication.invokeObject = null;
            ((IDisposable)this.m_communication).Dispose();
        }
    }
}
