/*
 * Runs a WPF dialog for a device's manual level, with the device type (3374 or 5824) given in
 * gerät, and talks to the device only through the asynchronous reads and writes of an
 * IEasyCommunicationAdapter. Window_Loaded subscribes to the adapter's read, write and error
 * events, issues the first reads and starts a 1000 ms timer that keeps polling live values.
 * Results come back in m_CommunicationAdapter_readAsyncResultEvent, which formats them into
 * dependency properties and updates the controls. Turning the manual level on starts a 500 ms
 * timer that repeats the trigger write every 5000 ms and sends edited slider values at most once
 * per second. Every read or write raises m_nAusstehendeKommunikation, each result lowers it and an
 * error clears it, and closing waits until it reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CommonWPFControls;
using System.Globalization;
using System.Windows.Threading;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaktionslogik für CDialogHandebene5824.xaml
    /// </summary>
    public partial class CDialogHandebene5824 : Window
    {
        #region Constants
        /// <summary>
        /// Cycle length of m_nMilliseconds. Once the counter reaches 5000 while the manual level is
        /// active, checkTriggerCommand writes 1 to commandTriggerTestMode and m_Timer_Tick wraps
        /// the counter back to 0. With 500 ms ticks the trigger therefore goes out on every tenth
        /// tick.
        /// </summary>
        protected const int TRIGGER_INTERVAL = 5000;                //Triggerintervall
        /// <summary>
        /// Interval of m_Timer, and the step added to both millisecond counters on each tick.
        /// </summary>
        protected const int TIMER_DURATION = 500;                   //Timerintervall
        /// <summary>
        /// Interval of m_GeraetewerteTimer, which re-reads live values. m_Timer_Tick also uses it
        /// as a modulus, so the three parameter writes are checked only when m_nMilliseconds is a
        /// multiple of 1000, which is every second 500 ms tick.
        /// </summary>
        protected const int GERAETEWERTE_TIMER_DURATION = 1000;     //Timerintervall für Werte vom Gerät
        protected const int ON = 1;
        protected const int OFF = 0;
        protected const int NOTHING = 0;
        /// <summary>
        /// Codes written to commandSwitchGivePositionNotice by the three mutually exclusive stem
        /// buttons. 0 is written when one of them is switched off.
        /// </summary>
        protected const int STEM_RETRACT = 1;
        protected const int STEM_EXTEND = 2;
        protected const int STEM_NORMINAL = 4;
        /// <summary>
        /// Codes written to commandSwitchStackMovement by the three mutually exclusive feedback
        /// buttons. 0 is written on switch-off.
        /// </summary>
        protected const int NORMALIZED_POSITION_FEEDBACK = 1;
        protected const int ABSOLUT_POSITION_FEEDBACK = 2;
        protected const int ISSUE_ERROR_MESSAGE = 4;
        /// <summary>
        /// Reply strings compared exactly against a read's Value, each in an integer and a float
        /// spelling. A match shows NICHT_VORHANDEN or "?" in place of a formatted number.
        /// </summary>
        protected const string TV_SENSORBRUCH = "3000";
        protected const string TV_SENSORBRUCH_FLOAT = "300.0";
        protected const string TV_SENSORWERT_NICHT_ERFASST = "3001";
        protected const string TV_SENSORWERT_NICHT_ERFASST_FLOAT = "300.1";
        protected const string TV_UNDEFINIERT = "3002";
        protected const string TV_UNDEFINIERT_FLOAT = "300.2";
        /// <summary>
        /// Digits kept after the decimal point by formatString: 1 for percent values, 2 for the
        /// position feedback shown in volt or milliampere.
        /// </summary>
        protected const int LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES = 1;
        protected const int LENGTH_BEHIND_COMMA_FOR_NON_PERCENT_VALUES = 2;
        protected const string EINHEIT_VOLT = "V";
        protected const string EINHEIT_MILLI_AMPERE = "mA";
        /// <summary>
        /// Compared with gerät to choose which outputs are visible and whether the control
        /// deviation is also read from the device.
        /// </summary>
        protected const string GERAET_3374 = "3374";
        protected const string GERAET_5824 = "5824";
        protected const string NICHT_VORHANDEN = "---";

        /// <summary>
        /// Grace period in ms after the manual level is switched on. A status reply of "0" only
        /// switches the level back off once m_nMillisekundenNachHandebenenaktivierung exceeds this
        /// value, which first happens on the fifth 500 ms tick (2500 ms).
        /// </summary>
        protected const int REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG = 2000;
        #endregion
        #region Member
        /// <summary>
        /// Runs only while the manual level is on. It is started in buttonEnableManualLevel_Click
        /// and stopped on switch-off and on the final close; it drives the trigger repeats and the
        /// parameter writes.
        /// </summary>
        protected DispatcherTimer m_Timer;                                      //Timer für Triggerbefehl
        /// <summary>
        /// Started at the end of Window_Loaded and stopped in Window_Closing; each tick calls
        /// readDeviceValues.
        /// </summary>
        protected DispatcherTimer m_GeraetewerteTimer;                          //Timer für Geräteparameter
        /// <summary>
        /// Last values sent for the three editable parameters. They start as NaN, and NaN compares
        /// unequal to every double, so the first valid value of each control always passes the
        /// difference check.
        /// </summary>
        protected double m_fLastPositionValue = double.NaN;                             //Wert Abtrigger-Signal
        protected double m_fLastNormalizedPositionFeedbackValue = double.NaN;           //Wert Normierte Stellungsmeldung
        protected double m_fLastAbsolutePositionFeedbackValue = double.NaN;             //Wert absolute Stellungsmeldung
        protected IApplicationInfo m_ApplicationInfo;                           //IXRIRIO Anwendungsinformationen (z.B. Sprache)
        protected IEasyCommunicationAdapter m_CommunicationAdapter;             //Kommunikations-Schnittstelle
        protected IMessageBoxProvider m_MessageBoxProvider;                     //Message-Box-Schnittstelle
        /// <summary>
        /// 1 by default, and 2 once commandEinheitStellungsmeldung reads non-zero. Absolute
        /// feedback values are multiplied by it when written and divided by it when read; for
        /// example, 4.5 on screen is written as 9.
        /// </summary>
        protected int m_nStellungsmeldungsTeiler = 1;                           //Teiler für Parameter im 5824
        /// <summary>
        /// Counts 0 to 5000 in 500 ms steps while m_Timer runs and is reset after reaching
        /// TRIGGER_INTERVAL. Stopping the timer does not reset it.
        /// </summary>
        protected int m_nMilliseconds;                                          //Haltet Anzahl m_Timer.Ticks als Millisekunden
        /// <summary>
        /// Latest numeric set value and stroke. Both must be non-NaN before
        /// berechneRegelabweichungInProzentIm5824 computes their difference.
        /// </summary>
        protected double m_fLetzterStellwertInProzent = double.NaN;             //Letzer Stellwert in Prozent
        protected double m_fLetzerHubInProzent  = double.NaN;                   //Letzter Hub in Prozent
        /// <summary>
        /// Must be set before the window loads: Window_Loaded uses it for button visibility, and
        /// readDeviceValues uses it for the extra deviation read. Any value other than the two
        /// GERAET constants leaves visibility as the markup defines it.
        /// </summary>
        public    string gerät { get; set; }                                    //Typangabe des Geräts (3374/5824)
        /// <summary>
        /// Becomes DialogResult when the close button is pressed; the error handler sets it to
        /// false.
        /// </summary>
        protected bool m_bReturnCode;                                           //Rückgabewert
        /// <summary>
        /// True between switching the manual level on and off. It gates the trigger repeats and
        /// decides which branch a status reply takes.
        /// </summary>
        protected bool m_bManualLevelActivatedOnClick;                          //Variable gibt an, ob Handebene durch Button aktiviert wurde (1=ja/0/=nein)

        /// <summary>
        /// -1 means the counter is not running. It is set to 0 on activation and grows by 500 per
        /// m_Timer tick, so after five ticks it is 2500 and exceeds
        /// REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG.
        /// </summary>
        protected int m_nMillisekundenNachHandebenenaktivierung = -1;           //Beinhaltet die Anzahl der Ticks des Triggertimers (in ms) nachdem die Handebene aktiviert wurde.

        /// <summary>
        /// Raised before every readAsync and writeAsync in this class, lowered by each read or
        /// write result, and zeroed by the error handler. Window_Closing keeps the window open
        /// while it is above 0.
        /// </summary>
        protected int m_nAusstehendeKommunikation;                              //Gibt an, wie viele Befehle bzgl. der Getriebeparameter noch zu senden sind.
        /// <summary>
        /// Once this is true, every read or write result and the error handler call Close again.
        /// The window then closes on the first attempt that finds no pending traffic.
        /// </summary>
        protected bool m_bFensterSchliessen;                                    //Wird der Schließen-Button gedrückt, wird dieser Wert auf true gesetzt und das Fenster geschlossen, wenn alle ausstehenden Kommunikationen abgeschlossen wurden.

        /// <summary>
        /// Item names used as keys for every read and write and compared with the item of each
        /// result. They must be set before Window_Loaded; only commandEinheitStellungsmeldung is
        /// checked for null or empty before use.
        /// </summary>
        public string commandTriggerTestMode { get; set; }                      //Auswahl (Write): Setzen Einstellung Trigger (Abfrage)
        public string commandStatusWorkingLevel { get; set; }                   //Auswahl (Read): Status der Handebene
        public string commandStellwertInProzent { get; set; }                   //Auswahl (Read): Stellwert in Prozent
        public string commandMeasuredValueActuator { get; set; }                //Auswahl (Read): Gemessener Hubwert des Antriebs
        public string commandRegelabweichungInProzent { get; set; }             //Auswahl (Read): Regelabweichung in Prozent
        public string commandHubAntriebInProzent { get; set; }
        public string commandMeasuredValuePositionNoticeInPercent { get; set; } //Auswahl (Read): Gemessener Wert der prozentualen Stellungsmeldung (über Profibus)
        public string commandMeasuredValuePositionNoticeInVolt { get; set; }    //Auswahl (Read): Gemessener Wert der absoluten Stellungsmeldung (darf nur über Profibus lesbar sein)
        public string commandParameterNorminalHandMeasuredValueInPercent { get; set; } //Auswahl (Write): Einstellen des normierten Stellwertes
        public string commandParameterNorminalHandNotificationInPercent { get; set; }  //Auswahl (Write): Einstellen der normierten Stellungsmeldung
        public string commandAbsoluteHandMeasuredValueInVolt { get; set; }      //Auswahl (Write): Einstellen der absoluten Stellungsmeldung
        public string commandEinheitStellungsmeldung { get; set; }              //Auswahl (Read): Ob Parameter im 5824 mit Faktor 2 angegeben werden muss
        public string commandSwitchHandMode { get; set; }                       //Auswahl (Write): Aktivieren der Handebene
        public string commandSwitchStackMovement { get; set; }                  //Auswahl (Write): Schaltflächen für Stellungsmeldung
        public string commandSwitchGivePositionNotice { get; set; }             //Auswahl (Write): Schaltflächen für Anzeige
        public string commandBinaerausgang { get; set; }                        //Auswahl (Write): Schaltflächen binäre Ausgänge
        public string commandSwitchGiveLEDOperating { get; set; }               //Auswahl (Write): Gelbe LED aktiv(LED wird gelb angezeigt)
        public string commandSwitchGivLEDError { get; set; }                    //Auswahl (Write): Rote LED aktiv(LED wird rot angezeigt)

        /// <summary>
        /// Item names whose read is in flight. readDeviceValues adds an item only if it is absent
        /// and the read handler removes it, so a slow device has at most one outstanding read per
        /// live value.
        /// </summary>
        protected System.Collections.Generic.List<String> m_ListAusstehendeLeseKommandos;
        /// <summary>
        /// Write counterpart, used only for the trigger repeat and the three parameter writes. The
        /// write handler removes entries, and the error handler clears both lists.
        /// </summary>
        protected System.Collections.Generic.List<String> m_ListAusstehendeSchreibKommandos;
        #endregion
        #region Members for Bugfix that disables value writing after getting value
        /// <summary>
        /// Each pair belongs to one editable parameter. The Disable flag is true only while a read
        /// result is being assigned to the control. The Changed flag is set by the control's
        /// value-changed handler and cleared once the new value has been written.
        /// </summary>
        protected bool m_bDisableNominalPositionValueEventWhileWriting;
        protected bool m_bNominalPositionValueEventValueChanged;
        protected bool m_bDisableNormalizedPositionFeedbackValueWhileWriting;
        protected bool m_bNormalizedPositionFeedbackValueChanged;
        protected bool m_bDisableAbsolutePositionFeedbackWhileWriting;
        protected bool m_bAbsolutePositionFeebackValueChanged;
        #endregion
        #region dependency bindings, readonly values data
        /// <summary>
        /// String display values for the live readings, filled by the read handler after
        /// formatting. Each shows "100" until its first result arrives.
        /// </summary>
        public static DependencyProperty valueActuatorTravelProperty = DependencyProperty.Register(
    "valueActuatorTravel",
    typeof(string), typeof(CDialogHandebene5824),
    new FrameworkPropertyMetadata("100"));

        public string valueActuatorTravel
        {
            get { return (string)GetValue(valueActuatorTravelProperty); }
            set { SetValue(valueActuatorTravelProperty, value); }
        }

        public static DependencyProperty valueValvePositionFeedbackPercentProperty = DependencyProperty.Register(
            "valueValvePositionFeedbackPercent",
            typeof(string), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata("100"));

        public string valueValvePositionFeedbackPercent
        {
            get { return (string)GetValue(valueValvePositionFeedbackPercentProperty); }
            set { SetValue(valueValvePositionFeedbackPercentProperty, value); }
        }

        public static DependencyProperty valueValvePositionFeedbackVoltProperty = DependencyProperty.Register(
            "valueValvePositionFeedbackVolt",
            typeof(string), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata("100"));

        public string valueValvePositionFeedbackVolt
        {
            get { return (string)GetValue(valueValvePositionFeedbackVoltProperty); }
            set { SetValue(valueValvePositionFeedbackVoltProperty, value); }
        }

        /// <summary>
        /// Set either from the device's own reading, which is requested only for 3374, or by
        /// berechneRegelabweichungInProzentIm5824.
        /// </summary>
        public static DependencyProperty wertRegelabweichungInProzentProperty = DependencyProperty.Register(
            "wertRegelabweichungInProzent",
            typeof(string), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata("100"));

        public string wertRegelabweichungInProzent
        {
            get { return (string)GetValue(wertRegelabweichungInProzentProperty); }
            set { SetValue(wertRegelabweichungInProzentProperty, value); }
        }

        public static DependencyProperty wertStellwertInProzentProperty = DependencyProperty.Register(
            "wertStellwertInProzent",
            typeof(string), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata("100"));

        public string wertStellwertInProzent
        {
            get { return (string)GetValue(wertStellwertInProzentProperty); }
            set { SetValue(wertStellwertInProzentProperty, value); }
        }

        //controlAktivierungProperty
        protected static DependencyProperty controlAktivierungProperty = DependencyProperty.Register(
            "controlAktivierung",
            typeof(bool), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// False while the manual level is off or after an error, true once a status reply confirms
        /// the level. Window_Loaded, the status branch and the error handler are the only places in
        /// this class that set it.
        /// </summary>
        protected bool controlAktivierung
        {
            get { return (bool)GetValue(controlAktivierungProperty); }
            set { SetValue(controlAktivierungProperty, value); }
        }

        //iconEnableManualLevelImageSourceProperty-Icon im Fenster anzeigen bzw. ausblenden
        public static DependencyProperty iconEnableManualLevelImageSourceProperty = DependencyProperty.Register(
            "iconEnableManualLevelImageSource",
            typeof(ImageSource), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The icon properties are dependency properties, so a handler that swaps an icon updates
        /// the window at once. setDefaultImages resets the toggle icons to iconInactiv.
        /// </summary>
        public ImageSource iconEnableManualLevelImageSource
        {
            get { return (ImageSource)GetValue(iconEnableManualLevelImageSourceProperty); }
            set { SetValue(iconEnableManualLevelImageSourceProperty, value); }
        }

        //iconActuatorStemRetractsImageSourceProperty-Icon im Fenster anzeigen bzw. ausblenden
        public static DependencyProperty iconActuatorStemRetractsImageSourceProperty = DependencyProperty.Register(
            "iconActuatorStemRetractsImageSource",
            typeof(ImageSource), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconActuatorStemRetractsImageSource
        {
            get { return (ImageSource)GetValue(iconActuatorStemRetractsImageSourceProperty); }
            set { SetValue(iconActuatorStemRetractsImageSourceProperty, value); }
        }

        //iconActuatorStemExtendsImageSourceProperty-Icon im Fenster anzeigen bzw. ausblenden
        public static DependencyProperty iconActuatorStemExtendsImageSourceProperty = DependencyProperty.Register(
            "iconActuatorStemExtendsImageSource",
            typeof(ImageSource), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconActuatorStemExtendsImageSource
        {
            get { return (ImageSource)GetValue(iconActuatorStemExtendsImageSourceProperty); }
            set { SetValue(iconActuatorStemExtendsImageSourceProperty, value); }
        }

        //iconNormalizedPositioningValueImageSourceProperty-Icon im Fenster anzeigen bzw. ausblenden
        public static DependencyProperty iconNormalizedPositioningValueImageSourceProperty = DependencyProperty.Register(
            "iconNormalizedPositioningValueImageSource",
            typeof(ImageSource), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconNormalizedPositioningValueImageSource
        {
            get { return (ImageSource)GetValue(iconNormalizedPositioningValueImageSourceProperty); }
            set { SetValue(iconNormalizedPositioningValueImageSourceProperty, value); }
        }

        //iconValvePositionFeedbackPercentImageSourceProperty-Icon im Fenster anzeigen bzw. ausblenden
        public static DependencyProperty iconValvePositionFeedbackPercentImageSourceProperty = DependencyProperty.Register(
            "iconValvePositionFeedbackPercentImageSource",
            typeof(ImageSource), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Not reset by setDefaultImages. The percent feedback read sets it to iconSensorBreak on a
        /// sensor-break reply and to null on a normal value.
        /// </summary>
        public ImageSource iconValvePositionFeedbackPercentImageSource
        {
            get { return (ImageSource)GetValue(iconValvePositionFeedbackPercentImageSourceProperty); }
            set { SetValue(iconValvePositionFeedbackPercentImageSourceProperty, value); }
        }
        
        //iconNormalizedPositionFeedbackImageSourceProperty-Icon im Fenster anzeigen bzw. ausblenden
        public static DependencyProperty iconNormalizedPositionFeedbackImageSourceProperty = DependencyProperty.Register(
            "iconNormalizedPositionFeedbackImageSource",
            typeof(ImageSource), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconNormalizedPositionFeedbackImageSource
        {
            get { return (ImageSource)GetValue(iconNormalizedPositionFeedbackImageSourceProperty); }
            set { SetValue(iconNormalizedPositionFeedbackImageSourceProperty, value); }
        }

        //iconAbsolutePositionFeedbackImageSourceProperty-Icon im Fenster anzeigen bzw. ausblenden
        public static DependencyProperty iconAbsolutePositionFeedbackImageSourceProperty = DependencyProperty.Register(
            "iconAbsolutePositionFeedbackImageSource",
            typeof(ImageSource), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconAbsolutePositionFeedbackImageSource
        {
            get { return (ImageSource)GetValue(iconAbsolutePositionFeedbackImageSourceProperty); }
            set { SetValue(iconAbsolutePositionFeedbackImageSourceProperty, value); }
        }

        //iconIssueErrorMessageImageSourceProperty-Icon im Fenster anzeigen bzw. ausblenden
        public static DependencyProperty iconIssueErrorMessageImageSourceProperty = DependencyProperty.Register(
            "iconIssueErrorMessageImageSource",
            typeof(ImageSource), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconIssueErrorMessageImageSource
        {
            get { return (ImageSource)GetValue(iconIssueErrorMessageImageSourceProperty); }
            set { SetValue(iconIssueErrorMessageImageSourceProperty, value); }
        }

        //iconBinaerausgangImageSourceProperty-Icon im Fenster anzeigen bzw. ausblenden
        public static DependencyProperty iconBinaerausgangImageSourceProperty = DependencyProperty.Register(
            "iconBinaerausgangImageSource",
            typeof(ImageSource), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconBinaerausgangImageSource
        {
            get { return (ImageSource)GetValue(iconBinaerausgangImageSourceProperty); }
            set { SetValue(iconBinaerausgangImageSourceProperty, value); }
        }

        //iconLEDYellowImageSourceProperty-Icon im Fenster anzeigen bzw. ausblenden
        public static DependencyProperty iconLEDYellowImageSourceProperty = DependencyProperty.Register(
            "iconLEDYellowImageSource",
            typeof(ImageSource), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconLEDYellowImageSource
        {
            get { return (ImageSource)GetValue(iconLEDYellowImageSourceProperty); }
            set { SetValue(iconLEDYellowImageSourceProperty, value); }
        }

        //iconLEDRedImageSourceProperty-Icon im Fenster anzeigen bzw. ausblenden
        public static DependencyProperty iconLEDRedImageSourceProperty = DependencyProperty.Register(
            "iconLEDRedImageSource",
            typeof(ImageSource), typeof(CDialogHandebene5824),
            new FrameworkPropertyMetadata(null));

        public ImageSource iconLEDRedImageSource
        {
            get { return (ImageSource)GetValue(iconLEDRedImageSourceProperty); }
            set { SetValue(iconLEDRedImageSourceProperty, value); }
        }
        /// <summary>
        /// Plain properties without change notification that supply the pictures copied into the
        /// dependency properties above. iconInactiv must be set before Loaded, because
        /// setDefaultImages copies it into every toggle icon.
        /// </summary>
        public ImageSource iconActiv { get; set; }
        public ImageSource iconInactiv { get; set; }
        public ImageSource iconArrowDown { get; set; }
        public ImageSource iconArrowUPAndDown { get; set; }
        public ImageSource iconArrowUP { get; set; }
        public ImageSource iconSensorBreak { get; set; }

        #endregion

        #region Publics
        /// <summary>
        /// Only wires things up: the timers are created but not started, and no adapter event is
        /// subscribed until Window_Loaded.
        /// </summary>
        public CDialogHandebene5824(IEasyCommunicationAdapter a_CommunicationAdapter, IMessageBoxProvider a_MessageBoxProvider, IApplicationInfo a_ApplicationInfo)
        {
            // Must run first, because it creates the named controls used below.
            InitializeComponent();

            this.Icon = Application.Current.MainWindow.Icon;

            // Lets bindings in the window's markup resolve against this window's own properties.
            this.DataContext = this;

            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider = a_MessageBoxProvider;
            m_ApplicationInfo = a_ApplicationInfo;

            m_ListAusstehendeLeseKommandos = new System.Collections.Generic.List<String>();
            m_ListAusstehendeSchreibKommandos = new System.Collections.Generic.List<String>();

            m_Timer = new System.Windows.Threading.DispatcherTimer();
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, TIMER_DURATION);

            m_GeraetewerteTimer = new System.Windows.Threading.DispatcherTimer();
            m_GeraetewerteTimer.Tick += new EventHandler(m_GeraetewerteTimer_Tick);
            m_GeraetewerteTimer.Interval = new TimeSpan(0, 0, 0, 0, GERAETEWERTE_TIMER_DURATION);

            //Kontextmenüs entfernen
            m_ctrlTextBoxAbsolutePositionFeedback.ContextMenu = new ContextMenu();
            // An empty ContextMenu, together with m_ctrlTextBox_ContextMenuOpening, keeps the text
            // boxes from showing their standard menu.
            m_ctrlTextBoxActuatorTravel.ContextMenu = new ContextMenu();
            m_ctrlTextBoxNormalizedPositionFeedback.ContextMenu = new ContextMenu();
            m_ctrlTextBoxNormalizedPositioningValue.ContextMenu = new ContextMenu();
            m_ctrlTextBoxValvePositionFeedbackPercent.ContextMenu = new ContextMenu();
            m_ctrlTextBoxValvePositionFeedbackVolt.ContextMenu = new ContextMenu();
        }
        #endregion

        /// <summary>
        /// Startup order: translations and default icons come first, then the controls are locked
        /// and the adapter events subscribed before any read is issued, so no result arrives
        /// without a handler. The first reads are the position-feedback unit, the live values, the
        /// three parameters and the manual-level status. The live-value poll timer starts last.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        { 
            //Fenstertexte übersetzen
            translateWindow();

            //Bilder auf Standardeinstellung setzen
            setDefaultImages();

            //Benutzereinstellungen sperren
            controlAktivierung = false;

            //Kommunikationsschnittstellen aktivieren
            m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;
            // These handlers are attached here and detached only in the final branch of
            // Window_Closing.
            m_CommunicationAdapter.readAsyncResultEvent += new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
            m_CommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent += new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);


            //Testknöpfe sperren
            m_ctrlGroupBoxTest.Visibility = Visibility.Collapsed;

            //Ausgänge sperren
            m_ctrlGroupBoxOutputs.Visibility = Visibility.Collapsed;

            //Schaltflächensichtbarkeit setzen 
            setzeSchaltflaechenSichtbarkeit();

            #region get commands

            // Stellungsmeldungs-Einheit
            leseEinheitStellungsmeldung();

            //Gerätewerte lesen
            readDeviceValues();

            //Geräteparameter lesen
            readDeviceParameters();

            // Status der Handebene lesen
            m_nAusstehendeKommunikation++;
            // The status read is not entered in the pending list. Its reply reaches the status
            // branch of the read handler, and because m_bManualLevelActivatedOnClick is still
            // false there, it resets the icons and keeps the controls locked.
            m_CommunicationAdapter.readAsync(commandStatusWorkingLevel);

            #endregion get commands

            //Geräte-Messwerte abfragen 
            m_GeraetewerteTimer.Start();
        }

        /// <summary>
        /// Sets the language from the application info before translating, then overwrites headers
        /// and labels with resource strings. Every toggle button starts with the strAUS text,
        /// matching its unchecked state.
        /// </summary>
        protected void translateWindow()
        {
            //get language ID to use desired language
            CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);

            //translates all controls
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            this.Title = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");

            //translate all stuff
            m_ctrlGroupBoxEnableManualLevel.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
            m_ctrlLabelEnableManualLevel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneFreigabeDerHandebene");
            m_ctrlButtonEnableManualLevel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelStellwert.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellwert");

            m_ctrlLabelRegelabweichung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneRegeldifferenz");

            m_ctrlGroupBoxStemAdjustment.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubverstellung");
            m_ctrlLabelActuatorTravel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubAntrieb");
            m_ctrlLabelActuatorStemRetracts.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeEinfahren");
            m_ctrlButtonActuatorStemRetracts.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelActuatorStemExtends.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeAusfahren");
            m_ctrlButtonActuatorStemExtends.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelNormalizedPositioningValue.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierterStellwert");
            m_ctrlButtonNormalizedPositioningValue.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");

            m_ctrlGroupBoxValvePositionFeedback.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellungsmeldung");
            m_ctrlLabelValvePositionFeedbackPercent.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellungsmeldung");
            m_ctrlLabelValvePositionFeedbackVolt.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellungsmeldung");
            m_ctrlLabelNormalizedPositionFeedback.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierteStellungsmeldung");
            m_ctrlButtonNormalizedPositionFeedback.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelAbsolutePositionFeedback.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAbsoluteStellungsmeldung");
            m_ctrlButtonAbsolutePositionFeedback.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelIssueErrorMessage.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneFehlermeldungAusgeben");
            m_ctrlButtonIssueErrorMessage.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");


            m_ctrlGroupBoxOutputs.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAusgaenge");
            m_ctrlLabelBinaerausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneBinaerausgang");
            m_ctrlButtonBinaerausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            // The two LED labels get fixed text rather than a resource string.
            m_ctrlLabelLEDYellow.Content = "Gelbe LED an";
            m_ctrlButtonLEDYellow.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelLEDRed.Content = "Rote LED an";
            m_ctrlButtonLEDRed.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
        }

        /// <summary>
        /// Resets each toggle icon to iconInactiv; the percent feedback icon is left unchanged.
        /// </summary>
        protected void setDefaultImages()
        {
            this.iconEnableManualLevelImageSource = this.iconInactiv;
            this.iconActuatorStemRetractsImageSource = this.iconInactiv;
            this.iconActuatorStemExtendsImageSource = this.iconInactiv;
            this.iconNormalizedPositioningValueImageSource = this.iconInactiv;
            this.iconNormalizedPositionFeedbackImageSource = this.iconInactiv;
            this.iconAbsolutePositionFeedbackImageSource = this.iconInactiv;
            this.iconIssueErrorMessageImageSource = this.iconInactiv;
            this.iconBinaerausgangImageSource = this.iconInactiv;
            this.iconLEDYellowImageSource = this.iconInactiv;
            this.iconLEDRedImageSource = this.iconInactiv;
        }

        /// <summary>
        /// Repeats the trigger write with value 1 while the manual level is on and m_nMilliseconds
        /// has reached 5000. The pending-list check skips the write while the previous repeat is
        /// still unanswered. Adding the item also keeps Window_Closing waiting until the write
        /// handler removes it. The trigger writes issued on activation, deactivation and close do
        /// not go through this list.
        /// </summary>
        protected void checkTriggerCommand()
        {
            if (m_bManualLevelActivatedOnClick)
            {
                if (m_nMilliseconds >= TRIGGER_INTERVAL)
                {
                    //Trigger muss in ausstehenden Kommunikationen enthalten sein damit dieser in dem WriteResultEvent verarbeitet wird. 
                    //Gibt die Prüfung false, wird das folgende Kommando deshalb nicht ausgeführt.
                    if (false == m_ListAusstehendeSchreibKommandos.Contains(commandTriggerTestMode))
                    {
                        m_nAusstehendeKommunikation++;
                        m_ListAusstehendeSchreibKommandos.Add(commandTriggerTestMode);
                        m_CommunicationAdapter.writeAsync(commandTriggerTestMode, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the unit only when a command name is set. Without one, m_nStellungsmeldungsTeiler
        /// stays 1 and the unit labels stay as the markup defines them.
        /// </summary>
        protected void leseEinheitStellungsmeldung()
        {
            if (false == String.IsNullOrEmpty(commandEinheitStellungsmeldung))
            {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.readAsync(commandEinheitStellungsmeldung);
            }
        }

        /// <summary>
        /// Called once on load and then every 1000 ms. Each live value is read only when no earlier
        /// read of the same item is still pending, so a device slower than the poll does not pile
        /// up requests. The deviation is read only for 3374; the read handler's local computation
        /// covers every device type.
        /// </summary>
        protected void readDeviceValues()
        {
            //only read item again if not already used even if result has not arrived yet
            if (false == m_ListAusstehendeLeseKommandos.Contains(commandStellwertInProzent))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeLeseKommandos.Add(commandStellwertInProzent);
                m_CommunicationAdapter.readAsync(commandStellwertInProzent);
            }
            if (false == m_ListAusstehendeLeseKommandos.Contains(commandMeasuredValueActuator))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeLeseKommandos.Add(commandMeasuredValueActuator);
                m_CommunicationAdapter.readAsync(commandMeasuredValueActuator);
            }

            if (gerät == GERAET_3374)
            {
                //regelabweichung
                //only read item again if not already used even if result has not arrived yet
                if (false == m_ListAusstehendeLeseKommandos.Contains(commandRegelabweichungInProzent))
                {
                    m_nAusstehendeKommunikation++;
                    m_ListAusstehendeLeseKommandos.Add(commandRegelabweichungInProzent);
                    m_CommunicationAdapter.readAsync(commandRegelabweichungInProzent);
                }
            }

            if (false == m_ListAusstehendeLeseKommandos.Contains(commandMeasuredValuePositionNoticeInPercent))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeLeseKommandos.Add(commandMeasuredValuePositionNoticeInPercent);
                m_CommunicationAdapter.readAsync(commandMeasuredValuePositionNoticeInPercent);
            }
            if (false == m_ListAusstehendeLeseKommandos.Contains(commandMeasuredValuePositionNoticeInVolt))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeLeseKommandos.Add(commandMeasuredValuePositionNoticeInVolt);
                m_CommunicationAdapter.readAsync(commandMeasuredValuePositionNoticeInVolt);
            }
        }

        /// <summary>
        /// Reads the three editable parameters once so the sliders start at the device's values.
        /// These reads bypass the pending list and are called only from Window_Loaded.
        /// </summary>
        protected void readDeviceParameters()
        {
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandParameterNorminalHandMeasuredValueInPercent);
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandParameterNorminalHandNotificationInPercent);
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandAbsoluteHandMeasuredValueInVolt);
        }

        /// <summary>
        /// Formatiert den String auf die gewünschte Nachkommastellenanzahl
        /// </summary>
        /// <param name="a_strInputString"> zu formatierender String</param>
        /// <param name="a_nLengthBehindComma"> Anzahl der Nachkommastellen</param>
        protected string formatString(string a_strInputString, int a_nLengthBehindComma)
        {
            // Truncates or pads a decimal string that uses '.' as separator; it does not round.
            // With 1 digit, "12.345" has its point at 2 and length 6 ≥ 2+3, so Substring(0, 4)
            // gives "12.3", and "7" has no point and becomes "7.0". With 2 digits, "12.3" is too
            // short and is padded to "12.30". A null input is returned as null.
            string strOutputString = a_strInputString;
            if (null != a_strInputString)
            {
                if (a_strInputString.Contains("."))
                {
                    int nPointPosition = a_strInputString.IndexOf(".");
                    // A leading point (position 0) fails the first test and falls through to
                    // padding, which targets only digits+1 characters. With 1 digit, ".55"
                    // therefore stays ".55".
                    if (0 < nPointPosition
                        && a_strInputString.Length >= (nPointPosition + (a_nLengthBehindComma + 2)))
                    {
                        strOutputString = a_strInputString.Substring(0, nPointPosition + (a_nLengthBehindComma + 1));
                    }
                    else
                    {
                        while (strOutputString.Length < nPointPosition + (a_nLengthBehindComma + 1))
                        {
                            strOutputString += "0";
                        }
                    }

                }
                else if (0 < a_nLengthBehindComma)
                {
                    strOutputString += ".";
                    for (int nCount = 0; nCount < a_nLengthBehindComma; nCount++) 
                    {
                        strOutputString += "0";
                    }
                }
            }
            return strOutputString;
        }

        /// <summary>
        /// Called from m_Timer_Tick once a second while the manual level is on. It writes the
        /// slider value only when: no read result is being assigned, no earlier write of this item
        /// is pending, the user changed the value, and the value is valid and differs from the last
        /// one sent. After sending, it remembers the value and clears the changed flag, so a slider
        /// left untouched causes no further writes.
        /// </summary>
        protected void communicateNominalPositionValueChange()
        {
            if (false == m_bDisableNominalPositionValueEventWhileWriting)
            {
                if (false == m_ListAusstehendeSchreibKommandos.Contains(commandParameterNorminalHandMeasuredValueInPercent))
                {
                    if (true == m_bNominalPositionValueEventValueChanged)
                    {
                        if (m_fLastPositionValue != m_ctrlTextBoxNormalizedPositioningValue.Value
                            && m_ctrlTextBoxNormalizedPositioningValue.hasValidValue)
                        {
                            m_nAusstehendeKommunikation++;
                            m_ListAusstehendeSchreibKommandos.Add(commandParameterNorminalHandMeasuredValueInPercent);
                            m_CommunicationAdapter.writeAsync(commandParameterNorminalHandMeasuredValueInPercent, (Double)m_ctrlTextBoxNormalizedPositioningValue.Value);
                            m_fLastPositionValue = m_ctrlTextBoxNormalizedPositioningValue.Value;
                            m_bNominalPositionValueEventValueChanged = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same gating as the nominal position write, applied to the normalized position feedback
        /// parameter.
        /// </summary>
        protected void communicateNormalizedPositionFeedbackChange()
        {
            if (false == m_bDisableNormalizedPositionFeedbackValueWhileWriting)
            {
                if (false == m_ListAusstehendeSchreibKommandos.Contains(commandParameterNorminalHandNotificationInPercent))
                {
                    if (true == m_bNormalizedPositionFeedbackValueChanged)
                    {
                        if (m_fLastNormalizedPositionFeedbackValue != m_ctrlTextBoxNormalizedPositionFeedback.Value
                            && m_ctrlTextBoxNormalizedPositionFeedback.hasValidValue)
                        {
                            m_nAusstehendeKommunikation++;
                            m_ListAusstehendeSchreibKommandos.Add(commandParameterNorminalHandNotificationInPercent);
                            m_CommunicationAdapter.writeAsync(commandParameterNorminalHandNotificationInPercent, (Double)m_ctrlTextBoxNormalizedPositionFeedback.Value);
                            m_fLastNormalizedPositionFeedbackValue = m_ctrlTextBoxNormalizedPositionFeedback.Value;
                            m_bNormalizedPositionFeedbackValueChanged = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same gating again, but the value is multiplied by m_nStellungsmeldungsTeiler before
        /// writing. For example, 6.5 on the slider goes out as 13 when the unit read was non-zero.
        /// The unscaled value is what gets remembered.
        /// </summary>
        protected void communicateAbsolutePositionFeedbackChange()
        {
            if (false == m_bDisableAbsolutePositionFeedbackWhileWriting)
            {
                if (false == m_ListAusstehendeSchreibKommandos.Contains(commandAbsoluteHandMeasuredValueInVolt))
                {
                    if (true == m_bAbsolutePositionFeebackValueChanged)
                    {
                        if (m_fLastAbsolutePositionFeedbackValue != m_ctrlTextBoxAbsolutePositionFeedback.Value
                            && m_ctrlTextBoxAbsolutePositionFeedback.hasValidValue)
                        {
                            m_nAusstehendeKommunikation++;
                            m_ListAusstehendeSchreibKommandos.Add(commandAbsoluteHandMeasuredValueInVolt);
                            m_CommunicationAdapter.writeAsync(commandAbsoluteHandMeasuredValueInVolt, (Double)m_ctrlTextBoxAbsolutePositionFeedback.Value * m_nStellungsmeldungsTeiler);
                            m_fLastAbsolutePositionFeedbackValue = m_ctrlTextBoxAbsolutePositionFeedback.Value;
                            m_bAbsolutePositionFeebackValueChanged = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computes the control deviation locally as set value minus stroke, once both have been
        /// read. For example, 45.5 and 42.25 give 3.25, which is formatted to "3.2".
        /// Double.ToString uses the current culture, so a comma is replaced by '.' before
        /// formatString, which only recognizes '.'.
        /// </summary>
        protected void berechneRegelabweichungInProzentIm5824()
        {
            if (false == Double.IsNaN(m_fLetzerHubInProzent)
                && false == Double.IsNaN(m_fLetzterStellwertInProzent))
            {
                double fdifferenz = m_fLetzterStellwertInProzent - m_fLetzerHubInProzent;
                String stringdifferenz = fdifferenz.ToString().Replace(',', '.');
                wertRegelabweichungInProzent = formatString(stringdifferenz, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
            }
        }

        /// <summary>
        /// Sets a toggle button programmatically and runs the same logic as a user click, but only
        /// when the state actually changes. That guard stops the mutually exclusive buttons from
        /// calling each other endlessly. It also avoids sending a second 0 for a button that is
        /// already off.
        /// </summary>
        protected void simulateButtonClick(ToggleButton a_Button, bool a_bCheckButton)
        {
            if (a_Button.IsChecked != a_bCheckButton)
            {
                a_Button.IsChecked = a_bCheckButton;
                onButtonsStateChange(a_Button);
            }
        }

        /// <summary>
        /// Dispatches on the control's Name, so every new toggle button must be listed here; an
        /// unlisted name throws. The button text is set after the handler from IsChecked.Value,
        /// which needs the button to be checked or unchecked, not indeterminate.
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
                case "m_ctrlButtonNormalizedPositionFeedback":
                    buttonNormalizedPositionFeedback_Click();
                    break;
                case "m_ctrlButtonAbsolutePositionFeedback":
                    buttonAbsolutePositionFeedback_Click();
                    break;
                case "m_ctrlButtonIssueErrorMessage":
                    buttonIssueErrorMessage_Click();
                    break;
                case "m_ctrlButtonBinaerausgang":
                    buttonBinaerausgang_Click();
                    break;
                case "m_ctrlButtonLEDYellow":
                    buttonLEDYellow_Click();
                    break;
                case "m_ctrlButtonLEDRed":
                    buttonLEDRed_Click();
                    break;

                default:
                    throw new Exception();
            }

            //set buttontext to on or off
            setButtonText(a_Button);
        }

        protected void setButtonText(ToggleButton a_ToggleButton)
        {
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
        /// Branches on m_bManualLevelActivatedOnClick rather than on the button state, so each call
        /// toggles the level. Switching on writes trigger 1 and hand mode 1, starts the reaction
        /// counter at 0, reads the status to confirm, and starts m_Timer. The controls stay locked
        /// until that status reply arrives.
        /// </summary>
        protected void buttonEnableManualLevel_Click()
        {
            if (false == m_bManualLevelActivatedOnClick)
            {
                m_bManualLevelActivatedOnClick = true;

                //Trigger einschalten
                m_nAusstehendeKommunikation++;
                // Millisekunden-Ticker für Triggerausgabe starten
                m_nMillisekundenNachHandebenenaktivierung = 0;
                m_CommunicationAdapter.writeAsync(commandTriggerTestMode, 1);
                // Handebene aktivieren
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchHandMode, 1);
                // Status-Abfragen für Handebene starten
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.readAsync(commandStatusWorkingLevel);

                m_Timer.Start();

            }
            else
            {
                //disable picture on button
                this.iconEnableManualLevelImageSource = this.iconInactiv;

                //Schaltknöpfe deaktivieren
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                // Together with the call above, this unchecks every dependent button through
                // simulateButtonClick. Each button that was on sends its own 0 write before the
                // trigger is switched off.
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositionFeedback, false);
                simulateButtonClick(m_ctrlButtonAbsolutePositionFeedback, false);
                simulateButtonClick(m_ctrlButtonIssueErrorMessage, false);
                simulateButtonClick(m_ctrlButtonBinaerausgang, false);
                simulateButtonClick(m_ctrlButtonLEDYellow, false);
                simulateButtonClick(m_ctrlButtonLEDRed, false);

                //set all buttons to disabled
                m_bManualLevelActivatedOnClick = false;

                // The flag is cleared before the status read below, so its reply takes the
                // switch-off branch, which resets the icons and locks the controls. m_Timer stops,
                // ending the trigger repeats and the parameter writes.
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandTriggerTestMode, 0);

                // Millisekunden-Ticker beenden
                m_nMillisekundenNachHandebenenaktivierung = -1;

                // Status der Handebene abfragen
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.readAsync(commandStatusWorkingLevel);
                m_Timer.Stop();
            }
        }

        /// <summary>
        /// The three stem buttons share commandSwitchGivePositionNotice. Switching one on first
        /// unchecks the other two, whose handlers write 0, and then writes its own code, so the
        /// device sees 0 before the new mode. Switching off writes 0.
        /// </summary>
        protected void buttonActuatorStemRetracts_Click()
        {
            if (m_ctrlButtonActuatorStemRetracts.IsChecked.Value == true)
            {
                //set other buttons to false
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivePositionNotice, STEM_RETRACT);
                this.iconActuatorStemRetractsImageSource = this.iconArrowUP;
            }
            else
            {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivePositionNotice, 0);
                this.iconActuatorStemRetractsImageSource = this.iconInactiv;
            }
        }

        /// <summary>
        /// Same pattern as stem retract, using STEM_EXTEND and the down-arrow icon.
        /// </summary>
        protected void buttonActuatorStemExtends_Click()
        {
            if (m_ctrlButtonActuatorStemExtends.IsChecked.Value == true)
            {
                //set other buttons to false
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);

                this.iconActuatorStemExtendsImageSource = this.iconArrowDown;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivePositionNotice, STEM_EXTEND);
            }
            else
            {
                this.iconActuatorStemExtendsImageSource = this.iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivePositionNotice, 0);
            }
        }

        /// <summary>
        /// Same pattern, using STEM_NORMINAL and the up-and-down icon; the status reply "2"
        /// disables this button.
        /// </summary>
        protected void buttonNormalizedPositioningValue_Click()
        {
            if (m_ctrlButtonNormalizedPositioningValue.IsChecked.Value == true)
            {
                //set other buttons to false
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);

                this.iconNormalizedPositioningValueImageSource = this.iconArrowUPAndDown;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivePositionNotice, STEM_NORMINAL);
            }
            else
            {
                this.iconNormalizedPositioningValueImageSource = this.iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivePositionNotice, 0);
            }
        }

        /// <summary>
        /// The normalized feedback, absolute feedback and error message buttons form a second
        /// exclusive group on commandSwitchStackMovement, with the same off-first order.
        /// </summary>
        protected void buttonNormalizedPositionFeedback_Click()
        {
            if (m_ctrlButtonNormalizedPositionFeedback.IsChecked.Value == true)
            {
                //set other buttons to false
                simulateButtonClick(m_ctrlButtonAbsolutePositionFeedback, false);
                simulateButtonClick(m_ctrlButtonIssueErrorMessage, false);

                this.iconNormalizedPositionFeedbackImageSource = this.iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchStackMovement, NORMALIZED_POSITION_FEEDBACK);
            }
            else
            {
                this.iconNormalizedPositionFeedbackImageSource = this.iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchStackMovement, 0);
            }
        }

        /// <summary>
        /// While this is checked and the manual level is on, the percent feedback read shows
        /// NICHT_VORHANDEN.
        /// </summary>
        protected void buttonAbsolutePositionFeedback_Click()
        {
            if (m_ctrlButtonAbsolutePositionFeedback.IsChecked.Value == true)
            {
                //set other buttons to false
                simulateButtonClick(m_ctrlButtonNormalizedPositionFeedback, false);
                simulateButtonClick(m_ctrlButtonIssueErrorMessage, false);

                this.iconAbsolutePositionFeedbackImageSource = this.iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchStackMovement, ABSOLUT_POSITION_FEEDBACK);
            }
            else
            {
                this.iconAbsolutePositionFeedbackImageSource = this.iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchStackMovement, 0);
            }
        }

        protected void buttonIssueErrorMessage_Click()
        {
            if (m_ctrlButtonIssueErrorMessage.IsChecked.Value == true)
            {
                //set other buttons to false
                simulateButtonClick(m_ctrlButtonNormalizedPositionFeedback, false);
                simulateButtonClick(m_ctrlButtonAbsolutePositionFeedback, false);

                this.iconIssueErrorMessageImageSource = this.iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchStackMovement, ISSUE_ERROR_MESSAGE);
            }
            else
            {
                this.iconIssueErrorMessageImageSource = this.iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchStackMovement, 0);
            }
        }

        /// <summary>
        /// Independent outputs with no exclusive group: each writes 1 or 0 directly. For 3374 only
        /// the binary output is visible, and for 5824 only the two LEDs.
        /// </summary>
        protected void buttonBinaerausgang_Click()
        {
            if (m_ctrlButtonBinaerausgang.IsChecked.Value == true)
            {
                this.iconBinaerausgangImageSource = this.iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgang, 1);
            }
            else
            {
                this.iconBinaerausgangImageSource = this.iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgang, 0);
            }

        }

        /// <summary>
        /// Yellow LED: 1 on check, 0 on uncheck, through commandSwitchGiveLEDOperating.
        /// </summary>
        protected void buttonLEDYellow_Click()
        {
            if (m_ctrlButtonLEDYellow.IsChecked.Value == true)
            {
                this.iconLEDYellowImageSource = this.iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGiveLEDOperating, 1);
            }
            else
            {
                this.iconLEDYellowImageSource = this.iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGiveLEDOperating, 0);
            }
        }

        /// <summary>
        /// Red LED: 1 on check, 0 on uncheck, through commandSwitchGivLEDError.
        /// </summary>
        protected void buttonLEDRed_Click()
        {
            if (m_ctrlButtonLEDRed.IsChecked.Value == true)
            {
                this.iconLEDRedImageSource = this.iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivLEDError, 1);
            }
            else
            {
                this.iconLEDRedImageSource = this.iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivLEDError, 0);
            }
        }

        /// <summary>
        /// True only if every character passes Char.IsDigit, so "-1" and "1.5" give false and an
        /// empty string gives true. A null argument throws at the Length access.
        /// </summary>
        protected bool istTextDezimalzahl(string a_strText)
        {
            for (int nIndex = 0; nIndex < a_strText.Length; nIndex++)
            {
                if (false == Char.IsDigit(a_strText[nIndex]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Called once from Window_Loaded. A gerät value that matches neither case leaves the
        /// markup's visibility in place.
        /// </summary>
        protected void setzeSchaltflaechenSichtbarkeit()
        {
            switch (gerät)
            {
                case GERAET_3374:
                    //Binärausgang anzeigen, LEDs ausblenden
                    m_ctrlLabelBinaerausgang.Visibility = Visibility.Visible;
                    m_ctrlImageBinaerausgang.Visibility = Visibility.Visible;
                    m_ctrlButtonBinaerausgang.Visibility = Visibility.Visible;
                    m_ctrlLabelLEDRed.Visibility = Visibility.Collapsed;
                    m_ctrlImageLEDRed.Visibility = Visibility.Collapsed;
                    m_ctrlButtonLEDRed.Visibility = Visibility.Collapsed;
                    m_ctrlLabelLEDYellow.Visibility = Visibility.Collapsed;
                    m_ctrlImageLEDYellow.Visibility = Visibility.Collapsed;
                    m_ctrlButtonLEDYellow.Visibility = Visibility.Collapsed;
                    break;
                case GERAET_5824:
                    //Binärausgang ausblenden, LEDs anzeigen
                    m_ctrlLabelBinaerausgang.Visibility = Visibility.Collapsed;
                    m_ctrlImageBinaerausgang.Visibility = Visibility.Collapsed;
                    m_ctrlButtonBinaerausgang.Visibility = Visibility.Collapsed;
                    m_ctrlLabelLEDRed.Visibility = Visibility.Visible;
                    m_ctrlImageLEDRed.Visibility = Visibility.Visible;
                    m_ctrlButtonLEDRed.Visibility = Visibility.Visible;
                    m_ctrlLabelLEDYellow.Visibility = Visibility.Visible;
                    m_ctrlImageLEDYellow.Visibility = Visibility.Visible;
                    m_ctrlButtonLEDYellow.Visibility = Visibility.Visible;
                    break;
            }
        }

        #region events
        /// <summary>
        /// Closing happens in two phases. While reads or writes are pending, or a trigger repeat is
        /// unanswered, the close is cancelled and m_bFensterSchliessen is set; each later result
        /// calls Close again until this check passes. Polling stops at once in both cases, so no
        /// new reads are added.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            m_GeraetewerteTimer.Stop();

            //da die Schreibbefehle nicht abgebrochen werden, muss auf alle ausstehenden Kommunikationen (insbesondere
            //von m_ListAusstehendeSchreibKommandos mit commandTriggerTestMode) gewartet werden, bevor das Fenster geschlossen wird.
            if (m_nAusstehendeKommunikation > 0 || m_ListAusstehendeSchreibKommandos.Contains(commandTriggerTestMode))
            {
                //Fenster schließen
                m_bFensterSchliessen = true;
                //Fenster vorerst offen lassen
                e.Cancel = true;
            }
            else
            {
                // Final branch: stops the trigger timer and sends trigger 0. It then detaches the
                // adapter handlers and clears invokeObject, so this window does not receive the
                // result of that last write.
                m_Timer.Stop();
                //Trigger ausschalten(Schreibbefehl für letzten Triggerwert muss noch ausgeworfen werden)
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandTriggerTestMode, 0);

                m_CommunicationAdapter.readAsyncResultEvent -= new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
                m_CommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
                m_CommunicationAdapter.errorResultEvent -= new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
                m_CommunicationAdapter.invokeObject = null;
            }
        }
        #endregion
        #region commication events 
        /// <summary>
        /// Any adapter error drops all bookkeeping: the counter is zeroed and both pending lists
        /// are cleared. A deferred close can then pass Window_Closing, and polling can re-read
        /// every item.
        /// </summary>
        protected void m_CommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            m_nAusstehendeKommunikation = 0;
            m_ListAusstehendeLeseKommandos.Clear();
            m_ListAusstehendeSchreibKommandos.Clear();
            //if commincation adapter is already null return, else next step would throw null-pointer-exception
            if (m_bFensterSchliessen && null != m_CommunicationAdapter.invokeObject)
            {
                // Close re-enters Window_Closing, which now finds no pending traffic; the message
                // box below is still shown afterwards.
                this.Close();
            }

            //prüfe Berux? fuer Fehlermeldung, suche erste Vorkommen des Zeilenumbruchs und trenne wenn er vorhanden, falls nicht Fehlermeldung in row 0 stehen lassen
            int nPosZeilenumbruch = a_EventArgs.error.IndexOf("\r", 0);
            if (-1 == nPosZeilenumbruch)
            {
                m_MessageBoxProvider.Show(a_EventArgs.error, "",
               CTrovisE71LanguageManager.ressourceManager.getString("strFehler"), ProviderMessageBoxButtons.OK,
               ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            }
            else
            {
                String strRow0 = a_EventArgs.error.Substring(0, nPosZeilenumbruch);
                String strRest = a_EventArgs.error.Substring(nPosZeilenumbruch, a_EventArgs.error.Length - nPosZeilenumbruch);
                m_MessageBoxProvider.Show(strRow0, strRest,
                    CTrovisE71LanguageManager.ressourceManager.getString("strFehler"), ProviderMessageBoxButtons.OK,
                    ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            }
            //ENd of Bereich fuer Fehlermeldung
            m_bReturnCode = false;

            // If the enable button was checked, unchecking it runs the switch-off path, which
            // issues new writes and a status read on the adapter. If the button was already off,
            // nothing is sent.
            simulateButtonClick(m_ctrlButtonEnableManualLevel, false);
            controlAktivierung = false;
        }

        /// <summary>
        /// Counts down every write result and frees the pending-list entry for the four tracked
        /// items. Untracked writes, such as the button codes, only lower the counter. A deferred
        /// close is retried at the end.
        /// </summary>
        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            m_nAusstehendeKommunikation--;

            if (a_EventArgs.item == commandTriggerTestMode)
            {
                //da keine Allgemeinheiten bezüglich dem Trigger (DialogHanebene8808=100ms, DialogHanebene3374=500ms) bekannt sein, wird dieser nicht gleich hier gesetzt
                m_ListAusstehendeSchreibKommandos.Remove(commandTriggerTestMode);
            }

            if (a_EventArgs.item == commandParameterNorminalHandMeasuredValueInPercent)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandParameterNorminalHandMeasuredValueInPercent);
            }

            if (a_EventArgs.item == commandParameterNorminalHandNotificationInPercent)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandParameterNorminalHandNotificationInPercent);
            }

            if (a_EventArgs.item == commandAbsoluteHandMeasuredValueInVolt)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandAbsoluteHandMeasuredValueInVolt);
            }

            if (m_bFensterSchliessen)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Central dispatcher for read results, comparing the item with each command name. Live
        /// values are mapped through the TV_ reply constants before formatting, parameter replies
        /// update their controls, and status and unit replies change control state. A deferred
        /// close is retried first, and the rest of the handler still runs after Close returns.
        /// </summary>
        protected void m_CommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_nAusstehendeKommunikation--;

            if (m_bFensterSchliessen)
            {
                this.Close();
            }

            if (a_ReadEventArgs.item == commandStellwertInProzent)
            {
                m_ListAusstehendeLeseKommandos.Remove(commandStellwertInProzent);
                // Reply codes are matched as exact strings in both spellings. The sensor-break and
                // not-recorded codes show NICHT_VORHANDEN, the undefined code shows "?", and any
                // other reply is taken as a number. In the non-numeric cases
                // m_fLetzterStellwertInProzent keeps its previous value.
                switch (a_ReadEventArgs.Value)
                {
                    case TV_SENSORBRUCH:
                    case TV_SENSORBRUCH_FLOAT:
                        wertStellwertInProzent = NICHT_VORHANDEN;
                        break;
                    case TV_SENSORWERT_NICHT_ERFASST:
                    case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                        wertStellwertInProzent = NICHT_VORHANDEN;
                        break;
                    case TV_UNDEFINIERT:
                    case TV_UNDEFINIERT_FLOAT:
                        wertStellwertInProzent = "?";
                        break;
                    default:
                        wertStellwertInProzent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                        // The numeric value is stored and the deviation recomputed here, and
                        // likewise for the stroke below, so the deviation follows whichever of the
                        // two arrived last.
                        m_fLetzterStellwertInProzent = a_ReadEventArgs.doubleValue;
                        berechneRegelabweichungInProzentIm5824();
                        break;
                }
            }

            if (a_ReadEventArgs.item == commandMeasuredValueActuator)
            {
                m_ListAusstehendeLeseKommandos.Remove(commandMeasuredValueActuator);
                switch (a_ReadEventArgs.Value)
                {
                    case TV_SENSORBRUCH:
                    case TV_SENSORBRUCH_FLOAT:
                        valueActuatorTravel = NICHT_VORHANDEN;
                        break;
                    case TV_SENSORWERT_NICHT_ERFASST:
                    case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                        valueActuatorTravel = NICHT_VORHANDEN;
                        break;
                    case TV_UNDEFINIERT:
                    case TV_UNDEFINIERT_FLOAT:
                        valueActuatorTravel = "?";
                        break;
                    default:
                        valueActuatorTravel = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                        m_fLetzerHubInProzent = a_ReadEventArgs.doubleValue;
                        berechneRegelabweichungInProzentIm5824();
                        break;
                }
            }

            // Only requested for 3374. berechneRegelabweichungInProzentIm5824 writes the same
            // property, so it shows whichever value was set most recently.
            if (a_ReadEventArgs.item == commandRegelabweichungInProzent)
            {
                m_ListAusstehendeLeseKommandos.Remove(commandRegelabweichungInProzent);
                switch (a_ReadEventArgs.Value)
                {
                    case TV_SENSORBRUCH:
                    case TV_SENSORBRUCH_FLOAT:
                        wertRegelabweichungInProzent = NICHT_VORHANDEN;
                        break;
                    case TV_SENSORWERT_NICHT_ERFASST:
                    case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                        wertRegelabweichungInProzent = NICHT_VORHANDEN;
                        break;
                    case TV_UNDEFINIERT:
                    case TV_UNDEFINIERT_FLOAT:
                        wertRegelabweichungInProzent = "?";
                        break;
                    default:
                        //Bem.: In 5824 wird Regelabweichung berechnet
                        wertRegelabweichungInProzent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                        break;
                }
            }

            if (a_ReadEventArgs.item == commandMeasuredValuePositionNoticeInPercent)
            {
                m_ListAusstehendeLeseKommandos.Remove(commandMeasuredValuePositionNoticeInPercent);
                // While the manual level and absolute feedback are both on, the percent reading is
                // replaced by NICHT_VORHANDEN and the handler returns without looking at the
                // value.
                if (m_ctrlButtonEnableManualLevel.IsChecked.GetValueOrDefault() == true
                    && m_ctrlButtonAbsolutePositionFeedback.IsChecked.GetValueOrDefault() == true)
                {
                    valueValvePositionFeedbackPercent = NICHT_VORHANDEN;
                    return;
                }
                else
                {
                    switch (a_ReadEventArgs.Value)
                    {
                        case TV_SENSORBRUCH:
                        case TV_SENSORBRUCH_FLOAT:
                            valueValvePositionFeedbackPercent = NICHT_VORHANDEN;
                            // Only a sensor-break reply sets this icon; a normal value clears it
                            // again, and the other codes leave it unchanged.
                            iconValvePositionFeedbackPercentImageSource = iconSensorBreak;
                            break;
                        case TV_SENSORWERT_NICHT_ERFASST:
                        case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                            valueValvePositionFeedbackPercent = NICHT_VORHANDEN;
                            break;
                        case TV_UNDEFINIERT:
                        case TV_UNDEFINIERT_FLOAT:
                            valueValvePositionFeedbackPercent = "?";
                            break;
                        default:
                            valueValvePositionFeedbackPercent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                            iconValvePositionFeedbackPercentImageSource = null;
                            break;
                    }
                }
            }
            if (a_ReadEventArgs.item == commandMeasuredValuePositionNoticeInVolt)
            {
                m_ListAusstehendeLeseKommandos.Remove(commandMeasuredValuePositionNoticeInVolt);
                // No reply codes are checked here. The numeric value is divided by
                // m_nStellungsmeldungsTeiler and formatted with invariant culture, so formatString
                // finds '.'. For example, 10 with divider 2 gives "5", shown as "5.00".
                double dValue = a_ReadEventArgs.doubleValue / (double)m_nStellungsmeldungsTeiler;
                String strValue = dValue.ToString(CultureInfo.InvariantCulture);
                valueValvePositionFeedbackVolt = formatString(strValue, LENGTH_BEHIND_COMMA_FOR_NON_PERCENT_VALUES);
            }

            // Status of the manual level. The level is shown as off when the reply is "0" and more
            // than 2000 ms have passed since activation, or whenever
            // m_bManualLevelActivatedOnClick is false. Otherwise the level is shown as on and the
            // controls are unlocked.
            if (a_ReadEventArgs.item == commandStatusWorkingLevel)
            {
                bool abgelaufen = false;
                if (this.m_nMillisekundenNachHandebenenaktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG)
                    abgelaufen = true;

                //Enabled Handebene deaktivieren wenn manuell deaktiviert worden oder bereits nach 2 Sek noch deaktiviert ist (gesetzter Wert für Handebenenanwahl hat noch nicht verarbeitet werden können)
                if (a_ReadEventArgs.Value == "0" && this.m_nMillisekundenNachHandebenenaktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG || this.m_bManualLevelActivatedOnClick == false)
                {
                    //auf manuell disable stellen
                    simulateButtonClick(m_ctrlButtonEnableManualLevel, false);
                    //Icon auf Inaktiv setzen
                    iconEnableManualLevelImageSource = iconInactiv;
                    // Besides the enable icon, every toggle icon returns to iconInactiv.
                    setDefaultImages();
                    //Testknöpfe deaktivieren
                    controlAktivierung = false;
                }
                else
                {
                    //auf manuell enable stellen
                    simulateButtonClick(m_ctrlButtonEnableManualLevel, true);
                    //icon auf aktiv setzen
                    iconEnableManualLevelImageSource = iconActiv;
                    //Testknöpfe aktivieren
                    controlAktivierung = true;
                    
                    // A reply of "2" also disables the normalized positioning label, slider and
                    // button.
                    if (a_ReadEventArgs.Value == "2")
                    {//stem normalizing (nominal position) inaktiv setzen
                        m_ctrlLabelNormalizedPositioningValue.IsEnabled = false;
                        m_ctrlTextBoxNormalizedPositioningValue.IsEnabled = false;
                        m_ctrlButtonNormalizedPositioningValue.IsEnabled = false;
                    }
                }


            }

            // Parameter replies are parsed with invariant culture, and the Disable flag is held
            // only around the assignment. An unparsable reply leaves the control unchanged.
            if (a_ReadEventArgs.item == commandParameterNorminalHandMeasuredValueInPercent)
            {
                double fValue = 0;
                if (Double.TryParse(a_ReadEventArgs.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
                {
                    m_bDisableNominalPositionValueEventWhileWriting = true;
                    m_ctrlTextBoxNormalizedPositioningValue.Value = fValue;
                    m_bDisableNominalPositionValueEventWhileWriting = false;
                }
            }

            if (a_ReadEventArgs.item == commandParameterNorminalHandNotificationInPercent)
            {
                double fValue = 0;
                if (Double.TryParse(a_ReadEventArgs.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
                {
                    m_bDisableNormalizedPositionFeedbackValueWhileWriting = true;
                    m_ctrlTextBoxNormalizedPositionFeedback.Value = fValue;
                    m_bDisableNormalizedPositionFeedbackValueWhileWriting = false;
                }
            }

            if (a_ReadEventArgs.item == commandAbsoluteHandMeasuredValueInVolt)
            {
                double fValue = 0;
                if (Double.TryParse(a_ReadEventArgs.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
                {
                    m_bDisableAbsolutePositionFeedbackWhileWriting = true;
                    // Divided by m_nStellungsmeldungsTeiler to match the scaling applied when
                    // writing; for example, 13 read with divider 2 shows 6.5.
                    m_ctrlTextBoxAbsolutePositionFeedback.Value = (fValue / (double)m_nStellungsmeldungsTeiler);
                    m_bDisableAbsolutePositionFeedbackWhileWriting = false;
                }
            }

            // A non-zero unit switches both feedback labels to mA, sets the divider to 2 and
            // doubles the absolute slider's Maximum. A zero or unparsable reply keeps divider 1
            // and the markup's labels.
            if (a_ReadEventArgs.item == commandEinheitStellungsmeldung)
            {
                int nEinheitStellungsmeldung = 0;
                if (Int32.TryParse(a_ReadEventArgs.Value, out nEinheitStellungsmeldung))
                {
                    if (0 != nEinheitStellungsmeldung)
                    {
                        m_ctrlLabelAbsoluteStellungsmelungEinheit.Content = EINHEIT_MILLI_AMPERE;
                        m_ctrlLabelStellungsmeldungEinheit.Content = EINHEIT_MILLI_AMPERE;
                        m_nStellungsmeldungsTeiler = 2;
                        m_ctrlTextBoxAbsolutePositionFeedback.Maximum *= m_nStellungsmeldungsTeiler;
                    }
                }
            }

            if (a_ReadEventArgs.item == commandSwitchStackMovement)
            {
                string currentPosNotice = a_ReadEventArgs.Value;
            }

        }
        #endregion
        #region button click event
        /// <summary>
        /// Shared Click handler for the toggle buttons. A ToggleButton has already changed
        /// IsChecked when Click is raised, so the handlers read the new state.
        /// </summary>
        protected void button_Click(Object a_oSender, RoutedEventArgs a_EventArgs)
        {
            onButtonsStateChange(a_oSender as ToggleButton);
        }
        #endregion

        protected void m_ctrlButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, which goes through
            // Window_Closing and may be deferred there.
            this.DialogResult = m_bReturnCode;
        }

        /// <summary>
        /// Trace from activation: each tick adds 500, so m_nMilliseconds runs 500, 1000, …, 5000.
        /// Parameter writes are checked at 1000, 2000, …, 5000, and the trigger repeat fires at
        /// 5000. Only then does the counter wrap to 0, so both checks see 5000 before the reset.
        /// </summary>
        protected void m_Timer_Tick(Object a_oSender, EventArgs a_EventArgs)
        {
            m_nMilliseconds += TIMER_DURATION;
            // Counts only while not -1, that is, from activation until switch-off.
            if (m_nMillisekundenNachHandebenenaktivierung >= 0)
                m_nMillisekundenNachHandebenenaktivierung += TIMER_DURATION;
            checkTriggerCommand();
            if ((m_nMilliseconds % GERAETEWERTE_TIMER_DURATION) == 0)
            {
                communicateNominalPositionValueChange();
                communicateNormalizedPositionFeedbackChange();
                communicateAbsolutePositionFeedbackChange();
            }
            if (m_nMilliseconds >= TRIGGER_INTERVAL)
            {
                m_nMilliseconds = 0;
            }
        }

        protected void m_GeraetewerteTimer_Tick(object sender, EventArgs e)
        {
            // Runs from load until closing, whether or not the manual level is on.
            readDeviceValues();
        }

        /// <summary>
        /// Marks an edit as pending only when the control holds a valid value. The write happens
        /// later from m_Timer_Tick, so rapid slider moves produce at most one write per second per
        /// parameter.
        /// </summary>
        protected void m_ctrlNumericSliderNormalizedPositioningValue_valueChangedEvent(object sender, EventArgs e)
        {
            if (m_ctrlTextBoxNormalizedPositioningValue.hasValidValue)
            {
                m_bNominalPositionValueEventValueChanged = true;
            }
        }

        protected void m_ctrlNumericSliderNormalizedPositionFeedback_valueChangedEvent(object sender, EventArgs e)
        {
            if (m_ctrlTextBoxNormalizedPositionFeedback.hasValidValue)
            {
                m_bNormalizedPositionFeedbackValueChanged = true;
            }
        }

        protected void m_ctrlNumericSlicerAbsolutePositionFeedback_valueChangedEvent(object sender, EventArgs e)
        {
            if (m_ctrlTextBoxAbsolutePositionFeedback.hasValidValue)
            {
                m_bAbsolutePositionFeebackValueChanged = true;
            }
        }

        protected void m_ctrlTextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marks the event handled and closes the menu, so none of the text boxes shows a
            // context menu.
            e.Handled = true;
            (sender as TextBox).ContextMenu.IsOpen = false;
        }
    }
}
