namespace IXRIRIO.Trovis5006_TV4 {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;

    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.CoreObjects;
    using IXRIRIO.TV4Interfaces;

    /// <summary>
    /// Tests the transducer on the process computer: the device is switched to its test mode, then
    /// it outputs the current of its lower or upper range limit, or a current the user enters.
    /// The commands are the items that the menu entry names; the limits are read first.
    /// </summary>
    public partial class CTestWindow : Window {
        public string minLimitGroup { get; set; }

        public string maxLimitGroup { get; set; }

        public string commandTrigger { get; set; }

        public string commandMinLimit { get; set; }

        public string commandMaxLimit { get; set; }

        public string commandCurrent { get; set; }

        public static DependencyProperty isDeviceReadProperty = DependencyProperty.Register("isDeviceRead", typeof(bool), typeof(CTestWindow), new FrameworkPropertyMetadata(false));
        public bool isDeviceRead {
            get { return (bool)this.GetValue(isDeviceReadProperty); }
            set { this.SetValue(isDeviceReadProperty, value); }
        }

        public static DependencyProperty minLimitProperty = DependencyProperty.Register("minLimit", typeof(string), typeof(CTestWindow), new FrameworkPropertyMetadata(""));
        public string minLimit {
            get { return (string)this.GetValue(minLimitProperty); }
            set { this.SetValue(minLimitProperty, value); }
        }

        public static DependencyProperty maxLimitProperty = DependencyProperty.Register("maxLimit", typeof(string), typeof(CTestWindow), new FrameworkPropertyMetadata(""));
        public string maxLimit {
            get { return (string)this.GetValue(maxLimitProperty); }
            set { this.SetValue(maxLimitProperty, value); }
        }

        private readonly IEasyCommunicationAdapter m_communication;
        private readonly IApplicationInfo m_appInfo;
        // the reads and writes that have not answered yet; the window closes when none is left
        private int m_nCommandsInQueue;
        private bool m_bClosing;

        public CTestWindow(IEasyCommunicationAdapter a_communication, IApplicationInfo a_appInfo) {
            InitializeComponent();
            this.Icon = Application.Current.MainWindow.Icon;
            CStaticLanguage.rm.translateControl(this);
            this.DataContext = this;
            this.m_communication = a_communication;
            this.m_appInfo = a_appInfo;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            this.m_communication.invokeObject = (CWPFInvokeWrapper)this;
            this.m_communication.readAsyncResultEvent += m_communication_readAsyncResultEvent;
            this.m_communication.writeAsyncResultEvent += m_communication_writeAsyncResultEvent;
            this.m_communication.errorResultEvent += m_communication_errorResultEvent;

            // the device enters its test mode, then the range limits are read
            send(() => this.m_communication.writeAsync(this.commandTrigger, 1));
            send(() => this.m_communication.readAsync(this.minLimitGroup));
            send(() => this.m_communication.readAsync(this.maxLimitGroup));
        }

        /// <summary>
        /// Counted before the command goes out, so an answer cannot arrive ahead of its count.
        /// </summary>
        private void send(Action a_command) {
            this.m_nCommandsInQueue++;
            a_command();
        }

        private bool commandAnswered() {
            this.m_nCommandsInQueue--;
            // True only when closing and this was the last answer; the window is then closed and
            // the handler does nothing more.
            if (this.m_bClosing && this.m_nCommandsInQueue <= 0) {
                this.Close();
                return true;
            }
            return false;
        }

        private void m_communication_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs) {
            if (commandAnswered()) {
                return;
            }
            // The answer's item name tells which limit it carries; other items only update
            // isDeviceRead.
            if (a_ReadEventArgs.item == this.minLimitGroup) {
                this.minLimit = a_ReadEventArgs.Value;
            }
            else if (a_ReadEventArgs.item == this.maxLimitGroup) {
                this.maxLimit = a_ReadEventArgs.Value;
            }
            // True only when both limits hold a non-empty value.
            this.isDeviceRead = this.minLimit.Length > 0 && this.maxLimit.Length > 0;
        }

        private void m_communication_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs) {
            commandAnswered();
        }

        /// <summary>
        /// An error answers a command too, so it is counted off before the box is shown.
        /// </summary>
        private void m_communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs) {
            if (commandAnswered()) {
                return;
            }
            IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)this.m_appInfo.getAdditionalValue("MessageBoxProvider");
            messageBoxProvider.Show(a_EventArgs.error, this.m_appInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Hand, ProviderMessageBoxDefaultButton.Button1);
        }

        private void m_ctrlTestMinButton_Click(object sender, RoutedEventArgs e) {
            send(() => this.m_communication.writeAsync(this.commandMinLimit, 0));
        }

        private void m_ctrlTestMaxButton_Click(object sender, RoutedEventArgs e) {
            send(() => this.m_communication.writeAsync(this.commandMaxLimit, 0));
        }

        private void m_ctrlTestCurrentButton_Click(object sender, RoutedEventArgs e) {
            double dCurrent;
            // A comma is taken as the decimal point: "4,5" and "4.5" both give 4.5. Text that does
            // not parse sends nothing.
            if (double.TryParse(this.m_ctrlTestCurrentTextBox.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out dCurrent)) {
                send(() => this.m_communication.writeAsync(this.commandCurrent, dCurrent));
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // The first close request sends the command that ends the test mode and is cancelled;
            // the answer to the last open command calls Close again, which then goes through.
            if (!this.m_bClosing) {
                // the device leaves its test mode before the window goes
                this.m_bClosing = true;
                send(() => this.m_communication.writeAsync(this.commandTrigger, 0));
            }
            // While any command is unanswered the window stays open.
            if (this.m_nCommandsInQueue > 0) {
                e.Cancel = true;
                return;
            }
            // Handlers are removed before Dispose, so no answer reaches a closed window.
            this.m_communication.readAsyncResultEvent -= m_communication_readAsyncResultEvent;
            this.m_communication.writeAsyncResultEvent -= m_communication_writeAsyncResultEvent;
            this.m_communication.errorResultEvent -= m_communication_errorResultEvent;
            this.m_communication.invokeObject = null;
            this.m_communication.Dispose();
        }
    }
}
