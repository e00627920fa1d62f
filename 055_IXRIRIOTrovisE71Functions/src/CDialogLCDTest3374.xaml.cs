/*
 * Runs an LCD segment test from a WPF dialog: each radio-button click writes the chosen test state
 * to the device item named by kommandoLCDSegmenttest. The state is sent as its enum value cast to
 * double. Every write raises a pending counter that a write result lowers, and the state requested
 * last only becomes current once a result arrives. Closing sends the end-of-test state if needed;
 * while writes are still pending it cancels the close and retries every 500 ms through the timer.
 * Once nothing is pending, it detaches the adapter handlers and disposes the adapter.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.TV4Interfaces;
using System.Windows.Threading;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;


using IXRIRIO.StandardTrovisCommonTools3;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaction logic for CDialogLCDTest3374.xaml
    /// </summary>
    public partial class CDialogLCDTest3374 : Window
    {
        /// <summary>
        /// Item name that every write in this dialog goes to; no code shown here sets it, so the
        /// caller must assign it before the first click.
        /// </summary>
        public string kommandoLCDSegmenttest { get; set; }

        protected DispatcherTimer m_Timer;
        /// <summary>
        /// Number of writes sent but not yet answered: raised in setzeLCDStatus, lowered per write
        /// result, and forced to zero by an error.
        /// </summary>
        protected int m_nAusstehendeKommunikation;
        protected IEasyCommunicationAdapter m_CommunicationAdapter;
        protected IMessageBoxProvider       m_MessageBoxProvider;
        protected IApplicationInfo          m_ApplicationInfo;
        /// <summary>
        /// Last state the device has acknowledged, whereas m_UnquittierterStatus is the state
        /// requested last, which may still be unanswered.
        /// </summary>
        protected TLCDStatus m_AktuellerStatus = TLCDStatus.segmentTestBeenden;
        protected TLCDStatus m_UnquittierterStatus = TLCDStatus.segmentTestBeenden;

        /// <summary>
        /// The declaration order is the value written to the device (segmenteAusschalten 0,
        /// segmenteEinschalten 1, segmentTestBeenden 2), so reordering members changes what is
        /// sent.
        /// </summary>
        protected enum TLCDStatus
        {
            segmenteAusschalten,
            segmenteEinschalten,
            segmentTestBeenden
        }

        /// <summary>
        /// Set only while the error handler resets the Normal radio button, so that a status
        /// request arriving during that reset returns without writing and clears the flag.
        /// </summary>
        protected bool m_hasError;

        public   CDialogLCDTest3374   (   IEasyCommunicationAdapter     a_CommunicationAdapter, 
                                          IMessageBoxProvider           a_MessageBoxProvider,
                                          IApplicationInfo              a_ApplicationInfo)
        {
            InitializeComponent();

            CTrovisE71LanguageManager.ressourceManager.setLanguage(a_ApplicationInfo.language);
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            // since radiobutton content is set in code, it needs to be translated seperately
            m_ctrlLCDTestRadioButtonEIN.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAN");
            m_ctrlLCDTestRadioButtonAUS.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLCDTestButtonSchliessen.Content = CTrovisE71LanguageManager.ressourceManager.getString("strSchliessen");
            
            this.Icon = Application.Current.MainWindow.Icon;
            this.DataContext = this;

            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider    = a_MessageBoxProvider;
            m_ApplicationInfo       = a_ApplicationInfo;

            m_Timer = new DispatcherTimer();
            m_Timer.Tick += m_Timer_Tick;
            // Retry period for a close that was cancelled because writes were still pending.
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, 500);

        }

        /// <summary>
        /// Prüft der übergebenen TCTestStatus von den Initialen Werten und setzt die für die Funktion nötigen Werte für Flags und den Kommunikationsadapter
        /// </summary>
        protected void setzeLCDStatus(TLCDStatus a_Status)
        {
            if (m_MessageBoxProvider == null || m_CommunicationAdapter == null)
            {
                return;
            }

            if (m_hasError)
            {
                m_hasError = false;
                return;
            }

            // Counted before sending so that a close started right after this call waits for the
            // answer.
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync(kommandoLCDSegmenttest, (double)a_Status);
            m_UnquittierterStatus = a_Status;

        }


        protected void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;
            m_CommunicationAdapter.errorResultEvent += new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
            m_CommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
        }

        protected void Window_Closing(object a_oSender, CancelEventArgs a_EventArgs)
        {
            // Compares against the requested state, not the acknowledged one, so an end-of-test
            // write already sent from the close button is not repeated here.
            if (m_UnquittierterStatus != TLCDStatus.segmentTestBeenden)
            {
                setzeLCDStatus(TLCDStatus.segmentTestBeenden);
            }

            // Cancelling the close and letting the timer call Close again loops back into this
            // method every 500 ms until the counter reaches zero.
            if (m_nAusstehendeKommunikation > 0)
            {
                m_Timer.Start();
                a_EventArgs.Cancel = true;
            }
            else
            {
                // Cleanup runs only once nothing is pending, so no write result can arrive after
                // the handlers are detached.
                m_Timer.Stop();
                m_CommunicationAdapter.errorResultEvent -= new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
                m_CommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
                m_CommunicationAdapter.invokeObject = null;
                m_CommunicationAdapter.Dispose();
            }

        }

        protected void m_CommunicationAdapter_errorResultEvent(object a_oSender, IErrorEventArg a_EventArgs)
        {
            m_AktuellerStatus = TLCDStatus.segmentTestBeenden;
            // Pending writes are dropped after an error, so a later close does not wait for
            // answers that will not come.
            m_nAusstehendeKommunikation = 0;
            // The flag is set only around the radio-button reset, so if that reset triggers a
            // status request, the request sends nothing.
            m_hasError = true;
            m_ctrlLCDTestRadioButtonNormal.IsChecked = true;
            m_hasError = false;

            // suche nach dem ersten CR
            int index = a_EventArgs.error.IndexOf('\r', 0);

            // Kein CR gefunden
            if (index == -1)
            {
                m_MessageBoxProvider.Show(a_EventArgs.error, "", CTrovisE71LanguageManager.ressourceManager.getString("strMessageBoxFehlerTitel"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                return;
            }

            // ab CR trennen
            string vorerstText = a_EventArgs.error.Substring(0, index);
            // The detail text keeps the CR itself. For example, "A\rB" splits at index 1 into "A"
            // and "\rB".
            string detailText = a_EventArgs.error.Substring(index, a_EventArgs.error.Length - index);

            m_MessageBoxProvider.Show(vorerstText, detailText, CTrovisE71LanguageManager.ressourceManager.getString("strMessageBoxFehlerTitel"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            
        }

        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            m_nAusstehendeKommunikation--;
            // Any write result makes the last requested state current, because this dialog writes
            // only to the one item.
            m_AktuellerStatus = m_UnquittierterStatus;
        }

        protected void m_ctrlLCDTestButton_Click(object a_oSender, RoutedEventArgs a_EventArgs)
        {
            RadioButton RadioButton = (RadioButton)a_oSender;

            switch (RadioButton.Name)
            {
                case "m_ctrlLCDTestRadioButtonEIN":
                    setzeLCDStatus(TLCDStatus.segmenteEinschalten);
                    break;
                case "m_ctrlLCDTestRadioButtonAUS":
                    setzeLCDStatus(TLCDStatus.segmenteAusschalten);
                    break;
                case "m_ctrlLCDTestRadioButtonNormal":
                    setzeLCDStatus(TLCDStatus.segmentTestBeenden);
                    break;
            }
        }

        protected void m_ctrlLCDTestButtonSchliessen_Click(object a_oSender, RoutedEventArgs a_EventArgs)
        {
            // Checks the acknowledged state; the write it sends sets m_UnquittierterStatus, so
            // Window_Closing does not send it again.
            if (m_AktuellerStatus != TLCDStatus.segmentTestBeenden)
            {
                setzeLCDStatus(TLCDStatus.segmentTestBeenden);
            }
            // Closes the dialog, which runs Window_Closing and waits there for the end-of-test
            // write to be answered.
            this.DialogResult = true;
        }

        protected void m_Timer_Tick(object a_oSender, EventArgs a_EventArgs)
        {
            // Retries the close; Window_Closing decides again whether to cancel it.
            this.Close();
        }
    }
}
