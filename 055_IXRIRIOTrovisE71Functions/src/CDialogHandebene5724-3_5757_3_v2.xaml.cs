/*
 * Runs a dialog window that operates a device's manual level through an asynchronous communication
 * adapter. Toggle buttons enable the manual level, move the actuator stem in, out or to a
 * normalized position, and switch an output, while read results update the shown travel, the
 * status and the normalized value. Every request raises m_nAusstehendeKommunikation, and the read,
 * write and error result handlers lower it or reset it, while two pending-command lists keep
 * periodic requests from being queued twice. A 1 s timer polls the computed travel from load until
 * closing, and a 500 ms timer runs only while the manual level is on; it resends the trigger every
 * 5 s and pushes edited normalized values every second. The caller must assign the command strings
 * and icons before the window loads, and closing waits until outstanding requests have answered.
 */
namespace IXRIRIO.TrovisE71Functions
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Threading;
    using IXRIRIO.TV4Interfaces;
    using IXRIRIO.PureBaseTools;
    using IXRIRIO.CoreObjects;
    using System.Collections.Generic;
    using IXRIRIO.CommonWPFControls;

    /// <summary>
    /// Dialog für Handebene (Gerät 5724-3/5757-3 v2.0):
    /// 
    /// Das Erweiterungsmodul hat folgende Funktionalitäten:
    /// 
    /// 1. Schalter als Signalisierungsausgang
    /// 2. Normierte Stellungsmeldung
    /// 3. Handbedienung (Hub und Stern)
    /// 
    /// </summary>
    public partial class CDialogHandebene5724_3_5757_3_v2 : System.Windows.Window
    {
        /// <summary>
        /// Counter value in ms at which checkTriggerCommand rewrites the trigger, after which
        /// m_Timer_Tick resets m_nMilliseconds; with 500 ms ticks that is every tenth tick.
        /// </summary>
        protected const int TRIGGER_INTERVAL                                = 5000;
        /// <summary>
        /// Interval of m_Timer, which runs only while the manual level is on; it is also the step
        /// each tick adds to both millisecond counters.
        /// </summary>
        protected const int TIMER_DURATION                                  = 500;
        /// <summary>
        /// Interval of m_GeraetewerteTimer for polling the computed travel; m_Timer_Tick also uses
        /// it as a modulus, so nominal-value writes are checked on every second 500 ms tick.
        /// </summary>
        protected const int GERAETEWERTE_TIMER_DURATION                     = 1000;

        /// <summary>
        /// Written with the trigger, release and switching-output commands; OFF and NOTHING share
        /// the value 0.
        /// </summary>
        protected const int ON                                              = 1;
        protected const int OFF                                             = 0;
        protected const int NOTHING                                         = 0;
        /// <summary>
        /// Values written with commandStangenbewegungAusgeben by the retract, extend and
        /// normalized-position buttons; NOTHING is written whenever one of these buttons is
        /// switched off.
        /// </summary>
        protected const int STEM_RETRACT                                    = 1;
        protected const int STEM_EXTEND                                     = 2;
        protected const int STEM_NORMINAL                                   = 4;

        /// <summary>
        /// These sentinel strings are matched by exact string equality in the read-result switch,
        /// so a reply spelled differently, such as "3000.0", does not match and is formatted as a
        /// number.
        /// </summary>
        protected const string TV_SENSORBRUCH                               = "3000";           // Bei diesem Wert am Gerät wird rely_E("Sensorbruch") ausgegeben
        protected const string TV_SENSORBRUCH_FLOAT                         = "300.0";          // ... wir erhalten aber als positiven Rückgabewert "300.0"
        protected const string TV_SENSORWERT_NICHT_ERFASST                  = "3001";           //  dieser Wert wird von der Ventilsteuerung zurückgeliefert, falls der Messwert nicht mehr als gültig angenommen werden kann
        protected const string TV_SENSORWERT_NICHT_ERFASST_FLOAT            = "300.1";          //  wird auch oft als float "300.1" zurückgeliefert
        protected const string TV_UNDEFINIERT                               = "3002";           // Wert für Gerät unbekannt
        protected const string TV_UNDEFINIERT_FLOAT                         = "300.2";          // Wert für Gerät unbekannt


        /// <summary>
        /// Passed to formatString for the travel display, so a reply of "45.67" is shown as "45.6".
        /// </summary>
        protected const int LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES          = 1;
        /// <summary>
        /// Compared with &gt;, so with 500 ms ticks a status of "0" is first honoured at 2500 ms,
        /// on the fifth tick after activation.
        /// </summary>
        protected const int REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG  = 2000; // TrovisView erwartet eine geraume Zeit nach dem Aktivieren der Handbedienung bevor dann Bit=0 zurückkommen darf

        /// <summary>
        /// Both timers are created in the constructor; buttonEnableManualLevel_Click starts and
        /// stops m_Timer, and m_GeraetewerteTimer runs from Window_Loaded until Window_Closing.
        /// </summary>
        protected System.Windows.Threading.DispatcherTimer m_Timer;
        protected System.Windows.Threading.DispatcherTimer m_GeraetewerteTimer;

        /// <summary>
        /// Text shown for the computed actuator travel; "100" holds only until the first read
        /// result replaces it with a formatted number, "---" or "?".
        /// </summary>
        public static DependencyProperty valueActuatorTravelProperty = DependencyProperty.Register(
            "valueActuatorTravel",
            typeof(string),
            typeof(CDialogHandebene5724_3_5757_3_v2),
            new FrameworkPropertyMetadata("100"));

        public string valueActuatorTravel
        {
            get
            {
                return (string)GetValue(valueActuatorTravelProperty);
            }

            set
            {
                SetValue(valueActuatorTravelProperty, value);
            }
        }

        // Die Steuerung der Aktivierung der Buttons ist über folgenden Bindings realisiert (vlg. XAML-Datei)
        //

        protected static DependencyProperty controlAktivierungNormierteStellungsmeldungProperty = DependencyProperty.Register(
             "controlAktivierungNormierteStellungsmeldung",
             typeof(bool),
             typeof(CDialogHandebene5724_3_5757_3_v2),
             new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Enables the normalized-position controls separately from controlAktivierung; a status
        /// reply of "2" clears it while the other controls stay enabled.
        /// </summary>
        protected bool controlAktivierungNormierteStellungsmeldung
        {
            get
            {
                return (bool)GetValue(controlAktivierungNormierteStellungsmeldungProperty);
            }

            set
            {
                SetValue(controlAktivierungNormierteStellungsmeldungProperty, value);
            }
        }

        /// <summary>
        /// Enables the manual-level controls; false by default, so nothing can be operated until a
        /// status read reports the manual level as on.
        /// </summary>
        protected static DependencyProperty controlAktivierungProperty = DependencyProperty.Register(
             "controlAktivierung",
             typeof(bool),
             typeof(CDialogHandebene5724_3_5757_3_v2),
             new FrameworkPropertyMetadata(false));

        protected bool controlAktivierung
        {
            get
            {
                return (bool)GetValue(controlAktivierungProperty);
            }

            set
            {
                SetValue(controlAktivierungProperty, value);
                // The setter also copies the value into the normalized-position flag, so code that
                // needs a different value there must set that flag afterwards, as the status-read
                // handler does; bindings or direct SetValue calls bypass this CLR wrapper and do
                // not keep the two in step.
                SetValue(controlAktivierungNormierteStellungsmeldungProperty, value);
            }
        }

        // Bildquellen der Statusanzeigen
        //
        public static DependencyProperty iconEnableManualLevelImageSourceProperty = DependencyProperty.Register(
            "iconEnableManualLevelImageSource",
            typeof(ImageSource),
            typeof(CDialogHandebene5724_3_5757_3_v2),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The five ImageSource dependency properties hold the icon currently shown for each
        /// function; the handlers switch them between iconInactiv and the active or arrow icons.
        /// </summary>
        public ImageSource iconEnableManualLevelImageSource
        {
            get
            {
                return (ImageSource)GetValue(iconEnableManualLevelImageSourceProperty);
            }

            set
            {
                SetValue(iconEnableManualLevelImageSourceProperty, value);
            }
        }

        public static DependencyProperty iconActuatorStemRetractsImageSourceProperty = DependencyProperty.Register(
            "iconActuatorStemRetractsImageSource",
            typeof(ImageSource),
            typeof(CDialogHandebene5724_3_5757_3_v2),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconActuatorStemRetractsImageSource
        {
            get
            {
                return (ImageSource)GetValue(iconActuatorStemRetractsImageSourceProperty);
            }

            set
            {
                SetValue(iconActuatorStemRetractsImageSourceProperty, value);
            }
        }

        public static DependencyProperty iconActuatorStemExtendsImageSourceProperty = DependencyProperty.Register(
            "iconActuatorStemExtendsImageSource",
            typeof(ImageSource),
            typeof(CDialogHandebene5724_3_5757_3_v2),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconActuatorStemExtendsImageSource
        {
            get
            {
                return (ImageSource)GetValue(iconActuatorStemExtendsImageSourceProperty);
            }

            set
            {
                SetValue(iconActuatorStemExtendsImageSourceProperty, value);
            }
        }

        public static DependencyProperty iconNormalizedPositioningValueImageSourceProperty = DependencyProperty.Register(
            "iconNormalizedPositioningValueImageSource",
            typeof(ImageSource),
            typeof(CDialogHandebene5724_3_5757_3_v2),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconNormalizedPositioningValueImageSource
        {
            get
            {
                return (ImageSource)GetValue(iconNormalizedPositioningValueImageSourceProperty);
            }

            set
            {
                SetValue(iconNormalizedPositioningValueImageSourceProperty, value);
            }
        }

        public static DependencyProperty iconSchaltausgangImageSourceProperty = DependencyProperty.Register(
            "iconSchaltausgangImageSource",
            typeof(ImageSource),
            typeof(CDialogHandebene5724_3_5757_3_v2),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconSchaltausgangImageSource
        {
            get
            {
                return (ImageSource)GetValue(iconSchaltausgangImageSourceProperty);
            }

            set
            {
                SetValue(iconSchaltausgangImageSourceProperty, value);
            }
        }

        // Geräteparameter
        //
        public string gerät { get; set; }
        /// <summary>
        /// Device item identifiers used for every read and write; the result handlers recognize a
        /// reply by comparing its item with these strings using ==, so they must be set before the
        /// window loads, and two equal strings would be handled by both matching branches.
        /// </summary>
        public string commandTestmodusTriggern { get; set; }
        public string commandStatusHubverstellung { get; set; }
        public string commandBerechneterHubAntrieb { get; set; }
        public string commandParameterNormierterHandStellwertInProzent { get; set; }
        public string commandAbsoluteHandMeasuredValueInVolt { get; set; }
        public string commandEinheitStellungsmeldung { get; set; }
        public string commandFreigabeDerHandebene { get; set; }
        public string commandStangenbewegungAusgeben { get; set; }
        public string commandSchaltausgang { get; set; }

        // Dekorationsbilder
        //
        public ImageSource iconActiv { get; set; }
        /// <summary>
        /// Plain properties without change notification; setDefaultImages and the handlers copy
        /// their current values into the icon dependency properties, so they must be assigned
        /// before Window_Loaded runs.
        /// </summary>
        public ImageSource iconInactiv { get; set; }
        public ImageSource iconArrowDown { get; set; }
        public ImageSource iconArrowUPAndDown { get; set; }
        public ImageSource iconArrowUP { get; set; }
        public ImageSource iconSensorBreak { get; set; }

        // Kommunkation
        //
        protected IXRIRIO.CoreObjects.IApplicationInfo       m_ApplicationInfo;
        /// <summary>
        /// Adapter for all device requests; results come back through its read, write and error
        /// events, which Window_Loaded subscribes to.
        /// </summary>
        protected IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter    m_CommunicationAdapter;
        protected IXRIRIO.TV4Interfaces.IMessageBoxProvider          m_MessageBoxProvider;
        /// <summary>
        /// Milliseconds counted by m_Timer_Tick since the last trigger check; it starts at 0 and
        /// returns to 0 after reaching TRIGGER_INTERVAL, and it keeps its value when m_Timer is
        /// stopped and started again.
        /// </summary>
        protected int                                       m_nMilliseconds;
        /// <summary>
        /// Value the close button hands over as DialogResult; the error handler sets it to false.
        /// </summary>
        protected bool                                      m_bReturnCode;
        /// <summary>
        /// True while the manual level is switched on through buttonEnableManualLevel_Click; this
        /// flag, not the button's IsChecked, decides which branch that method takes.
        /// </summary>
        protected bool                                      m_bManualLevelActivatedOnClick = false;
        /// <summary>
        /// Number of requests whose results have not arrived: raised before each readAsync or
        /// writeAsync, lowered in the read and write result handlers, and reset to 0 on any error;
        /// Window_Closing waits for it to reach 0.
        /// </summary>
        protected int                                       m_nAusstehendeKommunikation = 0;
        /// <summary>
        /// Set when closing was cancelled because requests were outstanding; every later result
        /// then calls Close again, so the closing check is repeated.
        /// </summary>
        protected bool                                      m_bFensterSchliessen = false;
        /// <summary>
        /// True only while the read handler assigns a device value to the normalized-position box.
        /// </summary>
        protected bool                                      m_bDisableNominalPositionValueEventWhileWriting = false;
        /// <summary>
        /// Set by the value-changed handler after a valid edit and cleared once the value has been
        /// written.
        /// </summary>
        protected bool                                      m_bNominalPositionValueEventValueChanged = false;
        /// <summary>
        /// Last value written for the normalized position; it is NaN at start, and because NaN
        /// compares unequal to every number, the first valid edit always passes the comparison.
        /// </summary>
        protected double                                    m_fLastPositionValue = Double.NaN;
        /// <summary>
        /// Holds -1 while the manual level is off; it is set to 0 on activation and raised by 500
        /// on each m_Timer tick, so a status of "0" is ignored shortly after activation.
        /// </summary>
        protected int                                       m_nMillisekundenNachHandebenenaktivierung = -1;
        /// <summary>
        /// Commands queued by the periodic paths: an entry is added with its request and removed
        /// when that item's result arrives, and both lists are cleared on error.
        /// </summary>
        protected List<string>                              m_ListAusstehendeLeseKommandos;
        protected List<string>                              m_ListAusstehendeSchreibKommandos;
        /// <summary>
        /// Starts true, so an error before any successful result shows no message box; each read or
        /// write result clears it and each error sets it, so a run of errors produces one message.
        /// </summary>
        private bool                                        m_bHasCommunicationProblem = true;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="a_CommunicationAdapter"></param>
        /// <param name="a_MessageBoxProvider"></param>
        /// <param name="a_ApplicationInfo"></param>
        public CDialogHandebene5724_3_5757_3_v2(
            IEasyCommunicationAdapter a_CommunicationAdapter,
            IMessageBoxProvider a_MessageBoxProvider,
            IApplicationInfo a_ApplicationInfo)
        {
            InitializeComponent();
            // Application.Current.MainWindow must exist when this dialog is constructed, because
            // its icon is copied here.
            Icon = Application.Current.MainWindow.Icon;
            // Makes the window its own data context, so bindings in the XAML can reach its
            // dependency properties.
            DataContext = this;
            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider = a_MessageBoxProvider;
            m_ApplicationInfo = a_ApplicationInfo;
            m_ListAusstehendeLeseKommandos = new List<string>();
            m_ListAusstehendeSchreibKommandos = new List<string>();

            m_Timer = new System.Windows.Threading.DispatcherTimer();
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, TIMER_DURATION);

            m_GeraetewerteTimer = new System.Windows.Threading.DispatcherTimer();
            m_GeraetewerteTimer.Tick += new EventHandler(m_GeraetewerteTimer_Tick);
            m_GeraetewerteTimer.Interval = new TimeSpan(0, 0, 0, 0, GERAETEWERTE_TIMER_DURATION);

            // Verhindern des Kontextmenüs bei allen TextBox-Controls
            m_ctrlTextBoxActuatorTravel.ContextMenu = new ContextMenu();
            // Empty ContextMenu objects replace the default edit menu of both text boxes, and
            // m_ctrlTextBox_ContextMenuOpening also keeps them from opening.
            m_ctrlTextBoxNormalizedPositioningValue.ContextMenu = new ContextMenu();
        }

        /// <summary>
        /// Übersetzt alle Texte dieses Dialogfensters entsprechend der aktuell eingestellten Sprache
        /// </summary>
        protected void translateWindow()
        {
            // The language must be set before translateControl and getString look up texts; the
            // explicit assignments below run after translateControl and so override whatever it
            // set for these controls.
            CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            Title = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");

            m_ctrlGroupBoxEnableManualLevel.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
            m_ctrlLabelEnableManualLevel.Content =                  CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneFreigabeDerHandebene");
            // Every toggle button starts with the "off" text; setButtonText switches it whenever a
            // button changes state.
            m_ctrlButtonEnableManualLevel.Content =                 CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlGroupBoxStemAdjustment.Header =                   CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubverstellung");
            m_ctrlLabelActuatorTravel.Content =                     CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubAntrieb");
            m_ctrlLabelActuatorStemRetracts.Content =               CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeEinfahren");
            m_ctrlButtonActuatorStemRetracts.Content =              CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelActuatorStemExtends.Content =                CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeAusfahren");
            m_ctrlButtonActuatorStemExtends.Content =               CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelNormalizedPositioningValue.Content =         CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierterStellwert");
            m_ctrlButtonNormalizedPositioningValue.Content =        CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlGroupBoxOutputs.Header =                          CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAusgaenge");
            m_ctrlLabelSchaltausgang.Content =                      CTrovisE71LanguageManager.ressourceManager.getString("strSchaltausgang");
            m_ctrlButtonSchaltausgang.Content =                     CTrovisE71LanguageManager.ressourceManager.getString("strAUS");

        }

        /// <summary>
        /// Demonstrationsbilder werden gesetzt
        /// </summary>
        protected void setDefaultImages()
        {
            // Resets every status icon to iconInactiv; called on load and whenever a status reply
            // takes the inactive branch.
            this.iconEnableManualLevelImageSource = this.iconInactiv;
            this.iconActuatorStemRetractsImageSource = this.iconInactiv;
            this.iconActuatorStemExtendsImageSource = this.iconInactiv;
            this.iconNormalizedPositioningValueImageSource = this.iconInactiv;
            this.iconSchaltausgangImageSource = this.iconInactiv;
        }

        /// <summary>
        /// Triggerkommando wird in regelmäßigen Intervallen von 5 Sekunden gesendet
        /// </summary>
        protected void checkTriggerCommand()
        {
            // Triggers are resent only while the manual level is on; m_Timer_Tick, the only
            // caller, runs only then anyway.
            if (m_bManualLevelActivatedOnClick == false)
                return;

            // m_nMilliseconds reaches 5000 on every tenth tick, before m_Timer_Tick resets it, so
            // a trigger is sent about every 5 s.
            if (m_nMilliseconds >= TRIGGER_INTERVAL)
            {
                // Achtung: Solange vorhergehender Wert noch in der Warteschlange verankert ist, nicht zusätzlich einen weiteren Wert reinschreiben,
                // denn diese Werte würden dann ersetzt werden. In diesem Fall ist während der Bearbeitung des dialoges manchmal die Kommunikation
                // nach einem falschen Wert hängen geblieben.

                if (!m_ListAusstehendeSchreibKommandos.Contains(commandTestmodusTriggern))
                {
                    // The list entry blocks further trigger writes until the write result for this
                    // item removes it, or until an error clears the list.
                    ++m_nAusstehendeKommunikation;
                    m_ListAusstehendeSchreibKommandos.Add(commandTestmodusTriggern);
                    m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, ON);
                }
            }
        }

        /// <summary>
        /// Einheit abrufen
        /// </summary>
        protected void leseEinheitStellungsmeldung()
        {
            // Without a configured unit command nothing is requested, and the pending counter is
            // left unchanged.
            if (String.IsNullOrEmpty(commandEinheitStellungsmeldung))
            {
                return;
            }

            ++m_nAusstehendeKommunikation;
            m_CommunicationAdapter.readAsync(commandEinheitStellungsmeldung);
        }

        /// <summary>
        /// Geräte-Werte  abrufen
        /// </summary>
        protected void readDeviceValues()
        {
            // Es muss nicht jedesmal ein Kommando neu an die Geräte geschrieben werden, wenn nur z.B. der berechnete Hub abgerufen werden soll.
            // Denn nur ein Kommando pro Leseanforderung wird abgearbeitet und sobald die Leseanforderung quittiert ist, wird die entsprechende
            // Eintrag aus der Warteschlange der ausstehenden Kommandos gelöscht. Ist das Kommando noch nicht aus der Warteschlange verschwunden,
            // braucht auch nicht nachgeschoben zu werden. Im schlimmsten Falle kann so aber eine Aufforderung zur Anzeige-Info verloren gehen, was 
            // aber beim nächsten Mal auch der Fall ist, da dann dann abgefragt wird.

            if (!m_ListAusstehendeLeseKommandos.Contains(commandBerechneterHubAntrieb))
            {
                // Called once on load and then every second by m_GeraetewerteTimer; the read
                // handler removes the entry when the travel value arrives.
                ++m_nAusstehendeKommunikation;
                m_ListAusstehendeLeseKommandos.Add(commandBerechneterHubAntrieb);
                m_CommunicationAdapter.readAsync(commandBerechneterHubAntrieb);
            }
        }

        /// <summary>
        /// Geräte-Parameterwerte abfragen
        /// </summary>
        protected void readDeviceParameters()
        {
            // The reply is parsed in the read handler with the invariant culture and put into the
            // normalized-position box; this read is not tracked in the pending-command list.
            ++m_nAusstehendeKommunikation;
            m_CommunicationAdapter.readAsync(commandParameterNormierterHandStellwertInProzent);
        }

        /// <summary>
        /// strFormatiert den übergebenen String so, dass eine definierte Anzahl von Stellen hinter dem
        /// Komma angezeigt wird.
        /// </summary>
        /// <param name="a_strInputString">zu formatierender String</param>
        /// <param name="a_nLengthBehindComma">Anzahl der Nachkommastellen, die gewünscht werden</param>
        protected string formatString(string a_strInputString, int a_nLengthBehindComma)
        {
            // Digits are cut, not rounded. With a_nLengthBehindComma 1, "45.67" has its point at
            // index 2 and length 5 >= 2+1+2, so Substring(0, 4) gives "45.6". The string "45" has
            // no point and becomes "45.0", and a null input is returned as null.
            string strOutputString = a_strInputString;
            if (a_strInputString == null)
            {
                return(strOutputString);
            }

            if (a_strInputString.Contains("."))
            {
                int nIndexOfComma = a_strInputString.IndexOf(".");

                if (nIndexOfComma > 0  
                    && a_strInputString.Length >= (nIndexOfComma + a_nLengthBehindComma + 2)) // also es stehen genau oder mehr Nachkommstellen zur Verfügung
                {
                    strOutputString = a_strInputString.Substring(0, nIndexOfComma + a_nLengthBehindComma + 1);
                }
                else
                {
                    // When fewer digits follow the point, zeros are added only until the length
                    // reaches the point index plus the digit count, so "45.6" is returned
                    // unchanged.
                    while (strOutputString.Length < (nIndexOfComma + a_nLengthBehindComma))
                    {
                        strOutputString = strOutputString + "0";
                    }
                }
            }
            else
            {
                if (a_nLengthBehindComma > 0)
                {
                    strOutputString = strOutputString + ".";
                    for (int n = 0; n < a_nLengthBehindComma; n++)
                    {
                        strOutputString = strOutputString + "0";
                    }
                }
            }

            return(strOutputString);
        }

        /// <summary>
        /// kommuniziert in m_ctrlTextBoxNormalizedPositioningValue eingegebenen Wert für den Normierten HandStellwert in Prozent
        /// </summary>
        protected void communicateNominalPositionValueChange()
        {
            // Returns without writing while m_bDisableNominalPositionValueEventWhileWriting is
            // set, which happens only during the read handler's assignment of a device value.
            if (m_bDisableNominalPositionValueEventWhileWriting) // also während des Einlesens des normierten Stellwertes treten keine Kommunikationsereignisse auf
            {
                return;
            }

            // All four conditions must hold: no earlier write of this item still pending, an edit
            // reported since the last write, a value different from the last one sent, and a valid
            // entry in the box. For example, after 40.0 was sent, editing back to 40.0 sends
            // nothing.
            if (!m_ListAusstehendeSchreibKommandos.Contains(commandParameterNormierterHandStellwertInProzent) 
                && m_bNominalPositionValueEventValueChanged
                && m_fLastPositionValue != m_ctrlTextBoxNormalizedPositioningValue.Value
                && m_ctrlTextBoxNormalizedPositioningValue.hasValidValue)
            {
                ++m_nAusstehendeKommunikation;
                m_ListAusstehendeSchreibKommandos.Add(commandParameterNormierterHandStellwertInProzent);
                m_CommunicationAdapter.writeAsync(commandParameterNormierterHandStellwertInProzent, m_ctrlTextBoxNormalizedPositioningValue.Value);
                // Storing the sent value and clearing the change flag make later ticks skip until
                // the user edits again.
                m_fLastPositionValue = m_ctrlTextBoxNormalizedPositioningValue.Value;
                m_bNominalPositionValueEventValueChanged = false;
            }
        }

        /// <summary>
        /// Simuliert einen Buttonclick
        /// </summary>
        protected void simulateButtonClick(ToggleButton a_Button, bool a_bCheckButton)
        {
            // Setting IsChecked in code raises no Click, so the state-change handling is called
            // directly; when the button already has the wanted state, nothing happens and nothing
            // is written again.
            if (a_Button.IsChecked != a_bCheckButton)
            {
                a_Button.IsChecked = a_bCheckButton;
                onButtonsStateChange(a_Button);
            }
        }

        /// <summary>
        /// Central dispatch for user clicks, which come through button_Click, and for simulated
        /// ones: the button's name selects the handler, and setButtonText runs afterwards, so the
        /// text matches IsChecked even when a handler has reset it.
        /// </summary>
        protected void onButtonsStateChange(ToggleButton a_Button)
        {
            switch (a_Button.Name)
            {
                case "m_ctrlButtonEnableManualLevel":
                    buttonEnableManualLevel_Click();
                    break;

                case "m_ctrlButtonActuatorStemRetracts":
                    buttonActuatorStemRetracts_Click();
                    break;

                case "m_ctrlButtonActuatorStemExtends":
                    buttonActuatorStemExtends_Click();
                    break;

                case "m_ctrlButtonNormalizedPositioningValue":
                    buttonNormalizedPositioningValue_Click();
                    break;

                case "m_ctrlButtonSchaltausgang":
                    buttonSchaltausgang_Click();
                    break;

                // Any toggle button wired to button_Click must carry one of the names above, or
                // this exception is thrown.
                default:
                    throw new Exception("Keine Behandlung von Button " + a_Button.Name + " in CDialogHandebene5724-3_5757_3_v2.onButtonsStateChane()");
            }

            setButtonText(a_Button);
        }

        /// <summary>
        /// Setzt sowohl die Buttons/Text von "AN" und "AUS" (¸¸.•  •.¸¸)  auf die im Frontend definierten Texte, je nach Buttonstatus
        /// </summary>
        protected void setButtonText(ToggleButton a_ToggleButton)
        {
            // IsChecked.Value throws when IsChecked is null, so the buttons must stay two-state.
            if (a_ToggleButton.IsChecked.Value == true)
            {
                a_ToggleButton.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAN");
            }
            else
            {
                a_ToggleButton.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            }
        }

        /// <summary>
        /// Handebenen, also manuelle Bedienung wird aktiviert 
        /// </summary>
        protected void buttonEnableManualLevel_Click()
        {
            // Branches on m_bManualLevelActivatedOnClick rather than on IsChecked, so the flag set
            // by the last activation or deactivation decides whether this call switches the level
            // on or off.
            if (m_bManualLevelActivatedOnClick == false)
            {
                m_bManualLevelActivatedOnClick = true;
                // Each of the three requests below is counted separately, so Window_Closing waits
                // for all three results.
                ++m_nAusstehendeKommunikation;
                // Starts counting the time since activation, which the status-read handler
                // compares with REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG.
                m_nMillisekundenNachHandebenenaktivierung = 0;

                // Ein Trigger muss gesendet werden, damit Handebene aktiviert ist
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, ON);

                // Gerät wird nur im aktiviertem Handebenen-Modus gesetzt
                ++m_nAusstehendeKommunikation;
                m_CommunicationAdapter.writeAsync(commandFreigabeDerHandebene, ON);

                // Feedback vom Gerät wird eingelesen
                ++m_nAusstehendeKommunikation;
                // This status is read while the elapsed-time counter is still 0, so a reply of "0"
                // cannot switch the level off; with the flag already true, the reply takes the
                // active branch and enables the controls.
                m_CommunicationAdapter.readAsync(commandStatusHubverstellung);

                // Aktualisieren der Anzeigewerte wird gestartet
                m_Timer.Start();
            }
            else
            {
                // When reached through a click or through simulateButtonClick(..., false), the
                // enable button is already unchecked, so the sub-button handlers called below only
                // uncheck themselves and send nothing; each simulated call still updates its
                // button text.
                iconEnableManualLevelImageSource = iconInactiv;

                // Falls irgendwelche Buttons aktiviert waren, dann Icons ausmachen
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);
                simulateButtonClick(m_ctrlButtonSchaltausgang, false);

                // The flag is cleared before the status read below, so its reply takes the
                // inactive branch, which resets the icons and disables the controls.
                m_bManualLevelActivatedOnClick = false;
                ++m_nAusstehendeKommunikation;
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, OFF);

                // -1 stops m_Timer_Tick from counting activation time.
                m_nMillisekundenNachHandebenenaktivierung = -1;
                ++m_nAusstehendeKommunikation;
                m_CommunicationAdapter.readAsync(commandStatusHubverstellung);

                // Aktualisieren der Anzeigewerte wird gestoppt:
                m_Timer.Stop();
            }
        }

        protected void buttonActuatorStemRetracts_Click()
        {
            // Without an active manual level the click is undone and nothing is sent;
            // setButtonText then shows the off text.
            if (m_ctrlButtonEnableManualLevel.IsChecked.Value == false)
            {
                m_ctrlButtonActuatorStemRetracts.IsChecked = false;
                return;
            }

            // Retract, extend and normalized position exclude each other. With extend on, a
            // retract click first unchecks extend, whose handler writes NOTHING, and then this
            // handler writes STEM_RETRACT, so the device receives 0 followed by 1.
            if (m_ctrlButtonActuatorStemRetracts.IsChecked.Value == true)
            {
                // Falls der andere Button auch noch aktiviert ist, mache diesen aus (kann eigentlich nicht passieren):
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);

                // Falls der andere Button auch noch aktiviert ist, mache diesen aus (kann eigentlich nicht passieren):
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);

                ++m_nAusstehendeKommunikation;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, STEM_RETRACT);
                iconActuatorStemRetractsImageSource = iconArrowUP;
            }
            else
            {
                // Switching the button off writes NOTHING to the stem-movement command.
                ++m_nAusstehendeKommunikation;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, NOTHING);
                iconActuatorStemRetractsImageSource = iconInactiv;
            }
        }

        protected void buttonActuatorStemExtends_Click()
        {
            // Uses the same guard and the same mutual exclusion as the retract handler, writing
            // STEM_EXTEND and showing the down arrow.
            if (m_ctrlButtonEnableManualLevel.IsChecked.Value == false)
            {
                m_ctrlButtonActuatorStemExtends.IsChecked = false;
                return;
            }

            if (m_ctrlButtonActuatorStemExtends.IsChecked.Value == true)
            {
                // Falls der andere Button auch noch aktiviert ist, mache diesen aus (kann eigentlich nicht passieren):
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);

                // Falls der andere Button auch noch aktiviert ist, mache diesen aus (kann eigentlich nicht passieren):
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);

                iconActuatorStemExtendsImageSource = iconArrowDown;

                ++m_nAusstehendeKommunikation;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, STEM_EXTEND);
            }
            else
            {
                iconActuatorStemExtendsImageSource = iconInactiv;

                ++m_nAusstehendeKommunikation;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, NOTHING);
            }
        }

        protected void buttonNormalizedPositioningValue_Click()
        {
            // Uses the same guard and the same exclusion as the two stem handlers, writing
            // STEM_NORMINAL and showing the up-and-down arrow.
            if (m_ctrlButtonEnableManualLevel.IsChecked.Value == false)
            {
                m_ctrlButtonNormalizedPositioningValue.IsChecked = false;
                return;
            }

            if (m_ctrlButtonNormalizedPositioningValue.IsChecked.Value == true)
            {
                // Falls der andere Button auch noch aktiviert ist, mache diesen aus (kann eigentlich nicht passieren):
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);

                // Falls der andere Button auch noch aktiviert ist, mache diesen aus (kann eigentlich nicht passieren):
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);

                iconNormalizedPositioningValueImageSource = iconArrowUPAndDown;

                ++m_nAusstehendeKommunikation;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, STEM_NORMINAL);
            }
            else
            {
                iconNormalizedPositioningValueImageSource = iconInactiv;

                ++m_nAusstehendeKommunikation;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, NOTHING);
            }
        }

        protected void buttonSchaltausgang_Click()
        {
            // The switching output does not depend on the three stem buttons; it is guarded only
            // by the manual level and writes ON or OFF to commandSchaltausgang.
            if (m_ctrlButtonEnableManualLevel.IsChecked.Value == false)
            {
                m_ctrlButtonSchaltausgang.IsChecked = false;
                return;
            }

            if (m_ctrlButtonSchaltausgang.IsChecked.Value == true)
            {
                iconSchaltausgangImageSource = iconActiv;

                ++m_nAusstehendeKommunikation;
                m_CommunicationAdapter.writeAsync(commandSchaltausgang, ON);
            }
            else
            {
                iconSchaltausgangImageSource = iconInactiv;

                ++m_nAusstehendeKommunikation;
                m_CommunicationAdapter.writeAsync(commandSchaltausgang, OFF);
            }
        }

        #region eventhandling
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Texts and icons are set before the first request is sent, so the first results find
            // them in place.
            translateWindow();
            setDefaultImages();

            // The controls stay disabled until a status reply reports the manual level as on.
            controlAktivierung = false; // da manuelle Steuerung vom Hauptdialog abgehandelt wird
            // The adapter receives this window as invokeObject; the error handler checks it, and
            // the shutdown branch of Window_Closing sets it back to null.
            m_CommunicationAdapter.invokeObject = (IXRIRIO.CommonWPFControls.CWPFInvokeWrapper)(DispatcherObject)this;
            // These three subscriptions are removed again only in the shutdown branch of
            // Window_Closing.
            m_CommunicationAdapter.readAsyncResultEvent += m_CommunicationAdapter_readAsyncResultEvent;
            m_CommunicationAdapter.writeAsyncResultEvent += m_CommunicationAdapter_writeAsyncResultEvent;
            m_CommunicationAdapter.errorResultEvent += m_CommunicationAdapter_errorResultEvent;
            m_ctrlGroupBoxTest.Visibility = System.Windows.Visibility.Collapsed; // external, hier nicht mehr angezeigt

            // Einmalig auszuführende Kommunikation für Geräte-Parameter (Statuswerten, Parameterwerten ...)
            leseEinheitStellungsmeldung();
            // Requests sent once on load: the unit, the computed travel, the normalized value and
            // the status. With the manual-level flag still false, the status reply resets the
            // icons and leaves the controls disabled.
            readDeviceValues();
            readDeviceParameters();

            ++m_nAusstehendeKommunikation;
            m_CommunicationAdapter.readAsync(commandStatusHubverstellung);

            // Abrufen der Gerätewerte wird gestartet
            m_GeraetewerteTimer.Start();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Abrufen der Gerätewerte wird gestoppt:
            m_GeraetewerteTimer.Stop();

            // Closing is postponed while results are outstanding or a trigger write is pending.
            // Cancel keeps the window open, and m_bFensterSchliessen makes the next result call
            // Close, which runs this check again. With two reads pending, the first result leaves
            // the counter at 1 and is cancelled again, and the second brings it to 0 and lets the
            // window close.
            if (m_nAusstehendeKommunikation > 0 
                || m_ListAusstehendeSchreibKommandos.Contains(commandTestmodusTriggern) )
            {
                m_bFensterSchliessen = true;
                e.Cancel = true;
            }
            else
            {
                // Shutdown: stop the trigger timer, write the trigger off, then detach from the
                // adapter, so later results no longer reach this window.
                m_Timer.Stop();

                ++m_nAusstehendeKommunikation;
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, OFF);

                m_CommunicationAdapter.readAsyncResultEvent -= m_CommunicationAdapter_readAsyncResultEvent;
                m_CommunicationAdapter.writeAsyncResultEvent -= m_CommunicationAdapter_writeAsyncResultEvent;
                m_CommunicationAdapter.errorResultEvent -= m_CommunicationAdapter_errorResultEvent;
                m_CommunicationAdapter.invokeObject = null;
            }
        }

        protected void m_CommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            // Any error drops all outstanding requests: the counter and both lists are reset, so
            // the periodic paths queue their commands again.
            m_nAusstehendeKommunikation = 0;
            m_ListAusstehendeLeseKommandos.Clear();
            m_ListAusstehendeSchreibKommandos.Clear();

            // A close postponed by Window_Closing completes here, because the reset lets its check
            // pass; the handler then carries on with the remaining steps.
            if (m_bFensterSchliessen == true && m_CommunicationAdapter.invokeObject != null)
            {
                Close();
            }

            // An error text containing "\r" is split at the first "\r" into headline and details:
            // "A\rB" gives the headline "A" and the details "\rB", with the separator kept at the
            // start of the details.
            int nIndexOfBackslashR = a_EventArgs.error.IndexOf("\r", 0);
            if (m_bHasCommunicationProblem == false)
            {
                if (nIndexOfBackslashR == -1) // single-line mode:
                {
                    m_MessageBoxProvider.Show(a_EventArgs.error, "", CTrovisE71LanguageManager.ressourceManager.getString("strFehler"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                }
                else
                {
                    string strHeadLine = a_EventArgs.error.Substring(0, nIndexOfBackslashR);
                    string strDetails = a_EventArgs.error.Substring(nIndexOfBackslashR, a_EventArgs.error.Length - nIndexOfBackslashR);

                    m_MessageBoxProvider.Show(strHeadLine, strDetails, CTrovisE71LanguageManager.ressourceManager.getString("strFehler"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                }
            }
            m_bHasCommunicationProblem = true;

            // If the enable button was checked, unchecking it runs buttonEnableManualLevel_Click,
            // which with the manual level on takes its deactivation branch and writes the trigger
            // off.
            simulateButtonClick(m_ctrlButtonEnableManualLevel, false);
            controlAktivierung = false; // da manuelle Steuerung vom Hauptdialog abgehandelt wird

            m_bReturnCode = false;
        }

        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            // A successful result re-arms the message box in the error handler for the next error.
            m_bHasCommunicationProblem = false;
            m_nAusstehendeKommunikation--;

            // Only items kept in the pending-command list are removed; List.Remove does nothing
            // for an item that is not in it.
            if (a_EventArgs.item == commandTestmodusTriggern)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandTestmodusTriggern);
            }
            if(a_EventArgs.item == commandParameterNormierterHandStellwertInProzent)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandParameterNormierterHandStellwertInProzent);
            }
            if (a_EventArgs.item == commandAbsoluteHandMeasuredValueInVolt)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandAbsoluteHandMeasuredValueInVolt);
            }

            // While a close is pending, every result retries it, and Window_Closing decides
            // whether the counter now allows it.
            if (m_bFensterSchliessen == true)
            {
                Close();
            }
        }

        protected void m_CommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_bHasCommunicationProblem = false;
            --m_nAusstehendeKommunikation;

            // Retries a postponed close as the write handler does; the reply is still processed
            // below.
            if (m_bFensterSchliessen == true)
            {
                Close();
            }
            
            if (a_ReadEventArgs.item == commandBerechneterHubAntrieb)
            {
                m_ListAusstehendeLeseKommandos.Remove(commandBerechneterHubAntrieb);

                // Sentinel replies replace the number: a sensor fault shows "---" and an undefined
                // value "?". Any other reply is shown cut to one digit after the point.
                switch (a_ReadEventArgs.Value)
                {
                    case TV_SENSORBRUCH:
                    case TV_SENSORBRUCH_FLOAT:
                    case TV_SENSORWERT_NICHT_ERFASST:
                    case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                        valueActuatorTravel = "---";
                        break;

                    case TV_UNDEFINIERT:
                    case TV_UNDEFINIERT_FLOAT:
                        valueActuatorTravel = "?";
                        break;

                    default:
                        valueActuatorTravel = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                        break;
                }
            }

            if (a_ReadEventArgs.item == commandStatusHubverstellung)
            {
                // bAktivieren becomes true only once more than 2000 ms have passed since
                // activation; before that, or while the level is off and the counter is -1, a "0"
                // is not taken as the device ending the manual level.
                bool bAktivieren = false;
                if (m_nMillisekundenNachHandebenenaktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG) // erst nach einer gewissen Zeit nach dem Aktivieren der Handbedienung weiterprüfen
                {
                    bAktivieren = true;
                }

                // Inactive branch: taken when the manual level is off here, or when the device
                // reports "0" after the reaction interval. Unchecking the enable button while the
                // level is still on runs the deactivation path.
                if (((a_ReadEventArgs.Value == "0") && bAktivieren == true) ||
                    m_bManualLevelActivatedOnClick == false)                           // Hier wird die Handbedienung vom Gerät wieder deaktiviert
                {
                    simulateButtonClick(m_ctrlButtonEnableManualLevel, false);
                    iconEnableManualLevelImageSource = iconInactiv;
                    setDefaultImages();
                    controlAktivierung = false; // da manuelle Steuerung vom Hauptdialog abgehandelt wird
                }
                else                                        // Hier wird aus dem aktiver Handbedienung heraus die Bedienung einzelner Buttons überprüft
                {
                    // Active branch: the enable button is checked only if it is not already, the
                    // controls are enabled, and a status of "2" then disables just the
                    // normalized-position controls, overriding the value that controlAktivierung
                    // copied into that flag.
                    simulateButtonClick(m_ctrlButtonEnableManualLevel, true);
                    iconEnableManualLevelImageSource = iconActiv;
                    controlAktivierung = true;
                    controlAktivierungNormierteStellungsmeldung = !(a_ReadEventArgs.Value == "2");
                }
            }

            if (a_ReadEventArgs.item == commandParameterNormierterHandStellwertInProzent)
            {
                double fPositionValue = 0;
                // Parsed with the invariant culture, so "40.5" reads correctly under any system
                // culture; a reply that cannot be parsed leaves the box unchanged.
                if (Double.TryParse(a_ReadEventArgs.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fPositionValue))
                {
                    // The guard flag is held only for the duration of the assignment.
                    m_bDisableNominalPositionValueEventWhileWriting = true;
                    m_ctrlTextBoxNormalizedPositioningValue.Value = fPositionValue;
                    m_bDisableNominalPositionValueEventWhileWriting = false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Handler for all toggle buttons; by the time WPF raises Click, the ToggleButton has
        /// already flipped IsChecked, so the handlers read the new state.
        /// </summary>
        protected void button_Click(Object a_oSender, RoutedEventArgs a_EventArgs)
        {
            onButtonsStateChange((ToggleButton)a_oSender);
        }

        /// <summary>
        /// Diese Routine schließt das Dialogfenster mit den gesetzten Rückgabecodes (DialogResult)
        /// </summary>
        protected void m_ctrlButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and so goes through
            // Window_Closing, which may postpone the close; on a window not shown modally WPF
            // throws instead.
            DialogResult = m_bReturnCode;
        }

        /// <summary>
        /// Im Intervall des m_Timers (500ms) wird abgefragt ob en Trigger geschrieben werden muss und
        /// die aktuellen Geräte-Parameterwerte aktualisiert werden müssen.
        /// </summary>
        protected void m_Timer_Tick(object a_oSender, EventArgs a_EventArgs)
        {
            m_nMilliseconds += TIMER_DURATION;

            // Keeps -1 as the marker for an inactive level; from 0 the counter grows by 500 per
            // tick and first exceeds 2000 on the fifth tick.
            if (m_nMillisekundenNachHandebenenaktivierung >= 0) // Werte können nur dann gesetzt sein, wenn die Handbedienung bereits aktiviert ist.
            {
                m_nMillisekundenNachHandebenenaktivierung += TIMER_DURATION;
            }

            checkTriggerCommand();

            // m_nMilliseconds takes only multiples of 500 up to 5000, so this holds on every
            // second tick, including the 5000 tick just before the reset.
            if (m_nMilliseconds % GERAETEWERTE_TIMER_DURATION == 0) // Folgendes wird im Intervall von 1000ms (GERAETEWERTE_TIMER_DURATION) ausgeführt
            {
                communicateNominalPositionValueChange();
            }

            // Folgendes wird im Intervall von "TRIGGER_INTERVAL ms" (5000ms = 5s) ausgeführt, da bei einmal abgesendeten Trigger bis zu 10s später erst wieder ein Trigger notwendig ist.
            if (m_nMilliseconds >= TRIGGER_INTERVAL)
            {
                // The reset comes after checkTriggerCommand has seen 5000, so the next trigger
                // check falls ten ticks later.
                m_nMilliseconds = 0;
            }
        }

        protected void m_GeraetewerteTimer_Tick(object sender, EventArgs e)
        {
            // Polls the computed travel every second from load until closing; readDeviceValues
            // skips the request while the previous one is unanswered.
            readDeviceValues();
        }

        protected void m_ctrlNumericSliderNormalizedPositioningValue_valueChangedEvent(object sender, EventArgs e)
        {
            // Only records that a valid edit happened. communicateNominalPositionValueChange sends
            // the value, and m_Timer runs it every second only while the manual level is on, so
            // edits made while the level is off wait until it is on again.
            if (m_ctrlTextBoxNormalizedPositioningValue.hasValidValue)
            {
                m_bNominalPositionValueEventValueChanged = true;
            }
        }

        protected void m_ctrlTextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marks the event handled and forces the menu closed, so the empty context menus set
            // in the constructor never appear; because the sender is cast to TextBox, this handler
            // works only for TextBox controls.
            e.Handled = true;

            ((TextBox)sender).ContextMenu.IsOpen = false;
        }
    }
}
