/*
 * Runs an LCD segment and key test from a WPF dialog while keeping the device in a test mode.
 * Loading the window writes 1 to the test-mode item and starts a 10-second timer that writes 1
 * again for as long as test mode is flagged on; deactivating stops the timer and writes 0.
 * Radio-button clicks write the chosen state, as its enum value cast to double, to the
 * segment-test item. All writes share one pending counter, and closing is cancelled and retried
 * every 500 ms until that counter reaches zero. After that the handlers are detached and the
 * adapter is disposed.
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
    /// Interaction logic for CDialogLCDTest5824_8.xaml
    /// </summary>
    public partial class CDialogLCDTest5824_8 : Window
    {
        /// <summary>
        /// Item that receives the segment and key test state; it is assigned by the caller, and no
        /// code here sets it.
        /// </summary>
        public string kommandoLCDSegmenttest { get; set; }
        /// <summary>
        /// Item that receives 1 to switch test mode on and 0 to switch it off; it is also assigned
        /// by the caller.
        /// </summary>
        public string kommandoTestmodusTriggern { get; set; }

        protected DispatcherTimer m_TimerFensterSchliessen;
        protected DispatcherTimer m_TimerTestmodusTriggern;
        protected int             m_nAusstehendeKommunikation;
        /// <summary>
        /// True from the time a test-mode write of 1 is sent until a write of 0 is sent or an error
        /// occurs; the refresh timer and Window_Closing read it.
        /// </summary>
        protected bool            m_bTestmodusAktivGesetzt;
        /// <summary>
        /// Acknowledged state, updated only by results for the segment-test item;
        /// m_UnquittierterStatus holds the state requested last.
        /// </summary>
        protected TLCDStatus5824_8 m_AktuellerStatus;
        protected TLCDStatus5824_8 m_UnquittierterStatus;
        protected IEasyCommunicationAdapter m_CommunicationAdapter;
        protected IMessageBoxProvider m_MessageBoxProvider;
        protected IApplicationInfo          m_ApplicationInfo;

        /// <summary>
        /// The declaration order gives the values written: segmentUndTastenTestBeenden 0,
        /// segmenteEinschalten 1, segmenteAusschalten 2, tastenTestEinschalten 3.
        /// </summary>
        protected enum TLCDStatus5824_8
        {
            segmentUndTastenTestBeenden,
            segmenteEinschalten,
            segmenteAusschalten,
            tastenTestEinschalten
        }

        public   CDialogLCDTest5824_8   (   IEasyCommunicationAdapter     a_CommunicationAdapter, 
                                            IMessageBoxProvider           a_MessageBoxProvider,
                                            IApplicationInfo              a_ApplicationInfo)
        {
            InitializeComponent();

            CTrovisE71LanguageManager.ressourceManager.setLanguage(a_ApplicationInfo.language);
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            // since radiobutton content is set in code, it needs to be translated seperately
            m_ctrlLCDTestRadioButtonEIN.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAN");
            m_ctrlLCDTestRadioButtonAUS.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLCDTestRadioButtonTastentest.Content  = CTrovisE71LanguageManager.ressourceManager.getString("strTastentestEIN");
            m_ctrlLCDTestButtonSchliessen.Content = CTrovisE71LanguageManager.ressourceManager.getString("strSchliessen");
            
            this.Icon        = Application.Current.MainWindow.Icon;
            this.DataContext = this;

            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider    = a_MessageBoxProvider;
            m_ApplicationInfo       = a_ApplicationInfo;

            m_TimerFensterSchliessen = new DispatcherTimer();
            m_TimerFensterSchliessen.Tick += m_Timer_Tick;
            m_TimerFensterSchliessen.Interval = new TimeSpan(0, 0, 0, 0, 500);

            m_TimerTestmodusTriggern = new DispatcherTimer();
            m_TimerTestmodusTriggern.Tick += m_TimerTestmodusTriggern_Tick;
            // Refresh period: test mode is written again every 10 seconds while it is flagged on.
            m_TimerTestmodusTriggern.Interval = new TimeSpan(0, 0, 0, 10, 0);
        }


        /// <summary>
        /// Prüft der übergebenen TCTestStatus von den Initialen Werten und setzt die für die Funktion nötigen Werte für Flags und den Kommunikationsadapter
        /// </summary>
        protected void setzeLCDStatus(TLCDStatus5824_8 a_Status)
        {
            // There is no error-flag check here, so every call that passes this guard sends a
            // write.
            if (m_MessageBoxProvider == null || m_CommunicationAdapter == null)
            {
                return;
            }

            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync(kommandoLCDSegmenttest, (double)a_Status);
            m_UnquittierterStatus = a_Status;

        }


        protected void aktiviereTestmodus()
        {
            // The first write goes out at once; the timer only supplies the repeats.
            setzeTestmodusAktiv(true);
            m_TimerTestmodusTriggern.Start();
        }
        
        protected void deaktiviereTestmodus()
        {
            // The timer is stopped before the 0 is written, so a tick cannot send 1 after the
            // switch-off.
            m_TimerTestmodusTriggern.Stop();
            setzeTestmodusAktiv(false);
        }

        /// <summary>
        /// löst den befehl aus, die tastenentriegelung für einen default wert an zu schalten
        /// </summary>
        protected void setzeTestmodusAktiv(bool a_bTestmodusAktivieren)
        {
            if (m_MessageBoxProvider == null || m_CommunicationAdapter == null)
            {
                return;
            }

            int iWert = 0;

            if (a_bTestmodusAktivieren)
            {
                iWert = 1;
            }

            // Test-mode writes raise the same pending counter as segment writes, so a close also
            // waits for these answers, including refresh writes.
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync(kommandoTestmodusTriggern, iWert);

            // The flag is set right after the write is sent, without waiting for its answer.
            m_bTestmodusAktivGesetzt = a_bTestmodusAktivieren;
        }


        protected void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;
            m_CommunicationAdapter.errorResultEvent += new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
            m_CommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);

            // Runs after the handlers are attached, so the first test-mode write has its result
            // counted.
            aktiviereTestmodus();
        }

        protected void Window_Closing(object a_oSender, CancelEventArgs a_EventArgs)
        {
            // Once test mode is off (after the close button, an earlier close attempt or an
            // error), this block is skipped, so the timer's close retries do not send writes
            // again.
            if (m_bTestmodusAktivGesetzt)
            {
                if (m_UnquittierterStatus != TLCDStatus5824_8.segmentUndTastenTestBeenden)
                {
                    setzeLCDStatus(TLCDStatus5824_8.segmentUndTastenTestBeenden);
                }
                // Writes 0 and clears the flag, which also keeps later close retries from entering
                // this block.
                deaktiviereTestmodus();
            }

            if (m_nAusstehendeKommunikation > 0)
            {
                m_TimerFensterSchliessen.Start();
                a_EventArgs.Cancel = true;
            }
            else
            {
                m_TimerFensterSchliessen.Stop();
                // The refresh timer is also stopped here, because an error clears the flag without
                // stopping it.
                m_TimerTestmodusTriggern.Stop();
                m_CommunicationAdapter.errorResultEvent -= new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
                m_CommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
                m_CommunicationAdapter.invokeObject = null;
                m_CommunicationAdapter.Dispose();
            }

        }

        protected void m_CommunicationAdapter_errorResultEvent(object a_oSender, IErrorEventArg a_EventArgs)
        {
            m_AktuellerStatus = TLCDStatus5824_8.segmentUndTastenTestBeenden;
            // Pending writes are dropped, so the close does not wait for answers that will not
            // come.
            m_nAusstehendeKommunikation = 0;
            m_ctrlLCDTestRadioButtonNormal.IsChecked = true;
            // Clearing the flag makes the refresh tick do nothing and keeps Window_Closing from
            // sending the test-mode switch-off.
            m_bTestmodusAktivGesetzt = false;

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
            // The detail text starts at the CR itself, so "A\rB" becomes "A" and "\rB".
            string detailText = a_EventArgs.error.Substring(index, a_EventArgs.error.Length - index);

            m_MessageBoxProvider.Show(vorerstText, detailText, CTrovisE71LanguageManager.ressourceManager.getString("strMessageBoxFehlerTitel"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
        }

        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            // Every result lowers the counter, whichever item it is for.
            m_nAusstehendeKommunikation--;

            // Only a segment-test result confirms the requested state, because answers to
            // test-mode writes say nothing about it.
            if (a_EventArgs.item == kommandoLCDSegmenttest)
            {
                m_AktuellerStatus = m_UnquittierterStatus;
                return;
            }
        }

        protected void m_ctrlLCDTestButton_Click(object a_oSender, RoutedEventArgs a_EventArgs)
        {
            RadioButton RadioButton = (RadioButton)a_oSender;

            switch (RadioButton.Name)
            {
                case "m_ctrlLCDTestRadioButtonEIN":
                    setzeLCDStatus(TLCDStatus5824_8.segmenteEinschalten);
                    break;
                case "m_ctrlLCDTestRadioButtonAUS":
                    setzeLCDStatus(TLCDStatus5824_8.segmenteAusschalten);
                    break;
                // The key test is one more value on the same segment-test item, not a separate
                // command.
                case "m_ctrlLCDTestRadioButtonTastentest":
                    setzeLCDStatus(TLCDStatus5824_8.tastenTestEinschalten);
                    break;
                case "m_ctrlLCDTestRadioButtonNormal":
                    setzeLCDStatus(TLCDStatus5824_8.segmentUndTastenTestBeenden);
                    break;
            }
        }

        protected void m_ctrlLCDTestButtonSchliessen_Click(object a_oSender, RoutedEventArgs a_EventArgs)
        {
            // The end-of-test write is sent only when the confirmed status is not Normal; test mode
            // is always switched off. Both writes are pending, so the close waits for them.
            if (m_AktuellerStatus != TLCDStatus5824_8.segmentUndTastenTestBeenden)
            {
                setzeLCDStatus(TLCDStatus5824_8.segmentUndTastenTestBeenden);
            }
            deaktiviereTestmodus();
            // Closes the dialog, which runs Window_Closing; because test mode is already flagged
            // off, it only waits there for the pending writes.
            this.DialogResult = true;
        }

        protected void m_Timer_Tick(object a_oSender, EventArgs a_EventArgs)
        {
            // Retries the close; Window_Closing cancels it again while writes are pending.
            this.Close();
        }

        private void m_TimerTestmodusTriggern_Tick(object sender, EventArgs e)
        {
            // The flag is checked rather than stopping the timer, so after an error the ticks keep
            // firing but send nothing.
            if (m_bTestmodusAktivGesetzt)
            {
                setzeTestmodusAktiv(true);
            }
        }
    }
}
