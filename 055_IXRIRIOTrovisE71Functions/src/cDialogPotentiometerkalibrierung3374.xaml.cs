/*
 * Runs a four-page wizard that calibrates a potentiometer over an asynchronous communication
 * adapter. Page changes in setzeIndex and clicks on Weiter send reads and writes, and the
 * adapter's result events bring the answers back; those answers advance the page, update the
 * status labels and icons, or show the error panel. A one-second DispatcherTimer polls either the
 * calibration status or one end switch, chosen by m_TimerPruefung. m_nAusstehendeKommunikation
 * counts requests whose result has not arrived yet. Window_Closing uses that count together with
 * m_bFensterSchliessen to hold the window open until its shutdown writes are answered. Handlers
 * are attached in Window_Loaded and removed in Window_Closed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaction logic for cDialogPotentiometerkalibrierung3374.xaml
    /// </summary>
    public partial class CDialogPotentiometerkalibrierung3374
    {
        #region - Konstante -------------------------------------------------------
        /// <summary>
        /// Value written to the test mode trigger item; in this class every such write is
        /// immediately followed by a write to the calibration command item.
        /// </summary>
        protected const double KONST_TESTMODUS_TRIGGER      = 1.0;
        /// <summary>
        /// Tick interval of m_Timer in seconds, so status and end switch polls repeat once per
        /// second.
        /// </summary>
        protected const int    KONST_TIMER_SEKUNDEN         = 1;
        /// <summary>
        /// An end switch read equal to this counts as pressed; any other value is treated as not
        /// pressed and starts polling that same switch.
        /// </summary>
        protected const int    KONST_ENDSCHALTER_GEDRUECKT = 1;
        protected const int    KONST_ENDSCHALTER_NICHT_GEDRUECKT = 0;
        #endregion - Konstante ----------------------------------------------------

        #region - Member ----------------------------------------------------------

        #region - TTimerPruefung --------------------------------------------------
        /// <summary>
        /// Selects which item m_Timer_Tick reads. The tick compares with ==, so only a single plain
        /// value triggers a read; a combined value would send nothing.
        /// </summary>
        [Flags]
        protected enum TTimerPruefung
        {
            pruefeStatus = 1,
            pruefeStangeAusgefahren = 2,
            pruefeStangeEingefahren = 4,
        }
        /// <summary>
        /// Starts as status polling. The end switch handlers change it after a not-pressed read,
        /// and setzeIndex sets it back to pruefeStatus on pages 2 and 4.
        /// </summary>
        protected TTimerPruefung m_TimerPruefung = TTimerPruefung.pruefeStatus;
        #endregion - TTimerPruefung -----------------------------------------------

        #region - TDialog ---------------------------------------------------------
        /// <summary>
        /// Current wizard page. setzeIndex assigns plain pages, while error handlers OR in fehler.
        /// A value such as seite2 | fehler matches no page case in setzeIndex, in the status
        /// handler or in the Weiter handler until setzeIndex assigns a plain page again.
        /// </summary>
        [Flags]
        protected enum TDialog
        {
            seite1 = 1,
            seite2 = 2,
            seite3 = 4,
            seite4 = 8,
            fehler = 16
        }
        protected TDialog m_Dialog = TDialog.seite1;
        #endregion - TDialog ------------------------------------------------------

        #region - m_Timer ---------------------------------------------------------
        /// <summary>
        /// Created in the constructor and set to null in Window_Closed; every later use goes
        /// through ?., so ticks and handlers running after closing only skip the timer calls.
        /// </summary>
        protected DispatcherTimer m_Timer;
        #endregion - m_Timer ------------------------------------------------------

        #region - m_nSchliessVersuche, m_nAusstehendeKommunikation ----------------
        /// <summary>
        /// Counts Closing events that were cancelled only because results were still pending; after
        /// 4 such cancellations the pending count no longer keeps the window open.
        /// </summary>
        protected int m_nSchliessVersuche;
        /// <summary>
        /// Requests sent without a result yet. It is raised right before each readAsync or
        /// writeAsync, lowered in the read and write result handlers, and reset to 0 by the error
        /// handler.
        /// </summary>
        protected int m_nAusstehendeKommunikation;
        #endregion - m_nSchliessVersuche, m_nAusstehendeKommunikation -------------

        #region - m_CommunicationAdapter ------------------------------------------
        /// <summary>
        /// Used for every read and write; this window's handlers are attached to its result events
        /// in Window_Loaded and detached in Window_Closed.
        /// </summary>
        protected IEasyCommunicationAdapter m_CommunicationAdapter;
        #endregion - m_CommunicationAdapter ---------------------------------------

        #region - m_MessageBoxProvider --------------------------------------------
        protected IMessageBoxProvider m_MessageBoxProvider;
        #endregion - m_MessageBoxProvider -----------------------------------------

        #region - m_ApplicationInfo -----------------------------------------------
        protected IApplicationInfo    m_ApplicationInfo;
        #endregion - m_ApplicationInfo --------------------------------------------

        #region - m_bZyklischesStatuslesenAktiv -----------------------------------
        protected bool m_bZyklischesStatuslesenAktiv;
        #endregion - m_bZyklischesStatuslesenAktiv --------------------------------

        #region - m_bFensterSchliessen --------------------------------------------
        /// <summary>
        /// Set by the first Closing event and never cleared. Once set, every error result, every
        /// write result, every read result for the three known items and every timer tick call
        /// Close() again, so Window_Closing can re-check whether the window may close.
        /// </summary>
        protected bool m_bFensterSchliessen;
        #endregion - m_bFensterSchliessen -----------------------------------------

        #region  - m_bKommunikationsfehler-----------------------------------------
        /// <summary>
        /// True after an error result, false again after any read or write result. While true,
        /// m_Timer_Tick sends no reads and Window_Closing skips its deactivation branch.
        /// </summary>
        protected bool m_bKommunikationsfehler;
        #endregion - m_bKommunikationsfehler --------------------------------------

        #region - TPotentiometerStatus --------------------------------------------
        /// <summary>
        /// Codes 0 to 8 in declaration order. The raw int read from the status item is cast to this
        /// type, and the handler switches on that int.
        /// </summary>
        protected enum TPotentiometerStatus
        {
            kalibrierungAktiv = 0,
            kalibrierungOhneFehlerBeendet,
            fehlerKalibrierungNichtAktiv,
            fehlerEndschalterStangeEinNichtAktiv,
            fehlerEndschalterStangeAusNichtAktiv,
            fehlerBeideEndschalterAktiv,
            fehlerEEPROM,
            fehlerZahnradOderGetriebe,
            fehlerKalibrierwertFehlt
        }
        /// <summary>
        /// The initial value lets Window_Closing finish without its deactivation branch when no
        /// status has been read.
        /// </summary>
        protected TPotentiometerStatus m_AktuellerStatusDerKalibrierung = TPotentiometerStatus.kalibrierungOhneFehlerBeendet;
        #endregion - TPotentiometerStatus -----------------------------------------

        #region - iconError, iconOK -----------------------------------------------
        /// <summary>
        /// Registered under the names iconError and iconOK with a null default. DataContext is the
        /// window itself, so bindings on it can reach these properties by name.
        /// </summary>
        public static DependencyProperty iconErrorImageSourceProperty = DependencyProperty.Register("iconError",
                                                                                                     typeof(ImageSource),
                                                                                                     typeof(CDialogPotentiometerkalibrierung3374),
                                                                                                     new FrameworkPropertyMetadata(null));
        public static DependencyProperty iconOKImageSourceProperty    = DependencyProperty.Register("iconOK",
                                                                                                     typeof(ImageSource),
                                                                                                     typeof(CDialogPotentiometerkalibrierung3374),
                                                                                                     new FrameworkPropertyMetadata(null));
        public ImageSource               iconError
        {
            get => (ImageSource)GetValue(iconErrorImageSourceProperty);
            set => SetValue(iconErrorImageSourceProperty, value);
        }

        public ImageSource iconOK
        {
            get => (ImageSource)GetValue(iconOKImageSourceProperty);
            set => SetValue(iconOKImageSourceProperty, value);
        }
        #endregion - iconError, iconOK --------------------------------------------

        #region - TPotentiometerKalibrierung -------------------------------------
        /// <summary>
        /// Values written to the calibration command item. setzeIndex writes 1 on page 2, and 11
        /// then 12 on page 4. The status handler writes 0 after page 2 and 10 after page 4, and
        /// Window_Closing writes 0 and 10.
        /// </summary>
        protected enum TPotentiometerKalibrierung
        {
            potiKalibStangeAusgefahrenDeaktivieren = 0,
            potiKalibStangeAusgefahrenAktivieren   = 1,
            potiKalibStangeAusgefahrenUebernehmen  = 2,
            potiKalibStangeEingefahrenDeaktivieren = 10,
            potiKalibStangeEingefahrenAktiveren    = 11,
            potiKalibStangeEingefahrenUebernehmen  = 12,

        }
        #endregion - TPotentiometerKalibrierung ----------------------------------

        #region - kommandoTestmodusTriggern ---------------------------------------
        /// <summary>
        /// Item written with KONST_TESTMODUS_TRIGGER. Nothing in this class assigns it, so it has
        /// to be set from outside before page 2 is reached or the window is closed.
        /// </summary>
        public string kommandoTestmodusTriggern { get; set; }
        #endregion - kommandoTestmodusTriggern ------------------------------------

        #region - kommandoPotentiometerKalibrierungStatusLesen --------------------
        /// <summary>
        /// Polled by the timer and read once more by Window_Closing. readAsyncResultEvent matches
        /// this item first, so it must differ from the two end switch items.
        /// </summary>
        public string kommandoPotentiometerKalibrierungStatusLesen { get; set; }
        #endregion - kommandoPotentiometerKalibrierungStatusLesen -----------------

        #region - kommandoPotentiometerKalibrierungStatusSchreiben ----------------
        /// <summary>
        /// Receives the TPotentiometerKalibrierung values as ints.
        /// </summary>
        public string kommandoPotentiometerKalibrierungStatusSchreiben { get; set; }
        #endregion - kommandoPotentiometerKalibrierungStatusSchreiben -------------

        #region - KommandoEndschalterStangeEingefahren ----------------------------
        /// <summary>
        /// Read when Weiter is clicked on page 3, and polled after a not-pressed result; a pressed
        /// read moves the wizard to page 4.
        /// </summary>
        public string KommandoEndschalterStangeEingefahren { get; set; }
        #endregion - KommandoEndschalterStangeEingefahren -------------------------

        #region - kommandoEndschalterStangeAusgefahren ----------------------------
        /// <summary>
        /// Read when Weiter is clicked on page 1, and polled after a not-pressed result; a pressed
        /// read moves the wizard to page 2.
        /// </summary>
        public string kommandoEndschalterStangeAusgefahren { get; set; }
        #endregion - kommandoEndschalterStangeAusgefahren -------------------------
        #endregion - Member -------------------------------------------------------

        #region - Konstruktor -----------------------------------------------------
        /// <summary>
        /// Translates the window, stores the three services, creates the timer without starting it,
        /// and shows page 1. Page 1 sends nothing, so no result can arrive before Window_Loaded
        /// attaches the handlers.
        /// </summary>
        public CDialogPotentiometerkalibrierung3374(IEasyCommunicationAdapter a_CommunicationAdapter, IMessageBoxProvider a_MessageBoxProvider, IApplicationInfo a_ApplicationInfo)
        {
            InitializeComponent();

            // Runs after InitializeComponent, so the controls to translate already exist.
            CTrovisE71LanguageManager.ressourceManager.setLanguage(a_ApplicationInfo.language);
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            m_ctrlPotiKalibButtonSchliessen.Content = CTrovisE71LanguageManager.ressourceManager.getString("strSchliessen");
            
            // Reads Application.Current.MainWindow, so a main window must exist when the dialog is
            // built.
            Icon                      = Application.Current.MainWindow.Icon;
            // Lets bindings reach iconError and iconOK on this window.
            DataContext               = this;

            m_CommunicationAdapter    = a_CommunicationAdapter;
            m_MessageBoxProvider      = a_MessageBoxProvider;
            m_ApplicationInfo         = a_ApplicationInfo;

            // Started only by setzeIndex on pages 2 and 4 and by the end switch handlers after a
            // not-pressed read.
            m_Timer                   = new DispatcherTimer();
            m_Timer.Tick             += m_Timer_Tick;
            m_Timer.Interval          = TimeSpan.FromSeconds(KONST_TIMER_SEKUNDEN);

            // m_Dialog is already seite1; this call sets the page 1 texts and hides the status
            // icons and the error panel.
            setzeIndex(m_Dialog);
        }
        #endregion - Konstruktor --------------------------------------------------

        #region - setzeIndex ------------------------------------------------------
        /// <summary>
        /// Assigns m_Dialog first, which clears any fehler bit, then hides the error panel and sets
        /// which status labels and icons show. Pages 2 and 4 also start a device step and status
        /// polling, while pages 1 and 3 only wait for Weiter. fehler and combined values change
        /// nothing beyond m_Dialog.
        /// </summary>
        protected void setzeIndex(TDialog a_nDialog)
        {
            m_Dialog = a_nDialog;

            switch (a_nDialog)
            {
                case TDialog.seite1:
                    m_ctrlPotiKalibLabelSeitenindex.Content   = "1/4";
                    m_ctrlPotiKalibLabelBeschreibung.Content  = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibHinweis1");
                    m_ctrlPotiKalibStackPanelFehler.Visibility = Visibility.Hidden;
                    
                    // Page 1 shows no completed step.
                    m_ctrlPotiKalibImageStatus1.Visibility     = Visibility.Hidden;
                    m_ctrlPotiKalibImageStatus2.Visibility     = Visibility.Hidden;
                    m_ctrlPotiKalibImageStatus3.Visibility     = Visibility.Hidden;
                    m_ctrlPotiKalibImageStatus4.Visibility     = Visibility.Hidden;
                    
                    m_ctrlPotiKalibButtonWeiter.Visibility     = Visibility.Visible;
                    m_ctrlPotiKalibButtonWeiter.IsEnabled      = true;
                    break;

                case TDialog.seite2:
                    m_ctrlPotiKalibLabelSeitenindex.Content   = "2/4";
                    m_ctrlPotiKalibLabelBeschreibung.Content  = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibHinweis2");
                    m_ctrlPotiKalibStackPanelFehler.Visibility = Visibility.Hidden;

                    m_ctrlPotiKalibLabelStatus1.IsEnabled       = true;

                    m_ctrlPotiKalibImageStatus1.Visibility      = Visibility.Visible;
                    m_ctrlPotiKalibImageStatus2.Visibility      = Visibility.Hidden;
                    m_ctrlPotiKalibImageStatus3.Visibility      = Visibility.Hidden;
                    m_ctrlPotiKalibImageStatus4.Visibility      = Visibility.Hidden;

                    m_ctrlPotiKalibButtonWeiter.Visibility      = Visibility.Visible;
                    // Weiter stays disabled until a status read of kalibrierungOhneFehlerBeendet
                    // enables it.
                    m_ctrlPotiKalibButtonWeiter.IsEnabled       = false;

                    // Sends the trigger, then value 1 (potiKalibStangeAusgefahrenAktivieren). Each
                    // send is counted just before it goes out, so this step adds 2 to the pending
                    // count.
                    m_nAusstehendeKommunikation++;
                    m_CommunicationAdapter.writeAsync(kommandoTestmodusTriggern, KONST_TESTMODUS_TRIGGER);
                    m_nAusstehendeKommunikation++;
                    m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (int)TPotentiometerKalibrierung.potiKalibStangeAusgefahrenAktivieren);
                    // Polls the status every second. A finished status stops the timer and sends
                    // potiKalibStangeAusgefahrenDeaktivieren.
                    m_TimerPruefung = TTimerPruefung.pruefeStatus;
                    m_Timer?.Start();
                    break;

                case TDialog.seite3:
                    m_ctrlPotiKalibLabelSeitenindex.Content   = "3/4";
                    m_ctrlPotiKalibLabelBeschreibung.Content  = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibHinweis3");
                    m_ctrlPotiKalibStackPanelFehler.Visibility = Visibility.Hidden;

                    // Page 3 sends nothing; it shows the first two steps as done and waits for
                    // Weiter, which reads the retracted end switch.
                    m_ctrlPotiKalibLabelStatus1.IsEnabled       = true;
                    m_ctrlPotiKalibLabelStatus2.IsEnabled       = true;

                    m_ctrlPotiKalibImageStatus1.Visibility      = Visibility.Visible;
                    m_ctrlPotiKalibImageStatus2.Visibility      = Visibility.Visible;
                    m_ctrlPotiKalibImageStatus3.Visibility      = Visibility.Hidden;
                    m_ctrlPotiKalibImageStatus4.Visibility      = Visibility.Hidden;
                    
                    m_ctrlPotiKalibButtonWeiter.Visibility      = Visibility.Visible;
                    m_ctrlPotiKalibButtonWeiter.IsEnabled       = true;
                    break;

                case TDialog.seite4:
                    m_ctrlPotiKalibLabelSeitenindex.Content   = "4/4";
                    m_ctrlPotiKalibLabelBeschreibung.Content  = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibHinweis4");
                    m_ctrlPotiKalibStackPanelFehler.Visibility = Visibility.Hidden;

                    m_ctrlPotiKalibLabelStatus1.IsEnabled       = true;
                    m_ctrlPotiKalibLabelStatus2.IsEnabled       = true;

                    m_ctrlPotiKalibImageStatus1.Visibility      = Visibility.Visible;
                    m_ctrlPotiKalibImageStatus2.Visibility      = Visibility.Visible;

                    // The last page hides Weiter; the Weiter handler has no action for seite4
                    // anyway.
                    m_ctrlPotiKalibButtonWeiter.Visibility      = Visibility.Hidden;
                    m_ctrlPotiKalibButtonWeiter.Visibility      = Visibility.Hidden;
                    m_ctrlPotiKalibLabelKlickWeiter.Visibility  = Visibility.Hidden;

                    // Sends the trigger and value 11, starts status polling, then sends value 12
                    // (potiKalibStangeEingefahrenUebernehmen), adding 3 to the pending count.
                    m_nAusstehendeKommunikation++;
                    m_CommunicationAdapter.writeAsync(kommandoTestmodusTriggern, KONST_TESTMODUS_TRIGGER);
                    m_nAusstehendeKommunikation++;
                    m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (int)TPotentiometerKalibrierung.potiKalibStangeEingefahrenAktiveren);
                    m_TimerPruefung = TTimerPruefung.pruefeStatus;
                    m_Timer?.Start();
                    m_nAusstehendeKommunikation++;
                    m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (int)TPotentiometerKalibrierung.potiKalibStangeEingefahrenUebernehmen);
                    break;

                // Pages carrying the fehler bit, and unknown values, leave the controls unchanged.
                case TDialog.fehler:
                case TDialog.seite1 | TDialog.fehler:
                case TDialog.seite2 | TDialog.fehler:
                case TDialog.seite3 | TDialog.fehler:
                case TDialog.seite4 | TDialog.fehler:
                default:
                    break;
            }
        }
        #endregion - setzeIndex ---------------------------------------------------
    
        #region - Fenstersteuerung ------------------------------------------------
        /// <summary>
        /// Hands the window to the adapter as its invoke object and attaches the three result
        /// handlers; Window_Closed undoes each of these.
        /// </summary>
        protected void Window_Loaded(object a_oSender, RoutedEventArgs a_EventArgs)
        {            
            m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;
            m_CommunicationAdapter.readAsyncResultEvent += m_CommunicationAdapter_readAsyncResultEvent;
            m_CommunicationAdapter.writeAsyncResultEvent += m_CommunicationAdapter_writeAsyncResultEvent;
            m_CommunicationAdapter.errorResultEvent     += m_CommunicationAdapter_errorResultEvent;
        }
        /// <summary>
        /// Closing runs in stages, re-entered through the Close() calls in the result handlers and
        /// the timer. The first attempt cancels and sends the trigger plus
        /// potiKalibStangeAusgefahrenDeaktivieren. Later attempts cancel while results are pending,
        /// at most 4 times. Then, unless the status is finished or fehlerKalibrierungNichtAktiv or
        /// an error is flagged, it sends both deactivations and a status read and cancels again. In
        /// every other case the close goes ahead.
        /// </summary>
        protected void Window_Closing(object a_oSender, CancelEventArgs a_EventArgs)
        {
            if (m_bFensterSchliessen == false)
            {
                m_bFensterSchliessen = true;
                a_EventArgs.Cancel   = true;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(kommandoTestmodusTriggern, KONST_TESTMODUS_TRIGGER);
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (int)TPotentiometerKalibrierung.potiKalibStangeAusgefahrenDeaktivieren);
                return;
            }
            else if ((m_nAusstehendeKommunikation > 0) && (m_nSchliessVersuche < 4))
            {
                m_bFensterSchliessen = true;
                a_EventArgs.Cancel   = true;
                m_nSchliessVersuche++;
                return;
            }
            else if ((m_AktuellerStatusDerKalibrierung != TPotentiometerStatus.kalibrierungOhneFehlerBeendet)
                  && (m_AktuellerStatusDerKalibrierung != TPotentiometerStatus.fehlerKalibrierungNichtAktiv)
                  && (m_bKommunikationsfehler == false))
            {
                m_bFensterSchliessen = true;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(kommandoTestmodusTriggern, KONST_TESTMODUS_TRIGGER);
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (int)TPotentiometerKalibrierung.potiKalibStangeAusgefahrenDeaktivieren);
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (int)TPotentiometerKalibrierung.potiKalibStangeEingefahrenDeaktivieren);
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.readAsync(kommandoPotentiometerKalibrierungStatusLesen);
                a_EventArgs.Cancel = true;
                return;
            }
        }
        /// <summary>
        /// Stops and drops the timer and detaches everything Window_Loaded attached, so later
        /// adapter results no longer reach these handlers.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            m_Timer?.Stop();
            m_Timer = null;
            m_CommunicationAdapter.readAsyncResultEvent   -= m_CommunicationAdapter_readAsyncResultEvent;
            m_CommunicationAdapter.writeAsyncResultEvent  -= m_CommunicationAdapter_writeAsyncResultEvent;
            m_CommunicationAdapter.errorResultEvent       -= m_CommunicationAdapter_errorResultEvent;
            m_CommunicationAdapter.invokeObject            = null;
        }
        #endregion - Fenstersteuerung ---------------------------------------------

        #region - Kommunikation   -------------------------------------------------
        /// <summary>
        /// Clears the pending count and flags a communication error. During closing, the Close()
        /// below therefore passes the pending check and skips the deactivation branch, so the
        /// window closes. The error text is then shown, split at its first carriage return.
        /// </summary>
        protected void m_CommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            m_nAusstehendeKommunikation             = 0;
            m_bKommunikationsfehler                 = true;
            if (m_bFensterSchliessen == true)
            {
                Close();
            }

            // Example: for Timeout\r\nDetails the main message is Timeout and the info text is
            // \r\nDetails, which keeps the carriage return. Without \r the whole text is the main
            // message and the info text is empty.
            int nIndex = a_EventArgs.error.IndexOf("\r", 0);
            if (nIndex == -1)
            {
                m_MessageBoxProvider.Show(a_EventArgs.error, "", CTrovisE71LanguageManager.ressourceManager.getString("strMessageBoxFehlerTitel"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            }
            else
            {
                string sHauptmeldung = a_EventArgs.error.Substring(0, nIndex);
                string sInfotext     = a_EventArgs.error.Substring(nIndex, a_EventArgs.error.Length - nIndex);
                m_MessageBoxProvider.Show(sHauptmeldung, sInfotext, CTrovisE71LanguageManager.ressourceManager.getString("strMessageBoxFehlerTitel"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Each write result lowers the pending count, clears the error flag and, once closing has
        /// started, retries Close() so Window_Closing can re-check.
        /// </summary>
        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            m_nAusstehendeKommunikation--;
            m_bKommunikationsfehler = false;

            if (m_bFensterSchliessen == true)
            {
                Close();
            }
        }

        /// <summary>
        /// Routes by item name. Status results are stored and acted on; end switch results either
        /// advance the page or start polling that switch. Each branch retries Close() first, and
        /// the rest of the branch still runs afterwards.
        /// </summary>
        protected void m_CommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_nAusstehendeKommunikation--;
            m_bKommunikationsfehler = false;

            if (a_ReadEventArgs.item == kommandoPotentiometerKalibrierungStatusLesen)
            {
                // Stored before the closing check, so Window_Closing decides on the value just
                // read.
                m_AktuellerStatusDerKalibrierung = (TPotentiometerStatus)a_ReadEventArgs.intValue;

                if (m_bFensterSchliessen == true)
                {
                    Close();
                }

                switch (a_ReadEventArgs.intValue)
                {
                    // Calibration still running: the timer keeps polling.
                    case (int)TPotentiometerStatus.kalibrierungAktiv:
                        break;

                    // Finished: polling stops and Weiter is enabled. On page 2, step 2 is shown as
                    // done and potiKalibStangeAusgefahrenDeaktivieren is sent. On page 4, steps 3
                    // and 4 are shown and potiKalibStangeEingefahrenDeaktivieren is sent. Other
                    // page values, including those with the fehler bit, get only the stop and the
                    // enabling.
                    case (int)TPotentiometerStatus.kalibrierungOhneFehlerBeendet:
                        m_Timer?.Stop();
                        m_ctrlPotiKalibButtonWeiter.IsEnabled       = true;

                        switch (m_Dialog)
                        {
                            case TDialog.seite2:
                                m_ctrlPotiKalibLabelStatus2.IsEnabled       = true;
                                m_ctrlPotiKalibImageStatus2.Visibility      = Visibility.Visible;
                                m_nAusstehendeKommunikation++;
                                m_CommunicationAdapter.writeAsync(kommandoTestmodusTriggern, KONST_TESTMODUS_TRIGGER);
                                m_nAusstehendeKommunikation++;
                                m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (int)TPotentiometerKalibrierung.potiKalibStangeAusgefahrenDeaktivieren);
                                break;

                            case TDialog.seite4:
                                m_ctrlPotiKalibLabelStatus3.IsEnabled       = true;
                                m_ctrlPotiKalibLabelStatus4.IsEnabled       = true;
                                m_ctrlPotiKalibImageStatus3.Visibility      = Visibility.Visible;
                                m_ctrlPotiKalibImageStatus4.Visibility      = Visibility.Visible;
                                m_nAusstehendeKommunikation++;
                                m_CommunicationAdapter.writeAsync(kommandoTestmodusTriggern, KONST_TESTMODUS_TRIGGER);
                                m_nAusstehendeKommunikation++;
                                m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (int)TPotentiometerKalibrierung.potiKalibStangeEingefahrenDeaktivieren);
                                break;
                            case TDialog.seite1:
                            case TDialog.seite3:
                            case TDialog.fehler:
                            default:
                                break;
                        }
                        break;

                    // Each error code sets the fehler bit, shows its own translated text in the
                    // error panel and disables Weiter. The timer is not stopped here, so status
                    // reads continue every second while no communication error is flagged.
                    case (int)TPotentiometerStatus.fehlerKalibrierungNichtAktiv:
                        m_Dialog |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibLabelFehler.Content = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerKalibrierungInaktiv");
                        m_ctrlPotiKalibStackPanelFehler.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled = false;
                        break;

                    case (int)TPotentiometerStatus.fehlerEndschalterStangeEinNichtAktiv:
                        m_Dialog |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibLabelFehler.Content = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerEndschalterStangeEin");
                        m_ctrlPotiKalibStackPanelFehler.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled = false;
                        break;

                    case (int)TPotentiometerStatus.fehlerEndschalterStangeAusNichtAktiv:
                        m_Dialog |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibLabelFehler.Content = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerEndschalterStangeAus");
                        m_ctrlPotiKalibStackPanelFehler.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled = false;
                        break;

                    case (int)TPotentiometerStatus.fehlerBeideEndschalterAktiv:
                        m_Dialog |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibLabelFehler.Content = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerEndschalterBeide");
                        m_ctrlPotiKalibStackPanelFehler.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled = false;
                        break;

                    case (int)TPotentiometerStatus.fehlerEEPROM:
                        m_Dialog |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibLabelFehler.Content = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerEEPROM");
                        m_ctrlPotiKalibStackPanelFehler.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled = false;
                        break;

                    case (int)TPotentiometerStatus.fehlerZahnradOderGetriebe:
                        m_Dialog |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibLabelFehler.Content = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerGetriebe");
                        m_ctrlPotiKalibStackPanelFehler.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled = false;
                        break;

                    case (int)TPotentiometerStatus.fehlerKalibrierwertFehlt:
                        m_Dialog |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibLabelFehler.Content = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerWertFehlt");
                        m_ctrlPotiKalibStackPanelFehler.Visibility = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled = false;
                        break;

                    // Codes outside 0 to 8 change only m_AktuellerStatusDerKalibrierung.
                    default:
                        break;
                }

            }
            else if (a_ReadEventArgs.item == kommandoEndschalterStangeAusgefahren)
            {
                if (m_bFensterSchliessen == true)
                {
                    Close();
                }

                // Stops any switch polling. A pressed switch goes to page 2, which restarts the
                // timer for status polling. Any other value shows the extended-switch error and
                // polls this switch every second until it reads pressed; setzeIndex then clears
                // the fehler bit and hides the panel.
                m_Timer?.Stop();
                if (a_ReadEventArgs.intValue == KONST_ENDSCHALTER_GEDRUECKT)
                {
                    setzeIndex(TDialog.seite2);
                }
                else
                {
                    m_Dialog                                    |= TDialog.fehler;
                    m_ctrlPotiKalibLabelFehler.Content          =  CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerEndschalterStangeAus");
                    m_ctrlPotiKalibStackPanelFehler.Visibility  =  Visibility.Visible;
                    m_ctrlPotiKalibButtonWeiter.IsEnabled       =  false;
                    m_TimerPruefung                             =  TTimerPruefung.pruefeStangeAusgefahren;
                    m_Timer?.Start();
                }
            }
            else if (a_ReadEventArgs.item == KommandoEndschalterStangeEingefahren)
            {
                if (m_bFensterSchliessen == true)
                {
                    Close();
                }

                // Same pattern for the retracted rod: pressed leads to page 4, otherwise this
                // switch is polled with its own error text shown.
                m_Timer?.Stop();      
                if (a_ReadEventArgs.intValue == KONST_ENDSCHALTER_GEDRUECKT)
                {
                    setzeIndex(TDialog.seite4);
                }
                else
                {
                    m_Dialog                                    |= TDialog.fehler;
                    m_ctrlPotiKalibLabelFehler.Content          =  CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerEndschalterStangeEin");
                    m_ctrlPotiKalibStackPanelFehler.Visibility  =  Visibility.Visible;
                    m_ctrlPotiKalibButtonWeiter.IsEnabled       =  false;
                    m_TimerPruefung                             =  TTimerPruefung.pruefeStangeEingefahren;
                    m_Timer?.Start();
                }
            }
        }
        #endregion - Kommunikation ------------------------------------------------

        #region - Timer -----------------------------------------------------------
        /// <summary>
        /// Retries Close() while closing. Then, unless an error is flagged, it sends the single
        /// read chosen by m_TimerPruefung and counts it as pending.
        /// </summary>
        protected void m_Timer_Tick(object sender, EventArgs e)
        {
            if (m_bFensterSchliessen == true)
            {
                Close();
            }

            if (m_bKommunikationsfehler == false)
            {
                if (m_TimerPruefung == TTimerPruefung.pruefeStatus)
                {
                    m_nAusstehendeKommunikation++;
                    m_CommunicationAdapter.readAsync(kommandoPotentiometerKalibrierungStatusLesen);
                }
                if (m_TimerPruefung == TTimerPruefung.pruefeStangeAusgefahren)
                {
                    m_nAusstehendeKommunikation++;
                    m_CommunicationAdapter.readAsync(kommandoEndschalterStangeAusgefahren);
                }
                if (m_TimerPruefung == TTimerPruefung.pruefeStangeEingefahren)
                {
                    m_nAusstehendeKommunikation++;
                    m_CommunicationAdapter.readAsync(KommandoEndschalterStangeEingefahren);
                }
            }
        }
        #endregion - Timer --------------------------------------------------------

        #region - Buttons ---------------------------------------------------------
        /// <summary>
        /// Acts on plain pages only. Pages 1 and 3 read the extended or retracted end switch,
        /// leaving the page change to readAsyncResultEvent; page 2 moves straight to page 3. Page 4
        /// and any value with the fehler bit do nothing.
        /// </summary>
        protected void m_ctrlPotiKalibButtonWeiter_Click(object a_oSender, RoutedEventArgs a_EventArgs)
        {
            switch (m_Dialog)
            {
                case TDialog.seite1:
                    m_nAusstehendeKommunikation++;
                    m_CommunicationAdapter.readAsync(kommandoEndschalterStangeAusgefahren);
                    break;

                case TDialog.seite2:
                    setzeIndex(TDialog.seite3);
                    break;

                case TDialog.seite3:
                    m_nAusstehendeKommunikation++;
                    m_CommunicationAdapter.readAsync(KommandoEndschalterStangeEingefahren);
                    break;

                case TDialog.fehler:
                case TDialog.seite1 | TDialog.seite2:
                case TDialog.seite2 | TDialog.fehler:
                case TDialog.seite1 | TDialog.fehler:
                case TDialog.seite3 | TDialog.fehler:
                case TDialog.seite4 | TDialog.fehler:
                case TDialog.seite3 | TDialog.seite4:
                case TDialog.seite4:
                default:
                    break;
            }
        }

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog, so this goes through the
        /// same Window_Closing stages as any other close.
        /// </summary>
        protected void m_ctrlPotiKalibButtonSchliessen_Click(object a_oSender, RoutedEventArgs a_EventArgs)
        {
            DialogResult = true;
        }
        #endregion - Buttons ------------------------------------------------------
    }
}
