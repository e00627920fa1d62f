/*
 * Modal dialog that polls the device through an IEasyCommunicationAdapter and lets the user switch
 * the nominal input. After loading it runs an endless chain of asynchronous reads: W2 lock, WE
 * lock, DI, flag 1, flag 2, then round to W2 lock again. The result handler of each read starts
 * the next one via moveToNextState, and m_nCommand records which request is outstanding. The flags
 * decide which radio button shows the current nominal input; once they have been read, a user
 * choice makes the next step write instead of read. Errors restart the chain, and closing waits
 * until no request is outstanding.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using IXRIRIO.CoreObjects;
using System.ComponentModel;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Trovis6493_TV4
{
    /// <summary>
    /// Interaction logic for CNominalInputWindow.xaml
    /// </summary>
    public partial class CNominalInputWindow : Window
    {
        /// <summary>
        /// This records the outstanding request so the next result handler can pick the following
        /// step. CMD_NONE holds only before the first read.
        /// </summary>
        enum TCommunicationCommand { CMD_NONE, CMD_W2_LOCK, CMD_WE_LOCK, CMD_DI, CMD_FLAG1, CMD_FLAG2, CMD_NOMINAL_INPUT };

        /// <summary>
        /// Last values read for flag 1 and flag 2; the caller reads them after the dialog closes.
        /// </summary>
        public int nFlag1 { get; set; }
        public int nFlag2 { get; set; }
        /// <summary>
        /// These items are passed to readAsync and writeAsync. They must be set before the window
        /// loads, because Window_Loaded starts reading command_W2_LOCK at once.
        /// </summary>
        public string command_W2_LOCK { get; set; }
        public string command_WE_LOCK { get; set; }
        public string command_DI { get; set; }
        public string command_Flag1 { get; set; }
        public string command_Flag2 { get; set; }
        public string command_Nominal_Input { get; set; }

        /// <summary>
        /// After each successful read or write this is set to whether DI last read 0, and any error
        /// clears it. It stays false until DI has been read.
        /// </summary>
        public static DependencyProperty isDeviceWritableProperty = DependencyProperty.Register("isDeviceWritable", typeof(bool), typeof(CNominalInputWindow), new FrameworkPropertyMetadata(false));
        public bool isDeviceWritable
        {
            get { return (bool)GetValue(isDeviceWritableProperty); }
            set { SetValue(isDeviceWritableProperty, value); }
        }
        /// <summary>
        /// True only when the last W2 lock read returned exactly 1; isWEWritable follows the same
        /// rule for the WE lock.
        /// </summary>
        public static DependencyProperty isW2WritableProperty = DependencyProperty.Register("isW2Writable", typeof(bool), typeof(CNominalInputWindow), new FrameworkPropertyMetadata(false));
        public bool isW2Writable
        {
            get { return (bool)GetValue(isW2WritableProperty); }
            set { SetValue(isW2WritableProperty, value); }
        }
        public static DependencyProperty isWEWritableProperty = DependencyProperty.Register("isWEWritable", typeof(bool), typeof(CNominalInputWindow), new FrameworkPropertyMetadata(false));
        public bool isWEWritable
        {
            get { return (bool)GetValue(isWEWritableProperty); }
            set { SetValue(isWEWritableProperty, value); }
        }


        /// <summary>
        /// Set to the online text after each successful result and the offline text after an error;
        /// it is empty until the first result.
        /// </summary>
        public static DependencyProperty statusCommunicationProperty = DependencyProperty.Register("statusCommunication", typeof(string), typeof(CNominalInputWindow), new FrameworkPropertyMetadata(""));
        public string statusCommunication
        {
            get { return (string)GetValue(statusCommunicationProperty); }
            set { SetValue(statusCommunicationProperty, value); }
        }

        /// <summary>
        /// The numeric value is what moveToNextState writes to the nominal-input item, so member
        /// order matters: NONE 0, W 1, W2 2, WE 3.
        /// </summary>
        public enum TNominalInput { NOMINAL_INPUT_NONE, NOMINAL_INPUT_W, NOMINAL_INPUT_W2, NOMINAL_INPUT_WE };

        /// <summary>
        /// The change callback runs only when the value actually changes, so re-reading the same
        /// flags each cycle leaves the radio buttons alone.
        /// </summary>
        public static DependencyProperty nominalInputProperty = DependencyProperty.Register("nominalInput", typeof(TNominalInput), typeof(CNominalInputWindow), new FrameworkPropertyMetadata(TNominalInput.NOMINAL_INPUT_NONE, onNominalInputChanged));
        public TNominalInput nominalInput
        {
            get { return (TNominalInput)GetValue(nominalInputProperty); }
            set { SetValue(nominalInputProperty, value); }
        }

        // The radio button of the nominal input shows it.
        private static void onNominalInputChanged(DependencyObject a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            // All three buttons are set, so exactly one is checked for W, W2 or WE, and none for
            // NOMINAL_INPUT_NONE.
            CNominalInputWindow window = (CNominalInputWindow)a_sender;
            window.m_ctrlWRadioButton.IsChecked = (TNominalInput)a_args.NewValue == TNominalInput.NOMINAL_INPUT_W;
            window.m_ctrlW2RadioButton.IsChecked = (TNominalInput)a_args.NewValue == TNominalInput.NOMINAL_INPUT_W2;
            window.m_ctrlWERadioButton.IsChecked = (TNominalInput)a_args.NewValue == TNominalInput.NOMINAL_INPUT_WE;
        }

        private IEasyCommunicationAdapter m_communication;
        /// <summary>
        /// Set by the first close request. Each result handler checks it and calls Close again once
        /// its request is done.
        /// </summary>
        private bool m_bClosing;
        private TCommunicationCommand m_nCommand;
        /// <summary>
        /// True while a read or write is outstanding; Window_Closing cancels while it is set.
        /// </summary>
        private bool m_bCommandInQueue;
        /// <summary>
        /// Set by a user choice, so the next moveToNextState writes instead of reading; the write
        /// result clears it.
        /// </summary>
        private bool m_bWriteNominalValue;
        /// <summary>
        /// Result of the latest read, which moveToNextState inspects for the request that produced
        /// it.
        /// </summary>
        private IReadItemEventArg m_ReadEventArgs;
        /// <summary>
        /// Becomes true once the flags have given nominalInput its first value; until then radio
        /// checks are ignored.
        /// </summary>
        private bool m_bReadSetPointCompleted;
        /// <summary>
        /// True when the last DI read was 0; copied into isDeviceWritable on every successful
        /// result.
        /// </summary>
        private bool m_bNotUsingDI;


        public CNominalInputWindow(IEasyCommunicationAdapter a_communication)
        {
            InitializeComponent();

            this.Icon = System.Windows.Application.Current.MainWindow.Icon;
            CStaticLanguage.rm.translateControl(this);

            // Makes the window's own properties the binding source.
            DataContext = this;

            m_communication = a_communication;
            m_bClosing = false;
            m_nCommand = TCommunicationCommand.CMD_NONE;
            m_bCommandInQueue = false;
            m_bWriteNominalValue = false;
            m_bReadSetPointCompleted = false;
        }



        /// <summary>
        /// Closing is deferred while a request is outstanding. The close is cancelled, and the
        /// handler that receives the pending result sees m_bClosing and calls Close again, this
        /// time with no request in queue.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!m_bClosing)
            {
                m_bClosing = true;
            }

            if (m_bCommandInQueue)
            {
                e.Cancel = true;
                return;
            }

            // The window unhooks its handlers and clears invokeObject before disposing the adapter
            // it was given.
            m_communication.readAsyncResultEvent -= new ReadResultEventHandler(m_communication_readAsyncResultEvent);
            m_communication.writeAsyncResultEvent -= new WriteResultEventHandler(m_communication_writeAsyncResultEvent);
            m_communication.errorResultEvent -= new ErrorEventHandler(m_communication_errorResultEvent);
            m_communication.invokeObject = null;
            ((IDisposable)m_communication).Dispose();
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_ctrlW2RadioButton.Content = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strNominalInputW2");
            m_ctrlWERadioButton.Content = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strNominalInputWE");
            m_ctrlWRadioButton.Content = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strNominalInputW");

            // The handlers are attached before the first readAsync so that its result is received;
            // this read starts the polling chain.
            m_communication.invokeObject = (CWPFInvokeWrapper)this;
            m_communication.readAsyncResultEvent += new ReadResultEventHandler(m_communication_readAsyncResultEvent);
            m_communication.errorResultEvent += new ErrorEventHandler(m_communication_errorResultEvent);
            m_communication.writeAsyncResultEvent += new WriteResultEventHandler(m_communication_writeAsyncResultEvent);

            m_bCommandInQueue = true;
            m_nCommand = TCommunicationCommand.CMD_W2_LOCK;
            m_communication.readAsync(command_W2_LOCK);
        }



        private void m_communication_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            // m_bCommandInQueue is cleared before the closing check, so the renewed Close is not
            // cancelled again.
            m_bCommandInQueue = false;
            isDeviceWritable = m_bNotUsingDI;
            statusCommunication = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strStatusOnline");

            if (m_bClosing)
            {
                this.Close();
                return;
            }

            // After a write, m_nCommand is still CMD_NOMINAL_INPUT, so moveToNextState resumes
            // polling at W2 lock.
            m_bWriteNominalValue = false;
            moveToNextState();

        }



        /// <summary>
        /// An error drops writability and restarts at W2 lock directly, bypassing moveToNextState.
        /// A pending nominal-input write therefore waits for the next successful result.
        /// </summary>
        private void m_communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            m_bCommandInQueue = false;
            isDeviceWritable = false;

            statusCommunication = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strStatusOffline");


            if (m_bClosing)
            {
                this.Close();
                return;
            }

            m_bCommandInQueue = true;

            m_nCommand = TCommunicationCommand.CMD_W2_LOCK;
            m_communication.readAsync(command_W2_LOCK);
        }



        void m_communication_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_bCommandInQueue = false;
            isDeviceWritable = m_bNotUsingDI;
            statusCommunication = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strStatusOnline");

            if (m_bClosing)
            {
                this.Close();
                return;
            }

            // Kept for moveToNextState, which reads the value that belongs to m_nCommand.
            m_ReadEventArgs = a_ReadEventArgs;
            moveToNextState();
        }

        private void moveToNextState()
        {

            // A pending user choice takes precedence over the next read. The write sends
            // nominalInput as its enum number; NOMINAL_INPUT_W2, for example, is 2.
            if (m_bWriteNominalValue)
            {
                m_nCommand = TCommunicationCommand.CMD_NOMINAL_INPUT;
                m_bCommandInQueue = true;
                m_communication.writeAsync(command_Nominal_Input, (int)nominalInput);
            }
            else
            {
                switch (m_nCommand)
                {
                    // W2 LOCK
                    case TCommunicationCommand.CMD_W2_LOCK:
                        // Only an exact 1 makes W2 writable; 0, 2 or any other value does not.
                        isW2Writable = m_ReadEventArgs.doubleValue == 1;

                        // WE LOCK
                        m_nCommand = TCommunicationCommand.CMD_WE_LOCK;
                        m_bCommandInQueue = true;
                        m_communication.readAsync(command_WE_LOCK);
                        break;

                    // WE LOCK
                    case TCommunicationCommand.CMD_WE_LOCK:
                        isWEWritable = m_ReadEventArgs.doubleValue == 1;

                        // DI
                        m_nCommand = TCommunicationCommand.CMD_DI;
                        m_bCommandInQueue = true;
                        m_communication.readAsync(command_DI);
                        break;

                    // DI
                    case TCommunicationCommand.CMD_DI:
                        // Any nonzero DI value keeps the device read-only in this dialog from the
                        // next result on.
                        m_bNotUsingDI = m_ReadEventArgs.doubleValue == 0;

                        // FLAG 1
                        m_nCommand = TCommunicationCommand.CMD_FLAG1;
                        m_bCommandInQueue = true;
                        m_communication.readAsync(command_Flag1);
                        break;

                    // FLAG 1
                    case TCommunicationCommand.CMD_FLAG1:
                        nFlag1 = m_ReadEventArgs.intValue;

                        // Flag 1 at 0 means WE regardless of flag 2. nominalInput is set before
                        // the read is marked complete, so the button check this causes is not
                        // taken as a user choice.
                        if (nFlag1 == 0)
                        {
                            nominalInput = TNominalInput.NOMINAL_INPUT_WE;
                            m_bReadSetPointCompleted = true;
                        }

                        // FLAG 2
                        m_nCommand = TCommunicationCommand.CMD_FLAG2;
                        m_bCommandInQueue = true;
                        m_communication.readAsync(command_Flag2);
                        break;

                    // FLAG 2
                    case TCommunicationCommand.CMD_FLAG2:
                        nFlag2 = m_ReadEventArgs.intValue;

                        // With flag 1 set, flag 2 picks W when it is 0 and W2 otherwise. Example:
                        // flags 1 and 0 give W; 1 and 5 give W2.
                        if (nFlag1 != 0)
                        {
                            if (nFlag2 == 0)
                            {
                                nominalInput = TNominalInput.NOMINAL_INPUT_W;
                            }
                            else
                            {
                                nominalInput = TNominalInput.NOMINAL_INPUT_W2;
                            }

                            m_bReadSetPointCompleted = true;
                        }

                        // W2 LOCK
                        m_nCommand = TCommunicationCommand.CMD_W2_LOCK;
                        m_bCommandInQueue = true;
                        m_communication.readAsync(command_W2_LOCK);
                        break;

                    // WRITE NOMINAL INPUT
                    case TCommunicationCommand.CMD_NOMINAL_INPUT:
                        // W2 LOCK
                        m_nCommand = TCommunicationCommand.CMD_W2_LOCK;
                        m_bCommandInQueue = true;
                        m_communication.readAsync(command_W2_LOCK);
                        break;

                    // CMD_NONE, the value before the first read, is the only member with no case
                    // here.
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// The checked button becomes nominalInput, which the next step writes.
        /// </summary>
        private void m_ctrlRadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Until the first flag reading is complete, checks are ignored and no write is queued.
            if (!m_bReadSetPointCompleted)
            {
                return;
            }

            // Any sender other than the W and W2 buttons is taken as WE.
            nominalInput = sender == m_ctrlWRadioButton ? TNominalInput.NOMINAL_INPUT_W : (sender == m_ctrlW2RadioButton ? TNominalInput.NOMINAL_INPUT_W2 : TNominalInput.NOMINAL_INPUT_WE);
            m_bWriteNominalValue = true;
        }
    }
}
