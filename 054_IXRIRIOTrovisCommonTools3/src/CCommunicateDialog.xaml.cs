/*
 * Runs a list of read and write commands through an asynchronous communication adapter inside a
 * modal progress window. Loading the window sends every command at once, and the adapter's result
 * events then advance the shared index m_nCommandNr. Because results are matched by that index,
 * they must arrive in the order the commands were sent. Each result updates the progress bar and
 * label, and read results are stored in the command's data. The window closes itself after the
 * last result or after the first error, refuses to close before that, and Dispose must be called
 * afterwards to detach the event handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.PureBaseTools;
using CMessageBox = IXRIRIO.StandardTrovisCommonTools3.CMessageBox;

namespace IXRIRIO.TrovisCommonTools3
{
    /// <summary>
    /// Interaktionslogik für CCommunicateDialog.xaml
    /// </summary>
    public partial class CCommunicateDialog : Window, IDisposable
    {
        private IApplicationInfo m_appInfo = null;
        /// <summary>
        /// Gate for the Closing handler: it stays false until every result has arrived or an error
        /// was reported, so the user cannot close the window early.
        /// </summary>
        private bool m_bCanClose = false;
        private IList<CCommunicationCommand> m_Commands = null;
        /// <summary>
        /// Index of the command whose result is expected next, also used as the progress bar value.
        /// </summary>
        private int m_nCommandNr = 0;
        private IEasyCommunicationAdapter m_Communication = null;
        private string m_strApplicationTitle = "";
        /// <summary>
        /// Shared with the adapter; its isInvokeRequired tells the handlers whether they run on
        /// this window's thread and may touch controls.
        /// </summary>
        private IInvokeObject m_invokeObject = null;
        /// <summary>
        /// Set by the error handler; the caller reads it through error after ShowDialog returns.
        /// </summary>
        private bool m_bError = false;
        public bool error
        {
            get
            {
                return m_bError;
            }
        }

        /// <summary>
        /// This constructor must only be called via SendCommandList.
        /// This enures that this dialog only is used from internal code.
        /// Therefore the constructor is 'internal', so that an external dll cannot use it.
        /// </summary>
        /// <param name="a_appInfo">The applicationInfo with the send/read data</param>
        internal CCommunicateDialog
        (
            IEasyCommunicationAdapter a_Communication,
            IList<CCommunicationCommand> a_Commands,
            IApplicationInfo a_appInfo
        )
        {
            InitializeComponent();

            // The active window becomes the owner so the dialog opens over it; the owner is null
            // when no window is active.
            this.Owner =
                Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);
            Icon = Application.Current.MainWindow.Icon;

            CStaticLanguage.rm.translateObject(this);

            Title = CStaticLanguage.rm.getString("CCommunicateDialog");
            m_bCanClose = false;
            m_nCommandNr = 0;
            m_Commands = a_Commands;
            // One step per command, so the bar is full when m_nCommandNr reaches Count.
            this.m_ctrlProgressBar.Maximum = m_Commands.Count;
            m_Communication = a_Communication;
            m_strApplicationTitle = a_appInfo.applicationTitle;

            a_Communication.errorResultEvent += new ErrorEventHandler(a_Communication_errorResultEvent);
            a_Communication.readAsyncResultEvent += new ReadResultEventHandler(a_Communication_readAsyncResultEvent);
            a_Communication.writeAsyncResultEvent += new WriteResultEventHandler(a_Communication_writeAsyncResultEvent);
            m_bError = false;

            // The adapter receives this same invoke object that the handlers later query.
            m_invokeObject = (CWPFInvokeWrapper)this;
            a_Communication.invokeObject = m_invokeObject;

            m_appInfo = a_appInfo;
        }

        #region actions from form
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // All commands are queued before any result is handled, so progress is driven only by
            // the result events.
            processCommands();
            setText();
        }

        private void processCommands()
        {
            foreach (CCommunicationCommand command in m_Commands)
            {
                switch (command.type)
                {
                    // 'x' and 'X' are sent as writes, the same as 'w' and 'W'.
                    case 'w':
                    case 'W':
                    case 'x':
                    case 'X':
                        m_Communication.writeAsync(command.command, command.data);
                        break;
                    case 'r':
                    case 'R':
                        m_Communication.readAsync(command.command);
                        break;
                    default:
                        throw new ArgumentException(command.type + " ist ungültig. Verwenden sie R oder W.");
                }
            }
        }

        private void a_Communication_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            // The result must name the command at m_nCommandNr; a result for any other item
            // throws.
            if (m_Commands[m_nCommandNr].command != a_ReadEventArgs.item)
            {
                throw new InvalidOperationException();
            }
            // The read value replaces the command's data, which SendCommandList copies back into
            // its tree item.
            m_Commands[m_nCommandNr].data = a_ReadEventArgs.Value;
            nextCommand();
        }

        private void a_Communication_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            if (m_Commands[m_nCommandNr].command != a_EventArgs.item)
            {
                throw new InvalidOperationException();
            }
            nextCommand();
        }

        private void nextCommand()
        {
            // The label is set before the index advances, so it shows the text of the command
            // whose result just arrived.
            setText();
            m_nCommandNr += 1;
            if (!m_invokeObject.isInvokeRequired)
            {
                this.m_ctrlProgressBar.Value = m_nCommandNr;
            }
            // After the last result, for example the third of three, closing is allowed and the
            // window closes itself if it is showing and on its own thread.
            if (m_nCommandNr == m_Commands.Count)
            {
                m_bCanClose = true;
                if (!m_invokeObject.isInvokeRequired && this.IsVisible)
                {
                    Close();
                }
                return;
            }
        }

        private void setText()
        {
            if (m_invokeObject.isInvokeRequired)
            {
                return;
            }
            // A blank text falls back to the translated default wait message.
            if (m_Commands[m_nCommandNr].text.Trim() == "")
            {
                m_ctrlPleaseWaitLabel.Text = CStaticLanguage.rm.getString("m_ctrlPleaseWaitLabel");
                return;
            }
            m_ctrlPleaseWaitLabel.Text = m_Commands[m_nCommandNr].text;
        }

        private void CCommunicateDialog_Closing(object sender, CancelEventArgs e)
        {
            // Cancels every close request, including one from the title bar, until m_bCanClose is
            // set.
            e.Cancel = !m_bCanClose;
        }

        private void a_Communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            string left;
            string right;
            StandardTrovisCommonTools3.CEdit.splitMessageBoxText(a_EventArgs.error, out left, out right);
            CMessageBox.get(m_appInfo).Show(left, right, m_strApplicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            // Any error ends the run: the remaining results are not awaited and the window may
            // close.
            m_bError = true;
            m_bCanClose = true;
            if (!m_invokeObject.isInvokeRequired)
            {
                Close();
            }
            return;
        }

        #endregion

        #region IDisposable-Member
        public void Dispose()
        {
            // Removing fresh delegate instances works because delegates with the same target and
            // method compare equal.
            m_Communication.errorResultEvent -= new ErrorEventHandler(a_Communication_errorResultEvent);
            m_Communication.readAsyncResultEvent -= new ReadResultEventHandler(a_Communication_readAsyncResultEvent);
            m_Communication.writeAsyncResultEvent -= new WriteResultEventHandler(a_Communication_writeAsyncResultEvent);
        }
        #endregion
    }

    #region CCommunicationCommand
    /// <summary>
    /// Plain holder for one command: type selects read or write, command names the item, text is
    /// shown while waiting, and data is the value to write or, for a read, the value read.
    /// </summary>
    class CCommunicationCommand
    {
        #region Member
        internal string text
        {
            set;
            get;
        }
        internal string command
        {
            set;
            get;
        }
        internal string data
        {
            set;
            get;
        }
        internal char type
        {
            set;
            get;
        }
        #endregion
    }
    #endregion
}
