/*
 * Runs a travel-time measurement on a connected device through an asynchronous communication
 * adapter, and lets the user take over the measured value. Start writes the trigger and start
 * items. The result of the start write launches repeated reads of the status item, and each read
 * result either asks again or ends the run with a value or an error. A one-second timer animates
 * the status text and re-sends the trigger every eight ticks. A counter of pending requests is
 * raised before each async call and lowered in each result handler, and it holds off closing the
 * window until the replies are in.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;
using System.Threading;
using System.Windows.Threading;


namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaction logic for CTravelTimeDlg.xaml
    /// </summary>
    public partial class CTravelTimeDlg : Window
    {
        #region constants

        /// <summary>
        /// Values written to the trigger item: Start and each timer re-trigger send 1, while Cancel
        /// and the error handler send 0.
        /// </summary>
        protected const int     TRIGGER_ON                      = 1;
        protected const int     TRIGGER_OFF                     = 0;

        #endregion


        #region members

        /// <summary>
        /// Ticks counted by m_Timer_Tick since the last re-trigger; it goes back to 0 when it
        /// reaches 8.
        /// </summary>
        protected int                                   m_nSeconds;
        /// <summary>
        /// Carries every read and write of the dialog; its events are subscribed in Window_Loaded,
        /// and it is disposed in Window_Closing, so the dialog takes it over and it cannot be
        /// reused after closing.
        /// </summary>
        protected IEasyCommunicationAdapter             m_communication;
        protected IMessageBoxProvider                   m_MessageBoxProvider;
        protected System.Windows.Threading.DispatcherTimer m_Timer;
        /// <summary>
        /// Set by Cancel so that the next read result is dropped and no further status read is
        /// issued; that read result clears it again.
        /// </summary>
        protected bool                                  m_bCancelPressed;
        /// <summary>
        /// Becomes the DialogResult on Close: true after Take, false after an error.
        /// </summary>
        protected bool                                  m_bReturnCode;
        /// <summary>
        /// True while a run is in progress; the timer shows the spinner only while this is set and
        /// no value has arrived yet.
        /// </summary>
        protected bool                                  m_bShowProgress;
        /// <summary>
        /// Number of async reads and writes whose result has not come back; Window_Closing defers
        /// closing while it is above 0, and the error handler resets it to 0.
        /// </summary>
        protected int                                   m_nAusstehendeKommunikation;
        /// <summary>
        /// Set when a close was deferred; the result and error handlers then close the window once
        /// nothing is pending.
        /// </summary>
        protected bool                                  m_bFensterSchliessen;
        protected IApplicationInfo                      m_ApplicationInfo;
        /// <summary>
        /// Set once a finished status reading arrives; it stops further status reads and keeps the
        /// timer from overwriting the shown value.
        /// </summary>
        protected bool                                  m_bValueVerified;

        #endregion


        #region properties

        /// <summary>
        /// Item names handed to the adapter, which the caller must set before Start; the result
        /// handlers compare each incoming item name against commandStart, commandAdopt and
        /// commandStatus to route the reply.
        /// </summary>
        public string                   commandTrigger          { get; set; }
        public string                   commandStart            { get; set; }
        public string                   commandStatus           { get; set; }
        public string                   commandAdopt            { get; set; }

        /// <summary>
        /// Dependency properties, so changes notify WPF bindings on this window, which is its own
        /// DataContext; only Start is enabled by default.
        /// </summary>
        public static                   DependencyProperty isStartButtonEnabledProperty     = DependencyProperty.Register("isStartButtonEnabled",   typeof(Boolean), typeof(CTravelTimeDlg), new FrameworkPropertyMetadata(
        /* default value */                                                                                                                             true
                                                                                                                                                    ));
        public bool                     isStartButtonEnabled
        {
            get
            {
                return (bool) GetValue(isStartButtonEnabledProperty);
            }
            set
            {
                SetValue(isStartButtonEnabledProperty, value);
            }
        }

        public static                   DependencyProperty isCancelButtonEnabledProperty    = DependencyProperty.Register("isCancelButtonEnabled",   typeof(Boolean), typeof(CTravelTimeDlg), new FrameworkPropertyMetadata(
        /* default value */                                                                                                                             false
                                                                                                                                                    ));
        public bool                     isCancelButtonEnabled
        {
            get
            {
                return (bool) GetValue(isCancelButtonEnabledProperty);
            }
            set
            {
                SetValue(isCancelButtonEnabledProperty, value);
            }
        }

        public static                   DependencyProperty isTakeButtonEnabledProperty      = DependencyProperty.Register("isTakeButtonEnabled",   typeof(Boolean), typeof(CTravelTimeDlg), new FrameworkPropertyMetadata(
        /* default value */                                                                                                                             false
                                                                                                                                                    ));
        public bool                     isTakeButtonEnabled
        {
            get
            {
                return (bool) GetValue(isTakeButtonEnabledProperty);
            }
            set
            {
                SetValue(isTakeButtonEnabledProperty, value);
            }
        }

        /// <summary>
        /// Readout text: "---" when idle or cancelled, a spinner character while waiting, "?" after
        /// an error or while no progress is shown, otherwise the measured value.
        /// </summary>
        public static                   DependencyProperty statusProperty                   = DependencyProperty.Register("status", typeof(System.String), typeof(CTravelTimeDlg), new FrameworkPropertyMetadata(
        /* default value */                                                                                                                             "---" 
                                                                                                                                                    ));
        public string                   status 
        {
            get
            {
                return (string) GetValue(statusProperty);
            }
            set
            {
                SetValue(statusProperty, value);
            }
        }

        public static                   DependencyProperty infoProperty                     = DependencyProperty.Register("info", typeof(string), typeof(CTravelTimeDlg), new FrameworkPropertyMetadata(
        /* default value */                                                                                                                             ""
                                                                                                                                                    ));
        public string                   info
        {
            get
            {
                return (string) GetValue(infoProperty);
            }
            set
            {
                SetValue(infoProperty, value);
            }
        }


        /// <summary>
        /// When this is set to Hidden, a finished reading is shown as the raw number instead of
        /// divided by ten.
        /// </summary>
        public static                   DependencyProperty takeButtonVisibilityProperty     = DependencyProperty.Register("takeButtonVisibility", typeof(Visibility), typeof(CTravelTimeDlg), new FrameworkPropertyMetadata(
        /* default value */                                                                                                                             Visibility.Visible 
                                                                                                                                                    ));
        public System.Windows.Visibility takeButtonVisibility
        {
            get
            {
                return (Visibility) GetValue(takeButtonVisibilityProperty);
            }
            set
            {
                SetValue(takeButtonVisibilityProperty, value);
            }
        }

        #endregion


        #region methods

        /// <summary>
        /// Event handlers on the adapter are attached later, in Window_Loaded, not here.
        /// </summary>
        public CTravelTimeDlg (
            IEasyCommunicationAdapter                   a_communication,
            IMessageBoxProvider                         a_MessageBoxProvider,
            IApplicationInfo                            a_appInfo)
            : base()
        {
            InitializeComponent();
            // Borrows the main window's icon, so Application.Current.MainWindow must exist when
            // the dialog is created.
            this.Icon                                       = Application.Current.MainWindow.Icon;
            // The window is its own binding source, so bindings resolve to the dependency
            // properties declared above.
            this.DataContext                                = this;

            m_communication                                 = a_communication;
            m_MessageBoxProvider                            = a_MessageBoxProvider;

            m_ApplicationInfo                               = a_appInfo;
            this.isStartButtonEnabled                         = true;
            this.isCancelButtonEnabled                        = false;

            // One-second ticks drive the spinner and the eight-tick re-trigger; a DispatcherTimer
            // ticks on the UI thread, the same thread the result handlers are routed to.
            m_Timer                                         = new System.Windows.Threading.DispatcherTimer();
            m_Timer.Tick                                    += m_Timer_Tick;
            m_Timer.Interval                                = new TimeSpan(0, 0, 1);
        }

        protected void translateWindow() 
        {
            // The resource manager is static and shared, so the language is set before every
            // translation.
            CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            info                                                = CTrovisE71LanguageManager.ressourceManager.getString("strLaufzeitVorgangDauert");

            m_ctrlTextBlockSeconds.Text                         = CTrovisE71LanguageManager.ressourceManager.getString("strSekunden");
        }

        // button triggered
        protected void        m_ctrlButtonStart_Click(object sender, RoutedEventArgs e)
        {
            // Only Cancel stays usable while a run is in progress.
            isStartButtonEnabled                                = false;
            isTakeButtonEnabled                                 = false;
            isCancelButtonEnabled                               = true;

            info                                                = info = CTrovisE71LanguageManager.ressourceManager.getString("strLaufzeitVorgangDauert");

            // trigger on command
            m_nAusstehendeKommunikation++;
            // Each async call is preceded by a counter increment, which the matching result
            // handler undoes.
            m_communication.writeAsync(commandTrigger, TRIGGER_ON);

            // start command
            m_nAusstehendeKommunikation++;
            // The result of this write starts the first status read in the write-result handler.
            m_communication.writeAsync(commandStart, 1);

            m_bShowProgress                                     = true;
            m_bCancelPressed                                    = false;
            // Clearing these flags lets the read loop and the spinner run again after an earlier
            // cancel or result.
            m_bValueVerified                                    = false;

            // The timer is not stopped when a value arrives, so it keeps re-sending the trigger
            // every eight ticks until Cancel, an error or closing.
            m_Timer.Start();
        }

        // button triggered
        protected void        m_ctrlButtonTake_Click(object sender, RoutedEventArgs e)
        {
            // Take works once per finished reading and then returns the dialog to its idle button
            // state.
            isStartButtonEnabled                                = true;
            isTakeButtonEnabled                                 = false;
            isCancelButtonEnabled                               = false;

            m_nAusstehendeKommunikation++;
            // Writes the current text of the status text box to the adopt item; the write-result
            // handler then shows the taken-over message.
            m_communication.writeAsync(commandAdopt, m_ctrlTextBoxStatus.Text);

            // Only a Take makes Close report true.
            m_bReturnCode                                       = true;
        }
        
        // button triggered
        protected void        m_ctrlButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            isStartButtonEnabled                                = true;
            isTakeButtonEnabled                                 = false;
            isCancelButtonEnabled                               = false;

            status                                              = "---";
            info                                                = info = CTrovisE71LanguageManager.ressourceManager.getString("strLaufzeitVorgangDauert");

            // trigger off command
            m_nAusstehendeKommunikation++;
            // Reads already in flight still return; m_bCancelPressed makes the next of them end
            // the polling loop.
            m_communication.writeAsync(commandTrigger, TRIGGER_OFF);

            m_bShowProgress                                     = false;
            m_bCancelPressed                                    = true;

            // Stopping the timer also stops the eight-tick re-trigger.
            m_Timer.Stop();
        }

        // button triggered
        protected void        m_ctrlButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog; this passes through
            // Window_Closing and may be deferred there.
            base.DialogResult                                   = m_bReturnCode;
        }

        // mIO asynchronous error
        protected void        m_communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            // All pending requests are treated as settled, so a deferred close goes ahead at once
            // below.
            m_nAusstehendeKommunikation                 = 0;

            if (m_bFensterSchliessen)
            {
                this.Close();
                return;
            }

            // Splits at the first carriage return. For example, "Timeout\r\nPort 3" gives
            // "Timeout" as the message and "\r\nPort 3", break included, as the detail; text
            // without a carriage return is shown whole with an empty detail.
            int index                                                   = a_EventArgs.error.IndexOf("\r", 0);

            if (index == -1)
            {
                m_MessageBoxProvider.Show(
                    a_EventArgs.error,
                    "",
                    CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxButtons.OK,
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxIcon.Error,
                    ProviderMessageBoxDefaultButton.Button1
                );
            }
            else
            {
                string                          message         = a_EventArgs.error.Substring(0, index);
                string                          detail          = a_EventArgs.error.Substring(index, (a_EventArgs.error.Length) - index);

                m_MessageBoxProvider.Show(
                    message,
                    detail,
                    CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxButtons.OK,
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxIcon.Error,
                    ProviderMessageBoxDefaultButton.Button1
                );
            }

            // Returns the buttons to idle; Take stays disabled because no valid reading exists.
            isStartButtonEnabled                                            = true;
            isCancelButtonEnabled                                           = false;
            isTakeButtonEnabled                                             = false;

            info                                                = CTrovisE71LanguageManager.ressourceManager.getString("strFehler");
            status                                              = "?";

            // trigger off command
            m_nAusstehendeKommunikation++;
            // After the reset above, this write leaves the counter at 1.
            m_communication.writeAsync(commandTrigger, TRIGGER_OFF);
            
            m_bShowProgress                                     = false;

            // An error cancels any earlier Take, so Close now reports false.
            m_bReturnCode                                       = false;

            m_Timer.Stop ();
        }

        // mIO asynchronous write return argument
        // wertet das Ergebnis asynchron ausgelöster Schreibaufträge aus
        protected void        m_communication_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            // Decrementing first keeps the count right for the deferred-close check.
            m_nAusstehendeKommunikation--;

            if (m_bFensterSchliessen)
            {
                //bei Bedarf erst dann schließen, wenn keine Kommunikation ausstehend ist

                if (m_nAusstehendeKommunikation <= 0)
                {
                    this.Close();
                    return;
                }
            }

            // Only the start write leads on to reading; trigger and adopt writes end here.
            if (a_EventArgs.item == this.commandStart)
            {
                // read value command
                m_nAusstehendeKommunikation++;
                m_communication.readAsync(this.commandStatus);
            }

            if (a_EventArgs.item == this.commandAdopt)
            {
                // Confirms to the user that the adopt write has come back.
                info                                            = CTrovisE71LanguageManager.ressourceManager.getString("strLaufzeitUebernommen");
            }
        }

        // mIO asynchronous read return argument
        // wertet das Ergebnis asynchron ausgelöster Leseaufträge aus
        protected void        m_communication_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            // Mirrors the write handler: one fewer request pending, then close if a close was
            // deferred and nothing is left.
            m_nAusstehendeKommunikation--;

            if (m_bFensterSchliessen)
            {
                //bei Bedarf erst dann schließen, wenn keine Kommunikation ausstehend ist

                if (m_nAusstehendeKommunikation <= 0)
                {
                    this.Close();
                    return;
                }
            }

            //wenn "Cancel" gedrückt wurde braucht nichts mehr ausgewertet werden, sondern dann wird aufgehört zu lesen
            if (m_bCancelPressed)
            {
                m_bCancelPressed                                = false;
                // Returning without a new read ends the polling loop.
                return;
            }

            // Stays true unless the device reports failure; together with m_bValueVerified it
            // decides whether to poll again.
            bool                            bWeiterlesen        = true;

            //auswerten, was gerade für ein Wert kommunikation erfolgt ist

            // Travel-time measurement status
            if (a_ReadEventArgs.item == commandStatus)
            {

                // Codes: 0 inactive, 65534 running, 65535 failed, any other value a finished
                // reading; values above 65535 match neither branch, so polling continues.
                switch (a_ReadEventArgs.intValue)
                {

                    // measurement function is inactive
                    case 0:
                        bWeiterlesen = true;
                        break;

                    // Status: "running"
                    case 65534:
                        break;

                    // measurement was completed
                    default:
                        // 65534 has its own case and 65535 fails this test, so this covers 1 to
                        // 65533 and negative values.
                        if (a_ReadEventArgs.intValue < 65534)
                        {
                            this.isCancelButtonEnabled                  = false;
                            this.isStartButtonEnabled                   = true;
                            this.isTakeButtonEnabled                    = true;

                            m_bShowProgress                             = false;

                            // A reading whose text is a single character leaves the status
                            // unchanged but still counts as verified.
                            if (a_ReadEventArgs.Value.Length > 1)
                            {
                                // The device value is in tenths: 123 becomes 12.3, formatted with
                                // the current culture.
                                string status                           = (a_ReadEventArgs.doubleValue / 10).ToString("F1");

                                if (takeButtonVisibility == System.Windows.Visibility.Hidden)
                                {
                                    status                              = a_ReadEventArgs.doubleValue.ToString();
                                }
                                
                                this.status                             = status;
                            }
                            
                            m_bValueVerified                            = true;
                        }
                        // measurement failed
                        if (a_ReadEventArgs.intValue == 65535)
                        {
                            // A failure leaves Take disabled and ends polling through
                            // bWeiterlesen.
                            this.isCancelButtonEnabled                  = false;
                            this.isStartButtonEnabled                   = true;

                            m_bShowProgress                             = false;

                            info                                        = CTrovisE71LanguageManager.ressourceManager.getString("strFehler");
                            
                            bWeiterlesen                                = false;
                        }
                        break;
                }

                // There is no delay between reads; each reply immediately requests the next.
                if (bWeiterlesen && !m_bValueVerified)
                {
                    //solange read weitermachen, bis ein richtiger Wert gekommen ist (Error oder neuer Messwert)
                    m_nAusstehendeKommunikation++;
                    m_communication.readAsync(commandStatus);
                }
            }
        }
       

        /// <summary>
        /// Subscriptions made here are undone in Window_Closing.
        /// </summary>
        protected void        Window_Loaded(object a_oSender, RoutedEventArgs a_RoutedEventArgs)
        {
            translateWindow();

            // Ergebnisse der Kommunikation werden im Thread des Fensters ausgewertet
            m_communication.invokeObject                        = (CWPFInvokeWrapper)this;

            // Event zum Einlesen eines Wertes
            m_communication.readAsyncResultEvent                += m_communication_readAsyncResultEvent;

            // Event zum Schreiben eines Wertes
            m_communication.writeAsyncResultEvent               += m_communication_writeAsyncResultEvent;

            // Event für Fehler
            m_communication.errorResultEvent                    += m_communication_errorResultEvent;
        }

        /// <summary>
        /// Closing is deferred while requests are pending; the next result or error then calls
        /// Close again, which comes back here.
        /// </summary>
        protected void        Window_Closing(object a_oSender, System.ComponentModel.CancelEventArgs a_CancelEventArgs)
        {
            //noch ausstehende Kommunikation vorhanden ==> Fenster nicht schließen, sondern auf Beantwortung warten
            if (m_nAusstehendeKommunikation > 0)
            {
                m_bFensterSchliessen                                = true;
                a_CancelEventArgs.Cancel                            = true;
                return;
            }

            // Cleanup runs only when nothing is pending, so no handler fires after the adapter is
            // disposed.
            m_Timer.Stop();

            m_communication.readAsyncResultEvent                    -= m_communication_readAsyncResultEvent;
            m_communication.writeAsyncResultEvent                   -= m_communication_writeAsyncResultEvent;
            m_communication.errorResultEvent                        -= m_communication_errorResultEvent;
            // The adapter is disposed on the next line, so the dialog's owner must not use it
            // after closing.
            m_communication.invokeObject                            = null;
            ((IDisposable)m_communication)                          .Dispose();
        }

        protected void        m_Timer_Tick(object a_oSender, EventArgs a_EventArgs)
        {
            // Eight ticks of one second each.
            const int               MAX_LAUFZEIT                    = 8;

            //Zeit erhöhren
            m_nSeconds                                              = m_nSeconds + 1;

            //nichts abzulesen, aber auch ohne Fehler ==> Versuch, Lauf abzubrechen, erscheint statusmäßig im Rotieren
            if (m_bShowProgress && !m_bValueVerified)
            {
                // Wert rotieren lassen von 0/4 ... 3/4
                switch ((m_nSeconds % 4))
                {
                    // Example: tick 5 gives 5 % 4 = 1 and shows "/ "; tick 8 shows "| ", then the
                    // reset below restarts the count at 1.
                    case 0:
                        status                                          = "| ";
                        break;
                    case 1:
                        status                                          = "/ ";
                        break;
                    case 2:
                        status                                          = "- ";
                        break;
                    case 3:
                        status                                          = "\\ ";
                        break;
                }
            }
            else if (!m_bValueVerified)
            {
                //sonst Messung laufen lassen und Status von TROVIT anzeigen
                status                                                = "?";
            }

            // nach 8s wird TROVIT erneut getriggert
            if (m_nSeconds >= MAX_LAUFZEIT)
            {
                m_nAusstehendeKommunikation                         ++;
                // The trigger is re-sent even after a value was verified, for as long as the timer
                // runs.
                m_communication.writeAsync(commandTrigger, TRIGGER_ON);

                // Resetting to 0 also restarts the spinner phase.
                m_nSeconds                                          = 0;  //so ist man auf jeden Fall bei 0 Sekunden, wenn wirklich wieder ein Lesevorgang gestartet wird - sonst immer eine kleine Verzögerung nötig
            }
        }

        #endregion
    }

}
