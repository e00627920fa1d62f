/*
 * Provides a dialog window for switching two manual-control modes on a device on and off, driving
 * the actuator stem in, out or to a normalized setpoint, switching a binary output, and showing
 * the live setpoint, stroke and control-deviation values. All device traffic goes through an
 * asynchronous communication adapter addressed by command strings. readAsync and writeAsync send
 * requests, and the adapter's read, write and error events return results to handlers that update
 * dependency properties, icons and control states. A one-second timer polls device values while
 * the window is open. A half-second timer runs while a manual mode is enabled; it resends a
 * test-mode trigger and forwards slider changes. A shared counter and two pending-command lists
 * track open requests, so closing waits for outstanding replies unless communication has failed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;

#nullable enable
namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaktionslogik für CDialogHandebene5724.xaml
    /// </summary>
    public partial class CDialogHandebene5724 : Window
    {
#region Attributes

        /// <summary>
        /// Starts true, so error events that arrive before any successful read or write only clear
        /// the bookkeeping and show no message box. Any read or write result sets it to false.
        /// While it is true, Window_Closing does not wait for pending requests.
        /// </summary>
        private bool m_bCommunicationsProblem = true;

        /// <summary>
        /// Half-second timer. It is started when a manual-mode checkbox is checked and stopped when
        /// neither mode is active any more. It drives the trigger resend, the post-activation grace
        /// counters and the slider forwarding.
        /// </summary>
        protected DispatcherTimer m_Timer;
        /// <summary>
        /// One-second polling timer. It is started in Window_Loaded and stopped first thing in
        /// Window_Closing.
        /// </summary>
        protected DispatcherTimer m_GeraetewerteTimer;
        protected IApplicationInfo m_ApplicationInfo;

        protected IEasyCommunicationAdapter m_CommunicationAdapter;
        protected IMessageBoxProvider m_MessageBoxProvider;
        /// <summary>
        /// Time accumulated by m_Timer_Tick in steps of TIMER_DURATION. It is reset to 0 once it
        /// reaches TRIGGER_INTERVAL, so it cycles 500, 1000, ... 5000, then 0.
        /// </summary>
        protected int m_nMilliseconds;

        /// <summary>
        /// Becomes the DialogResult when the close button is pressed. In the code shown it is only
        /// ever set to false, in the error handler.
        /// </summary>
        protected bool m_bReturnCode;

        protected bool m_bManualLevelActivatedOnClick;

        protected bool m_bHandebeneStangenverstellungAktiviert;
        protected bool m_bHandebeneBinaerausgangAktiviert;

        /// <summary>
        /// Count of requests sent and not yet answered. It goes up on every read or write sent,
        /// down on every write result, and down on a read result only if that command was in the
        /// pending-read list. Errors and manual-mode activation reset it to 0. A value above 0
        /// makes Window_Closing postpone closing.
        /// </summary>
        protected int m_nAusstehendeKommunikation;

        /// <summary>
        /// Set when closing was postponed because of open requests. The next read or write result,
        /// or an error while the adapter still has an invoke object, then calls Close() again.
        /// </summary>
        protected bool m_bFensterSchliessen;

        /// <summary>
        /// True only while the read handler copies the device's normalized manual setpoint into the
        /// slider. While it is set, kommuniziereAenderungVonNormierterStellwert returns without
        /// writing.
        /// </summary>
        protected bool m_bDeaktiviereNormierterStellwertBeiSchreibvorgang;
        /// <summary>
        /// Set when the slider reports a valid new value, or when the normalized-setpoint button is
        /// switched on. It is cleared once the value has been written.
        /// </summary>
        protected bool m_bNormierterStellwertGeaendert;

        /// <summary>
        /// Commands with an outstanding request. readAsync and writeAsync skip a command that is
        /// already listed here, so repeated polls of a slow command do not pile up. The entry is
        /// removed when that command's result arrives.
        /// </summary>
        protected List<string> m_ListAusstehendeLeseKommandos;
        protected List<string> m_ListAusstehendeSchreibKommandos;

        /// <summary>
        /// Last normalized setpoint sent to the device. It starts as NaN, and NaN compares unequal
        /// to every slider value, so the first check after enabling the mode always counts as a
        /// change.
        /// </summary>
        protected double m_fLastPositionValue = Double.NaN;

        /// <summary>
        /// Last numeric setpoint and stroke read from the device. They are updated only for values
        /// that are not one of the TV_ sentinel codes.
        /// </summary>
        protected double m_fLetzterStellwertInProzent = Double.NaN;
        protected double m_fLetzerHubInProzent = Double.NaN;

        /// <summary>
        /// Milliseconds since the matching manual mode was requested. -1 means not counting. The
        /// checkbox handler sets it to 0, each m_Timer tick adds 500, and the enable-state read
        /// resets it to -1 once the device confirms the mode.
        /// </summary>
        protected int m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;
        protected int m_nMillisekundenNachHandebeneAusgaengeAktivierung     = -1;

        protected System.Globalization.CultureInfo m_ParsingCultureInfo =
            System.Globalization.CultureInfo.CreateSpecificCulture("en-GB");
        /// <summary>
        /// Current enable state of the stem manual mode, held as a combination of the
        /// TStatusBetriebsebene flags below.
        /// </summary>
        protected TStatusBetriebsebene m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;

        /// <summary>
        /// Bit flags. Checking the stem checkbox sets exactly betriebsebeneAktivierungAngefordert
        /// (0x02). A non-zero stem status read then ORs in betriebsebeneAktivierungErfolgreich
        /// (0x04), giving 0x06, which is the combination the enable-state handler tests for.
        /// Unchecking the box or any communication error sets deaktiviert again.
        /// </summary>
        [Flags()]
        protected enum TStatusBetriebsebene
        {
            deaktiviert                       = 0x01,
            betriebsebeneAktivierungAngefordert  = 0x02,
            betriebsebeneAktivierungErfolgreich  = 0x04,
            betriebsebeneDeaktiviertVonGerät     = 0x08,
        }

#region AllgemeineKonstanten
        /// <summary>
        /// TRIGGER_INTERVAL / TIMER_DURATION = 10 ticks between trigger resends. Device values are
        /// polled every GERAETEWERTE_TIMER_DURATION ms.
        /// </summary>
        protected const int TRIGGER_INTERVAL           = 5000; // Intervall in ms
        protected const int TIMER_DURATION             = 500;
        protected const int GERAETEWERTE_TIMER_DURATION = 1000;
        protected const int ON  = 1;
        protected const int OFF = 0;

        protected const int NOTHING                     = 0;
        /// <summary>
        /// Values written to the stem-movement command. 0 stops the stem, 1 retracts it, 2 extends
        /// it, and 4 follows the normalized manual setpoint.
        /// </summary>
        protected const int STANGE_EINFAHREN            = 1;
        protected const int STANGE_AUSFAHREN            = 2;
        protected const int STANGE_NOMINAL              = 4;

        protected const int NORMALIZED_POSITION_FEEDBACK = 1;
        protected const int ABSOLUT_POSITION_FEEDBACK    = 2;
        protected const int ISSUE_ERROR_MESSAGE          = 4;

        /// <summary>
        /// Sentinel strings the device returns in place of a reading. Each code exists both as an
        /// integer string and as a one-decimal string, and all six are matched literally in the
        /// read handler.
        /// </summary>
        protected const string TV_SENSORBRUCH            = "3000";
        protected const string TV_SENSORBRUCH_FLOAT      = "300.0";
        protected const string TV_SENSORWERT_NICHT_ERFASST = "3001";
        protected const string TV_SENSORWERT_NICHT_ERFASST_FLOAT = "300.1";
        protected const string TV_UNDEFINIERT             = "3002";
        protected const string TV_UNDEFINIERT_FLOAT       = "300.2";

        /// <summary>
        /// Number of digits formatString keeps after the decimal point.
        /// </summary>
        protected const int LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES = 1;
        protected const int LENGTH_BEHIND_COMMA_FOR_MILLI_AMPERE_VALUES = 1;
        protected const int LENGTH_BEHIND_COMMA_FOR_NON_PERCENT_VALUES = 2;

        protected const string EINHEIT_VOLT       = "V";
        protected const string EINHEIT_MILLI_AMPERE = "mA";
        /// <summary>
        /// Grace period in ms after a manual mode is requested. Only once the counter exceeds it
        /// does a still-disabled enable state uncheck the checkbox. With 500 ms ticks, that happens
        /// on the fifth tick (2500 ms).
        /// </summary>
        protected const int REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG           = 2000;
        protected const string GERAET_5724_8             = "5724-8";

        /// <summary>
        /// Enable-state values the device returns, compared as strings.
        /// </summary>
        protected const string HANDEBENE_DEAKTIVIERT = "0";
        protected const string HANDEBENE_AKTIVIERT   = "1";
#endregion

        /// <summary>
        /// Display strings for the three live values, exposed as dependency properties so bindings
        /// see changes. They start as "100" until the first read arrives.
        /// </summary>
        public string wertHubAntriebInProzent
        {
            get { return (string)GetValue(wertHubAntriebInProzentProperty); }
            set { SetValue(wertHubAntriebInProzentProperty, value); }
        }

        public string wertRegelabweichungInProzent
        {
            get { return (string)GetValue(wertRegelabweichungInProzentProperty); }
            set { SetValue(wertRegelabweichungInProzentProperty, value); }
        }

        public string wertStellwertInProzent
        {
            get { return (string)GetValue(wertStellwertInProzentProperty); }
            set { SetValue(wertStellwertInProzentProperty, value); }
        }

        /// <summary>
        /// Enable flags for the stem-movement and binary-output controls. The enable-state read
        /// handler and the error handler switch them, and Window_Loaded turns both off.
        /// </summary>
        protected bool stangenbewegungControlAktivierung
        {
            get { return (bool)GetValue(stangenbewegungControlAktivierungProperty); }
            set { SetValue(stangenbewegungControlAktivierungProperty, value); }
        }

        protected bool binaerausgangControlAktivierung
        {
            get { return (bool)GetValue(binaerausgangControlAktivierungProperty); }
            set { SetValue(binaerausgangControlAktivierungProperty, value); }
        }

        /// <summary>
        /// Dependency Properties
        /// </summary>
        public static DependencyProperty wertHubAntriebInProzentProperty = DependencyProperty.Register("wertHubAntriebInProzent", typeof(string), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata("100"));

        /// <summary>
        /// Registrations backing the properties above. The names passed to Register must match the
        /// CLR wrapper names for XAML bindings to resolve.
        /// </summary>
        public static DependencyProperty wertRegelabweichungInProzentProperty = DependencyProperty.Register("wertRegelabweichungInProzent", typeof(string), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata("100"));

        public static DependencyProperty wertStellwertInProzentProperty = DependencyProperty.Register("wertStellwertInProzent", typeof(string), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata("100"));

        /// <summary>
        /// Both control-enable flags default to false, so the movement and output controls start
        /// disabled.
        /// </summary>
        protected static DependencyProperty stangenbewegungControlAktivierungProperty = DependencyProperty.Register("stangenbewegungControlAktivierung", typeof(bool), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(false));

        protected static DependencyProperty binaerausgangControlAktivierungProperty = DependencyProperty.Register("binaerausgangControlAktivierung", typeof(bool), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(false));

#region Befehle

        /// <summary>
        /// Gibt an, ob das Script Testmodus an oder aus ist.
        /// </summary>
        public string commandTriggerTestmodus { get; set; }

        /// <summary>
        /// Gibt den Zustand der Hub-Verstellung an
        /// </summary>
        public string commandStatusHubverstellung { get; set; }

        /// <summary>
        /// Gibt den Normierten Stellwert an
        /// </summary>
        public string commandStellwertInProzent { get; set; }

        /// <summary>
        /// Der Hub des Stellantriebs in Prozent
        /// </summary>
        public string commandHubAntriebInProzent { get; set; }

        /// <summary>
        /// Die Regelabweichung des Stellventils in Prozent
        /// </summary>
        public string commandRegelabweichungInProzent { get; set; }

        /// <summary>
        /// Der Normierte Handstellwert
        /// </summary>
        public string commandNormierterHandStellwertInProzent { get; set; }

        /// <summary>
        /// Regelgröße bietet Stange aus-/einfahren an.
        /// </summary>
        public string commandZustandStangenbewegung { get; set; }

        /// <summary>
        /// Gibt an, ob ein anderes Gerät die Binärausgänge aktiviert hat.
        /// </summary>
        public string commandFreigabeBinaerausgang { get; set; }

        /// <summary>
        /// Gibt den Zustand des Binärausgangs an.
        /// </summary>
        public string commandZustandBinaerausgang { get; set; }

        /// <summary>
        /// Gibt an, ob ein anderes Gerät die Hubverstellung aktiviert hat.
        /// </summary>
        public string commandFreigabeHubverstellung { get; set; }
#endregion

#region Images

        /// <summary>
        /// Plain image sets supplied by the caller. The icon...ImageSource dependency properties
        /// below are switched between these images.
        /// </summary>
        public System.Windows.Media.ImageSource? iconLock { get; set; }
        public System.Windows.Media.ImageSource? iconActiv { get; set; }
        public System.Windows.Media.ImageSource? iconInactiv { get; set; }
        public System.Windows.Media.ImageSource? iconArrowDown { get; set; }
        public System.Windows.Media.ImageSource? iconArrowUPAndDown { get; set; }
        public System.Windows.Media.ImageSource? iconArrowUP { get; set; }
        public System.Windows.Media.ImageSource? iconSensorBreak { get; set; }

        /// <summary>
        /// Das Symbol bestehend aus Schloss und einem beliebigen Freigabe-Symbol für den Freigabe-Modus der Handbedienung
        /// </summary>
        public static DependencyProperty iconFreigabeDerHandebeneImageSourceProperty = DependencyProperty.Register("iconFreigabeDerHandebeneImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Lock or active icon for the manual-mode enable state. Both enable-state reads write to
        /// this single property, so the last result processed decides which image is shown.
        /// </summary>
        public System.Windows.Media.ImageSource iconFreigabeDerHandebeneImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(iconFreigabeDerHandebeneImageSourceProperty); }
            set { SetValue(iconFreigabeDerHandebeneImageSourceProperty, value); }
        }

        public static DependencyProperty iconStangeEinfahrenImageSourceProperty = DependencyProperty.Register("iconStangeEinfahrenImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
        public System.Windows.Media.ImageSource iconStangeEinfahrenImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(iconStangeEinfahrenImageSourceProperty); }
            set { SetValue(iconStangeEinfahrenImageSourceProperty, value); }
        }

        public static DependencyProperty iconStangeAusfahrenImageSourceProperty = DependencyProperty.Register("iconStangeAusfahrenImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
        public System.Windows.Media.ImageSource iconStangeAusfahrenImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(iconStangeAusfahrenImageSourceProperty); }
            set { SetValue(iconStangeAusfahrenImageSourceProperty, value); }
        }

        public static DependencyProperty iconNormierterStellwertImageSourceProperty = DependencyProperty.Register("iconNormierterStellwertImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
        public System.Windows.Media.ImageSource iconNormierterStellwertImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(iconNormierterStellwertImageSourceProperty); }
            set { SetValue(iconNormierterStellwertImageSourceProperty, value); }
        }

        public static DependencyProperty iconStellungsmeldungInProzentImageSourceProperty = DependencyProperty.Register("iconStellungsmeldungInProzentImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
        public System.Windows.Media.ImageSource iconStellungsmeldungInProzentImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(iconStellungsmeldungInProzentImageSourceProperty); }
            set { SetValue(iconStellungsmeldungInProzentImageSourceProperty, value); }
        }

        public static DependencyProperty iconNormierteStellungsmeldungImageSourceProperty = DependencyProperty.Register("iconNormierteStellungsmeldungImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
        public System.Windows.Media.ImageSource iconNormierteStellungsmeldungImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(iconNormierteStellungsmeldungImageSourceProperty); }
            set { SetValue(iconNormierteStellungsmeldungImageSourceProperty, value); }
        }

        public static DependencyProperty iconAbsoluteStellungsmeldungImageSourceProperty = DependencyProperty.Register("iconAbsoluteStellungsmeldungImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
        public System.Windows.Media.ImageSource iconAbsoluteStellungsmeldungImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(iconAbsoluteStellungsmeldungImageSourceProperty); }
            set { SetValue(iconAbsoluteStellungsmeldungImageSourceProperty, value); }
        }

        public static DependencyProperty iconFehlermeldungAusgebenImageSourceProperty = DependencyProperty.Register("iconFehlermeldungAusgebenImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
        public System.Windows.Media.ImageSource iconFehlermeldungAusgebenImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(iconFehlermeldungAusgebenImageSourceProperty); }
            set { SetValue(iconFehlermeldungAusgebenImageSourceProperty, value); }
        }

        public static DependencyProperty iconBinaerausgangImageSourceProperty = DependencyProperty.Register("iconBinaerausgangImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
        public System.Windows.Media.ImageSource iconBinaerausgangImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(iconBinaerausgangImageSourceProperty); }
            set { SetValue(iconBinaerausgangImageSourceProperty, value); }
        }
#endregion
#endregion

#region Properties
        public string gerät { get; set; }
#endregion

#region Methods
        /// <summary>
        /// Creates an instance of class CDialogHandebene5724.
        /// </summary>
        /// <param name="a_CommunicationAdapter">Device communication interface.</param>
        /// <param name="a_MessageBoxProvider">Message Box Provider.</param>
        /// <param name="a_ApplicationInfo">Application Infos.</param>
		public CDialogHandebene5724(IEasyCommunicationAdapter a_CommunicationAdapter, IMessageBoxProvider a_MessageBoxProvider, IApplicationInfo a_ApplicationInfo)
        {
            // InitializeComponent must run first, because the rest of the constructor touches
            // named controls it creates.
            InitializeComponent();
#nullable disable
            // Application.Current.MainWindow must already exist, or this line throws.
            Icon = Application.Current.MainWindow.Icon;
#nullable enable
            // Makes the window its own binding source, so XAML can bind to the dependency
            // properties and icon properties declared here.
            DataContext = this;

            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider	   = a_MessageBoxProvider;
            m_ApplicationInfo     = a_ApplicationInfo;

            // Both lists must exist before any readAsync or writeAsync call, since both helpers
            // check them first.
            m_ListAusstehendeLeseKommandos = new List<string>();
            m_ListAusstehendeSchreibKommandos = new List<string>();

            // Initiate some timer
            m_Timer = new DispatcherTimer();
            // The timers are only created here. m_GeraetewerteTimer is started in Window_Loaded,
            // and m_Timer only when a manual mode is enabled.
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, TIMER_DURATION);

            m_GeraetewerteTimer = new DispatcherTimer();
            m_GeraetewerteTimer.Tick += new EventHandler(m_GeraetewerteTimer_Tick);
            m_GeraetewerteTimer.Interval = new TimeSpan(0, 0, 0, 0, GERAETEWERTE_TIMER_DURATION);

            // Assigning an empty ContextMenu replaces the text box's built-in menu.
            // m_ctrlTextBox_ContextMenuOpening also keeps it from opening.
            m_ctrlTextBoxHubAntrieb.ContextMenu = new ContextMenu();

            m_ctrlNumericSliderNormierterStellwert.ContextMenu = new ContextMenu();
        }

        /// <summary>
        /// Übersetzt die Elemente in die gewünschte Sprache. (Translates the elements into the desired language)
        /// </summary>
        protected void translateWindow()
        {
            // The language must be set before translateControl and the getString calls below,
            // because they read from the selected language.
            CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);

            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            // Texts for controls that are set from code are filled in one by one. Every toggle
            // button starts with the "off" text, matching its unchecked state.
            this.Title = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");

            m_ctrlLabelStellwert.Content                    = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellwert");

            m_ctrlLabelRegelabweichung.Content              = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneRegeldifferenz");

            m_ctrlTextBlockStangenverstellungGroupBoxHeader.Text = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubverstellung");
            m_ctrlLabelHubAntrieb.Content                   = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubAntrieb");
            m_ctrlLabelStangeEinfahren.Content              = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeEinfahren");
            m_ctrlButtonStangeEinfahren.Content             = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelStangeAusfahren.Content              = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeAusfahren");
            m_ctrlButtonStangeAusfahren.Content             = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelNormierterStellwert.Content          = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierterStellwert");
            m_ctrlButtonNormierterStellwert.Content         = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");

            m_ctrlTextBlockAusgaengeGroupBoxHeader.Text     = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAusgaenge");
            m_ctrlLabelBinaerausgang.Content                = CTrovisE71LanguageManager.ressourceManager.getString("strSchaltausgang");
            m_ctrlButtonBinaerausgang.Content               = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
        }

        /// <summary>
        /// Reset the stem, position-feedback and binary-output indicators to the inactive image.
        /// These are used at load time and whenever the device reports a mode as disabled.
        /// </summary>
        protected void setStangenverstellungDefaultImages()
        {
            iconStangeEinfahrenImageSource = iconInactiv;
            iconStangeAusfahrenImageSource = iconInactiv;
            iconNormierterStellwertImageSource = iconInactiv;
        }

        protected void setStellungsmeldungDefaultImages()
        {
            iconNormierteStellungsmeldungImageSource = iconInactiv;
            iconAbsoluteStellungsmeldungImageSource = iconInactiv;
            iconFehlermeldungAusgebenImageSource = iconInactiv;
        }


        protected void setBinaerausgangDefaultImages()
        {
            iconBinaerausgangImageSource = iconInactiv;
        }

        /// <summary>
        /// Sends a read unless the same command is still pending. For example, Window_Loaded asks
        /// for commandFreigabeHubverstellung right after readDeviceValues already did, so the
        /// second call returns without sending anything.
        /// </summary>
        protected void readAsync(string a_strKommando)
        {
            if (m_ListAusstehendeLeseKommandos.Contains(a_strKommando))
                return;
            m_ListAusstehendeLeseKommandos.Add(a_strKommando);
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(a_strKommando);
        }

        /// <summary>
        /// Integer overload. It converts the value to float and then to Double before delegating,
        /// so it gets the same pending-write check.
        /// </summary>
        protected void writeAsync(string a_strKommando, int a_nValue)
        {
            writeAsync(a_strKommando, (float)a_nValue);
        }

        /// <summary>
        /// Sends a write unless a write for the same command is still pending. The entry is removed
        /// by the write-result handler. Writes sent straight through
        /// m_CommunicationAdapter.writeAsync bypass this list, but they still increment the
        /// counter.
        /// </summary>
        protected void writeAsync(string a_strKommando, Double a_fValue)
        {
            if (m_ListAusstehendeSchreibKommandos.Contains(a_strKommando))
                return;
            m_ListAusstehendeSchreibKommandos.Add(a_strKommando);
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync(a_strKommando, a_fValue);
        }

        /// <summary>
        /// True while the stem mode or the binary-output mode is enabled locally. This decides
        /// whether the trigger is resent and whether m_Timer keeps running.
        /// </summary>
        protected bool istEineHandebeneAktiv()
        {
            if (m_bHandebeneStangenverstellungAktiviert ||
                m_bHandebeneBinaerausgangAktiviert)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called every m_Timer tick. The trigger write goes out only when a manual mode is enabled
        /// and m_nMilliseconds has reached 5000. Because it uses the deduplicating writeAsync, an
        /// unanswered trigger is not sent a second time.
        /// </summary>
        protected void checkTriggerCommand()
        {
            if (!istEineHandebeneAktiv())
                return;

            if (m_nMilliseconds >= TRIGGER_INTERVAL)
                writeAsync(commandTriggerTestmodus, 1);
        }

        /// <summary>
        /// Values refreshed every second by m_GeraetewerteTimer. The device's normalized manual
        /// setpoint is read only once, at load time, through readDeviceParameters.
        /// </summary>
        protected void readDeviceValues()
        {
            readAsync(commandStellwertInProzent);
            readAsync(commandHubAntriebInProzent);
            readAsync(commandRegelabweichungInProzent);
            readAsync(commandFreigabeHubverstellung);
            readAsync(commandFreigabeBinaerausgang);
        }

        protected void readDeviceParameters()
        {
            readAsync(commandNormierterHandStellwertInProzent);
        }

        /// <summary>
        /// Trims or pads a dot-decimal string to a fixed number of digits after the dot, by text
        /// operations only. For 1 digit: "12.345" becomes "12.3", "42" becomes "42.0", and "12.3"
        /// stays as it is. With 0 digits, "42" stays "42". A null input is returned as null.
        /// </summary>
        protected string formatString(string? a_strInputString, int a_nLengthBehindComma)
        {
            string? strResult;
            strResult = a_strInputString;

            if (a_strInputString == null)
                return strResult;
            // IndexOf finds the first dot. The trim branch needs at least one digit before it
            // (position greater than 0) and enough characters after it.
            if (a_strInputString.Contains("."))
            {
                int nPositionOfComma = a_strInputString.IndexOf(".");
                if (nPositionOfComma > 0 &&
                    a_strInputString.Length >= nPositionOfComma + (a_nLengthBehindComma + 2))
                {
                    // The range end is the dot position plus the kept digits plus 1. With "12.345"
                    // and 1 digit: 2 + 1 + 1 = 4, so the result is "12.3".
                    strResult = a_strInputString[..(nPositionOfComma + (a_nLengthBehindComma+1))];
                }
                else
                {
                    // This pads only up to position plus digits. That bound is never beyond the
                    // existing length when the dot is followed by at least one character, so for
                    // example "12.3" is left unchanged.
                    while (strResult.Length < (nPositionOfComma+a_nLengthBehindComma))
                    {
                        strResult += "0";
                    }
                }
            }
            else
            {
                // An integer string gets a dot and the requested number of zeros. With 2 digits,
                // "7" becomes "7.00".
                if (a_nLengthBehindComma > 0)
                {
                    strResult += ".";
                    for (int i = 0; i < a_nLengthBehindComma; i++)
                    {
                        strResult += "0";
                    }
                }
            }
            return strResult;
        }

        /// <summary>
        /// Runs every 1000 ms from m_Timer_Tick. It writes the slider value only when all of these
        /// hold: it changed since the last send, the normalized-setpoint button is on, no write for
        /// that command is pending, and the slider holds a valid value. Otherwise the change flag
        /// stays set and is tried again on the next check.
        /// </summary>
        protected void kommuniziereAenderungVonNormierterStellwert()
        {
            if (m_bDeaktiviereNormierterStellwertBeiSchreibvorgang)
                return;

            if (m_bNormierterStellwertGeaendert &&
                (m_fLastPositionValue != m_ctrlNumericSliderNormierterStellwert.Value))
                if (m_ctrlButtonNormierterStellwert.IsChecked == true &&
                    !m_ListAusstehendeSchreibKommandos.Contains(commandNormierterHandStellwertInProzent) &&
                    m_ctrlNumericSliderNormierterStellwert.hasValidValue
                   )
                {
                    // The last-sent value and the flag are updated as soon as the write is sent,
                    // not when it is confirmed. A failed write is therefore not repeated unless
                    // the slider changes again.
                    writeAsync(commandNormierterHandStellwertInProzent, m_ctrlNumericSliderNormierterStellwert.Value);
                    m_fLastPositionValue = m_ctrlNumericSliderNormierterStellwert.Value;
                    m_bNormierterStellwertGeaendert = false;
                }
        }

        /// <summary>
        /// Sets a toggle button from code and runs the same logic as a user click, but only if its
        /// state actually changes. An already-off button therefore sends no extra write.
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
        /// Dispatches by the control's Name, so renaming a button in XAML requires changing the
        /// matching case. An unknown name throws. The button text is refreshed after the handler
        /// has sent its write.
        /// </summary>
        protected void onButtonsStateChange(ToggleButton a_Button)
        {
            switch (a_Button.Name)
            {
                case "m_ctrlButtonStangeEinfahren":
                    buttonStangeEinfahren_Click();
                    break;
                case "m_ctrlButtonStangeAusfahren":
                    buttonStangeAusfahren_Click();
                    break;
                case "m_ctrlButtonNormierterStellwert":
                    buttonNormierterStellwert_Click();
                    break;
                case "m_ctrlButtonBinaerausgang":
                    buttonBinaerausgang_Click();
                    break;
                default:
                    throw new Exception("Fehler in: IXRIRIO.TrovisE71Functions.CManualLevel.onButtonsStateChange(). Der Button: \"" + a_Button.Name + "\" ist nicht bekannt.");
            }

            setButtonText(a_Button);
        }

        /// <summary>
        /// The cast requires IsChecked to be true or false. A null (indeterminate) state makes the
        /// cast throw.
        /// </summary>
        protected void setButtonText(ToggleButton a_ToggleButton)
        {
            if ((bool)a_ToggleButton.IsChecked!)
                a_ToggleButton.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAN");
            else
                a_ToggleButton.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
        }

        /// <summary>
        /// The three stem buttons are mutually exclusive. Turning one on first switches the other
        /// two off through simulateButtonClick, and each of those that was on sends its own stop
        /// (NOTHING) write. The new movement command is sent last, so it is the final value the
        /// device receives.
        /// </summary>
        protected void buttonStangeEinfahren_Click()
        {
            if ((bool)m_ctrlButtonStangeEinfahren.IsChecked!)
            {
                simulateButtonClick(m_ctrlButtonStangeAusfahren, false);
                simulateButtonClick(m_ctrlButtonNormierterStellwert, false);
                // Movement writes bypass writeAsync's pending list, so each click is sent even if
                // a previous movement write is still open. The counter is still raised so closing
                // waits for it.
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandZustandStangenbewegung, STANGE_EINFAHREN);
                iconStangeEinfahrenImageSource = iconArrowUP;
            }
            else
            {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandZustandStangenbewegung, NOTHING); 
                iconStangeEinfahrenImageSource = iconInactiv;
            }
        }

        /// <summary>
        /// Same pattern as the retract button, with value 2 (STANGE_AUSFAHREN) and the down-arrow
        /// icon.
        /// </summary>
        protected void buttonStangeAusfahren_Click()
        {
            if ((bool)m_ctrlButtonStangeAusfahren.IsChecked!)
            {
                simulateButtonClick(m_ctrlButtonStangeEinfahren, false);
                simulateButtonClick(m_ctrlButtonNormierterStellwert, false);
                iconStangeAusfahrenImageSource = iconArrowDown;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandZustandStangenbewegung, STANGE_AUSFAHREN);
            }
            else
            {
                iconStangeAusfahrenImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandZustandStangenbewegung, NOTHING); 
            }
        }

        /// <summary>
        /// Switching to setpoint following (value 4) also marks the slider value as changed, so the
        /// next one-second check sends the current slider position.
        /// </summary>
        protected void buttonNormierterStellwert_Click()
        {
            if ((bool)m_ctrlButtonNormierterStellwert.IsChecked!)
            {
                simulateButtonClick(m_ctrlButtonStangeEinfahren, false);
                simulateButtonClick(m_ctrlButtonStangeAusfahren, false);
                iconNormierterStellwertImageSource = iconArrowUPAndDown;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandZustandStangenbewegung, STANGE_NOMINAL);
                m_bNormierterStellwertGeaendert = true;
                // Incrementing the last-sent value makes it differ from the slider, so the check
                // in kommuniziereAenderungVonNormierterStellwert passes even if the slider was not
                // moved. When it is still NaN, it stays NaN, which also compares unequal.
                m_fLastPositionValue++;
            }
            else
            {
                iconNormierterStellwertImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandZustandStangenbewegung, NOTHING);
            }
        }

        /// <summary>
        /// The binary output is independent of the stem buttons. It writes ON (1) or OFF (0) and
        /// swaps the icon.
        /// </summary>
        protected void buttonBinaerausgang_Click()
        {
            if ((bool)m_ctrlButtonBinaerausgang.IsChecked!)
            {
                iconBinaerausgangImageSource = iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandZustandBinaerausgang, ON);
            }
            else
            {
                iconBinaerausgangImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandZustandBinaerausgang, OFF);
            }
        }


        /// <summary>
        /// True only if every character is a decimal digit. "12.5" and "-3" give false, and an
        /// empty string gives true.
        /// </summary>
        protected bool istTextDezimalzahl(string a_strText)
        {
            for (int i=0; i<a_strText.Length; i++)
            {
                if (!char.IsDigit(a_strText[i]))
                    return false;
            }
            return true;
        }
#endregion
#region Event Handlers
        /// <summary>
        /// Translation runs first so that texts are in place before the initial reads fill in
        /// values.
        /// </summary>
        protected void Window_Loaded(object sender, RoutedEventArgs e)
        {
            translateWindow();

            // The adapter gets this window as its invoke object before the result handlers are
            // attached. Window_Closing clears it again, and the error handler checks it before
            // calling Close().
            m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)(System.Windows.Threading.DispatcherObject)this;
            m_CommunicationAdapter.readAsyncResultEvent +=
                new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
            m_CommunicationAdapter.writeAsyncResultEvent +=
                new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent +=
                new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);

            // Startup state: the test group is hidden, all indicators show the inactive image, and
            // the movement and output controls are disabled until the device reports an enabled
            // mode.
            m_ctrlGroupBoxTest.Visibility = Visibility.Collapsed;

            setStangenverstellungDefaultImages();
            setStellungsmeldungDefaultImages();
            setBinaerausgangDefaultImages();

            stangenbewegungControlAktivierung = false;
            binaerausgangControlAktivierung = false;

            // Initial reads: live values, the stored normalized manual setpoint, the stem status
            // and both enable states. The two enable-state reads repeat commands that
            // readDeviceValues has just queued, so they are skipped while those are pending.
            readDeviceValues();
            readDeviceParameters();
            readAsync(commandStatusHubverstellung);
            readAsync(commandFreigabeHubverstellung);
            readAsync(commandFreigabeBinaerausgang);

            // Only value polling starts here. m_Timer waits until a manual mode is enabled.
            m_GeraetewerteTimer.Start();
        }

#nullable disable
        /// <summary>
        /// Polling stops first. While requests are open, or a trigger write is pending, and
        /// communication works, closing is cancelled and m_bFensterSchliessen makes the next result
        /// handler call Close() again. Otherwise the window closes now.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            m_GeraetewerteTimer.Stop();

            // The single | evaluates both sides. The result is the same as ||, since both sides
            // are plain checks.
            if ((m_nAusstehendeKommunikation > 0) | (m_ListAusstehendeSchreibKommandos.Contains(commandTriggerTestmodus)))
            {
                if (!m_bCommunicationsProblem)
                {
                    m_bFensterSchliessen = true;
                    e.Cancel = true;
                    return;
                }
            }

            // When closing goes ahead, the test-mode trigger is switched off before the result
            // handlers are detached, so the window no longer sees the result of that final write.
            m_Timer.Stop();

            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync(commandTriggerTestmodus, OFF);

			// Detaching uses new delegate instances. Removal matches on target and method, so it
			// removes the handlers attached in Window_Loaded.
			m_CommunicationAdapter.readAsyncResultEvent -=
				new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
			m_CommunicationAdapter.writeAsyncResultEvent -=
				new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent -=
                new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
            // Clearing the invoke object also stops the error handler's Close() path from running
            // after the window has closed.
            m_CommunicationAdapter.invokeObject = null;
        }
#nullable enable

        /// <summary>
        /// Any error discards all bookkeeping. The counter is set to 0 and both pending lists are
        /// emptied, so every command may be sent again.
        /// </summary>
        protected void m_CommunicationAdapter_errorResultEvent(object? a_Sender, IErrorEventArg a_EventArgs)
        {
            // Es wurde ein Fehler beim Lesen der Werte aufgetreten.
            m_nAusstehendeKommunikation = 0;
            m_ListAusstehendeLeseKommandos.Clear();
            m_ListAusstehendeSchreibKommandos.Clear();

            // While communication is already marked as failed, or before any success, further
            // errors stop here. The message box is shown only for the first error after a working
            // period.
            if (m_bCommunicationsProblem)
                return;

            // Close() is requested here, but the message box below is still shown afterwards.
            if (m_bFensterSchliessen && (m_CommunicationAdapter.invokeObject != null))
            {
                Close();
            }

            // The error text is split at the first carriage return. For "Timeout\rDetails", the
            // main text is "Timeout" and the detail is "\rDetails", with the separator kept.
            // Without a carriage return, the whole text is the main message and the detail is
            // empty.
            int nPos = a_EventArgs.error.IndexOf("\r", 0);
            if (nPos == -1)
            {
                m_MessageBoxProvider.Show(a_EventArgs.error, "",
                    CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                    ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Exclamation, ProviderMessageBoxDefaultButton.Button1);
                m_bCommunicationsProblem = true;
            }
            else
            {
                string strErrorMessage = a_EventArgs.error.Substring(0, nPos);
                string strDisplayErrorMessage = a_EventArgs.error.Substring(nPos,a_EventArgs.error.Length-nPos);
                m_MessageBoxProvider.Show(strErrorMessage, strDisplayErrorMessage,
                    CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                    ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Exclamation, ProviderMessageBoxDefaultButton.Button1);
                m_bCommunicationsProblem = true;
            }
            // After an error, both manual-mode checkboxes are cleared and all movement and output
            // controls are disabled. Clearing the checkboxes can trigger their Unchecked handling
            // as well.
            m_ctrlCheckBoxStangenverstellungAktiv.IsChecked = false;
            m_ctrlCheckBoxAusgaengeAktiv.IsChecked = false;

            stangenbewegungControlAktivierung   = false;
            binaerausgangControlAktivierung     = false;

            // The stem mode state returns to deaktiviert, so a later disabled enable-state read
            // does not run the confirmed-mode reset.
            m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;

            m_bReturnCode = false;
        }

        /// <summary>
        /// A write result proves the link works, so the failure flag is cleared. The counter is
        /// decremented for every write result, including writes that were sent outside writeAsync.
        /// The pending entry is removed only if one exists.
        /// </summary>
        protected void m_CommunicationAdapter_writeAsyncResultEvent(object? a_Sender, IWriteItemEventArg a_EventArgs)
        {
            m_bCommunicationsProblem = false;
            m_nAusstehendeKommunikation--;
            if (m_ListAusstehendeSchreibKommandos.Contains(a_EventArgs.item))
            {
                m_ListAusstehendeSchreibKommandos.Remove(a_EventArgs.item);
            }
            // A postponed close is retried after each result. Window_Closing cancels again if
            // requests are still open.
            if (m_bFensterSchliessen)
            {
                Close();
            }
        }

        /// <summary>
        /// The counter is decremented only for reads listed as pending. Results for reads dropped
        /// by abortAll or by an error therefore leave it unchanged, but they are still displayed
        /// below.
        /// </summary>
        protected void m_CommunicationAdapter_readAsyncResultEvent(object? a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_bCommunicationsProblem = false;

            if (m_ListAusstehendeLeseKommandos.Contains(a_ReadEventArgs.item))
            {
                m_nAusstehendeKommunikation--;
                m_ListAusstehendeLeseKommandos.Remove(a_ReadEventArgs.item);
            }
                

            if (m_bFensterSchliessen)
            {
                Close();
            }

            // Each result is routed by comparing its command string with the configured commands.
            // A sentinel value shows "---" or "?" and leaves the last numeric value unchanged. Any
            // other value is shown with one decimal digit.
            if (a_ReadEventArgs.item == commandStellwertInProzent)
            {
                switch (a_ReadEventArgs.Value)
                {
                    case TV_SENSORBRUCH:
                    case TV_SENSORBRUCH_FLOAT:
                    case TV_SENSORWERT_NICHT_ERFASST:
                    case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                        wertStellwertInProzent = "---";
                        break;
                    case TV_UNDEFINIERT:
                    case TV_UNDEFINIERT_FLOAT:
                        wertStellwertInProzent = "?";
                        break;
                    default:
                        wertStellwertInProzent = formatString(a_ReadEventArgs.Value,LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                        m_fLetzterStellwertInProzent = a_ReadEventArgs.doubleValue;
                        break;
                }                                      
            }

            if (a_ReadEventArgs.item == commandHubAntriebInProzent)
            {
                switch (a_ReadEventArgs.Value)
                {
                    case TV_SENSORBRUCH:
                    case TV_SENSORBRUCH_FLOAT:
                    case TV_SENSORWERT_NICHT_ERFASST:
                    case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                        wertHubAntriebInProzent = "---";
                        break;
                    case TV_UNDEFINIERT:
                    case TV_UNDEFINIERT_FLOAT:
                        wertHubAntriebInProzent = "?";
                        break;
                    default:
                        wertHubAntriebInProzent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                        m_fLetzerHubInProzent = a_ReadEventArgs.doubleValue;
                        break;
                }
            }

            if (a_ReadEventArgs.item == commandRegelabweichungInProzent)
            {
                switch (a_ReadEventArgs.Value)
                {
                    case TV_SENSORBRUCH:
                    case TV_SENSORBRUCH_FLOAT:
                    case TV_SENSORWERT_NICHT_ERFASST:
                    case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                        wertRegelabweichungInProzent = "---";
                        break;
                    case TV_UNDEFINIERT:
                    case TV_UNDEFINIERT_FLOAT:
                        wertRegelabweichungInProzent = "?";
                        break;
                    default:
                        wertRegelabweichungInProzent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                            break;
                }
            }

            // A non-zero stem status marks activation as successful by adding the 0x04 flag. If
            // the status string equals "2" (extend), the normalized-setpoint label, slider and
            // button are disabled. Nothing in this handler enables them again.
            if (a_ReadEventArgs.item == commandStatusHubverstellung)
            {
                if (a_ReadEventArgs.intValue != NOTHING)
                {
                    m_StatusBetriebsebene |= TStatusBetriebsebene.betriebsebeneAktivierungErfolgreich;
                    if (a_ReadEventArgs.Value == STANGE_AUSFAHREN.ToString())
                    {
                        m_ctrlLabelNormierterStellwert.IsEnabled = false;
                        m_ctrlNumericSliderNormierterStellwert.IsEnabled = false;
                        m_ctrlButtonNormierterStellwert.IsEnabled = false;
                    }
                }
            }

            // The device's stored manual setpoint is copied into the slider. The guard flag is set
            // only around the assignment, so the one-second forwarding check cannot send the value
            // back from within this update.
            if (a_ReadEventArgs.item == commandNormierterHandStellwertInProzent)
            {
                m_bDeaktiviereNormierterStellwertBeiSchreibvorgang = true;
                m_ctrlNumericSliderNormierterStellwert.Value = a_ReadEventArgs.doubleValue;
                m_bDeaktiviereNormierterStellwertBeiSchreibvorgang = false;
            }

            // The enable state only overrides the checkbox after the grace period. For example, if
            // the device still answers "0" 2500 ms after the box was checked, the box is cleared.
            // Before that, the controls are only locked. Reads arriving before the device confirms
            // therefore do not undo the user's request.
            if (a_ReadEventArgs.item == commandFreigabeHubverstellung)
            {
                bool bButtonsDeaktivieren = false;
                if (m_nMillisekundenNachHandebeneStangenverstellungAktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG)
                {
                    bButtonsDeaktivieren = true;
                }

                // Locks the controls if the device reports the mode off, or if it is not enabled
                // locally, whatever the device answers.
                if (a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT
                    || !m_bHandebeneStangenverstellungAktiviert)
                {
                    if (bButtonsDeaktivieren)
                        m_ctrlCheckBoxStangenverstellungAktiv.IsChecked = false;
                    stangenbewegungControlAktivierung = false;
                    iconFreigabeDerHandebeneImageSource = iconLock;
                    setStangenverstellungDefaultImages();
                }
                

                // The controls are enabled only when the device reports "1" and the mode is
                // enabled locally. The grace counter then stops at -1, so later disabled reads no
                // longer uncheck the box through the grace rule.
                if (a_ReadEventArgs.Value == HANDEBENE_AKTIVIERT
                    && m_bHandebeneStangenverstellungAktiviert)
                {
                    iconFreigabeDerHandebeneImageSource = iconActiv;
                    stangenbewegungControlAktivierung = true;
                    m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;
                }

                // A disabled answer while the state is exactly 0x06 (requested and confirmed)
                // means the device dropped a mode that had been active. Everything is reset
                // directly: flags, counter, state and all three stem buttons, with their button
                // texts. These resets send no movement writes.
                if (a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT
                        && m_StatusBetriebsebene == (TStatusBetriebsebene.betriebsebeneAktivierungAngefordert | TStatusBetriebsebene.betriebsebeneAktivierungErfolgreich))
                {
                    setStangenverstellungDefaultImages();
                    // Checkbox soll nicht erneut versuchen, die Stangenverstellung zu aktivieren.
                    m_ctrlCheckBoxStangenverstellungAktiv.Unchecked -= new RoutedEventHandler(m_CheckBox_Unchecked);
                    m_ctrlCheckBoxStangenverstellungAktiv.IsChecked = false;
                    m_ctrlCheckBoxStangenverstellungAktiv.Unchecked += new RoutedEventHandler(m_CheckBox_Unchecked);

                    stangenbewegungControlAktivierung = false;
                    m_bHandebeneStangenverstellungAktiviert = false;
                    m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;
                    m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;
                    // IsChecked is set directly instead of through simulateButtonClick, so no stop
                    // writes are sent to a device that has already left the mode.
                    m_ctrlButtonStangeEinfahren.IsChecked = false;
                    setButtonText(m_ctrlButtonStangeEinfahren);
                    m_ctrlButtonStangeAusfahren.IsChecked = false;
                    setButtonText(m_ctrlButtonStangeAusfahren);
                    m_ctrlButtonNormierterStellwert.IsChecked = false;
                    setButtonText(m_ctrlButtonNormierterStellwert);
                    // m_Timer stops only if the binary-output mode is not enabled either.
                    if (!istEineHandebeneAktiv())
                        m_Timer.Stop();
                }

            }

            // Same enable-state rules for the binary output: a grace period before unchecking,
            // locking on a disabled or locally-off state, and enabling only on "1" with the mode
            // on locally. This section has no confirmed-mode reset.
            if (a_ReadEventArgs.item == commandFreigabeBinaerausgang)
            {
                bool bButtonsDeaktivieren = false;
                if (m_nMillisekundenNachHandebeneAusgaengeAktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG)
                {
                    bButtonsDeaktivieren = true;
                }

                // Both enable-state sections set iconFreigabeDerHandebeneImageSource. When both
                // results arrive in the same polling round, the one handled later decides the
                // icon.
                if (a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT
                    || !m_bHandebeneBinaerausgangAktiviert)
                {
                    if (bButtonsDeaktivieren)
                        m_ctrlCheckBoxAusgaengeAktiv.IsChecked = false;
                    binaerausgangControlAktivierung = false;
                    iconFreigabeDerHandebeneImageSource = iconLock;
                    setBinaerausgangDefaultImages();
                }


                if (a_ReadEventArgs.Value == HANDEBENE_AKTIVIERT
                    && m_bHandebeneBinaerausgangAktiviert)
                {
                    iconFreigabeDerHandebeneImageSource = iconActiv;
                    binaerausgangControlAktivierung = true;
                    m_nMillisekundenNachHandebeneAusgaengeAktivierung = -1;
                }
            }
        }
#nullable disable
        /// <summary>
        /// Shared click handler for the four toggle buttons. The sender must be a ToggleButton
        /// whose name onButtonsStateChange knows.
        /// </summary>
        protected void button_Click(Object a_oSender, RoutedEventArgs a_EventArgs)
        {
            onButtonsStateChange((ToggleButton)a_oSender);
        }
#nullable enable

        /// <summary>
        /// Setting DialogResult closes a window shown as a dialog, which runs Window_Closing and
        /// its check for open requests.
        /// </summary>
        protected void m_ctrlButtonClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = m_bReturnCode;
        }

        /// <summary>
        /// m_Timer runs every 500 ms while a manual mode is enabled. Over one 5000 ms cycle, the
        /// trigger check runs on every tick, and the setpoint forwarding runs at 1000, 2000, 3000,
        /// 4000 and 5000. The cycle then restarts from 0.
        /// </summary>
        protected void m_Timer_Tick(Object a_oSender, EventArgs a_EventArgs)
        {
            m_nMilliseconds += TIMER_DURATION;

            // Only counters that have been started (0 or more) advance. -1 stays -1.
            if (m_nMillisekundenNachHandebeneStangenverstellungAktivierung >= 0)
                m_nMillisekundenNachHandebeneStangenverstellungAktivierung += TIMER_DURATION;

            if (m_nMillisekundenNachHandebeneAusgaengeAktivierung >= 0)
            m_nMillisekundenNachHandebeneAusgaengeAktivierung += TIMER_DURATION;

            // The trigger check runs before the reset below. Otherwise it would never see
            // m_nMilliseconds at 5000.
            checkTriggerCommand();
            if (m_nMilliseconds % GERAETEWERTE_TIMER_DURATION == 0)
                kommuniziereAenderungVonNormierterStellwert();

            if (m_nMilliseconds >= TRIGGER_INTERVAL)
                m_nMilliseconds = 0;
        }

        /// <summary>
        /// Each second, the five live values and enable states are requested again. Any that are
        /// still pending from the last round are skipped.
        /// </summary>
        protected void m_GeraetewerteTimer_Tick(object? sender, EventArgs e)
        {
            readDeviceValues();
        }
            
        /// <summary>
        /// Only valid slider values mark a change. The actual write happens later, in the
        /// one-second check.
        /// </summary>
        protected void m_ctrlNumericSliderNormalizedPositioningValue_valueChangedEvent(object? sender, EventArgs e)
        {
            if (m_ctrlNumericSliderNormierterStellwert.hasValidValue)
                m_bNormierterStellwertGeaendert = true;
        }

        /// <summary>
        /// Marking the event handled and forcing IsOpen to false keeps any context menu from
        /// appearing on the text box.
        /// </summary>
        protected void m_ctrlTextBox_ContextMenuOpening(object? sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
            TextBox senderTextBox = (TextBox)sender!;
            if (senderTextBox.ContextMenu != null)
                ((TextBox)sender!).ContextMenu!.IsOpen = false;            
        }

        /// <summary>
        /// Dispatches on the checkbox name to pick the mode's enable command. It starts the grace
        /// counter, sets the local mode flag and, for the stem mode, sets the state to exactly
        /// "requested". An unknown name throws before any traffic is sent.
        /// </summary>
        protected void m_CheckBox_Checked(object? a_oSender, RoutedEventArgs a_RoutedEventArgs)
        {
            CheckBox senderCheckBox = (CheckBox)a_oSender!;
            string strCommand = null!;

            m_bManualLevelActivatedOnClick = true;
            switch (senderCheckBox.Name)
            {
                case "m_ctrlCheckBoxStangenverstellungAktiv":
                    m_nMillisekundenNachHandebeneStangenverstellungAktivierung = 0;
                    strCommand = commandFreigabeHubverstellung;
                    m_bHandebeneStangenverstellungAktiviert = true;
                    m_StatusBetriebsebene = TStatusBetriebsebene.betriebsebeneAktivierungAngefordert;
                    break;
                case "m_ctrlCheckBoxAusgaengeAktiv":
                    m_nMillisekundenNachHandebeneAusgaengeAktivierung = 0;
                    strCommand = commandFreigabeBinaerausgang;
                    m_bHandebeneBinaerausgangAktiviert = true;
                    break;
                default:
                    throw new Exception("Fehler in IXRIRIO.TrovisE71Functions.CManualLevel.m_CheckBox_Click(). " +
                        "Die CheckBox \"" + senderCheckBox.Name +"\" exisitert nicht im Formular!");
            }

            // Enabling either manual level aborts every request still in flight and resets the
            // pending-read list and counter, so results of older reads are ignored until they are
            // asked for again. The pending-write list is cleared as well, so aborted writes can be
            // sent again.
            m_CommunicationAdapter.abortAll();
            m_ListAusstehendeLeseKommandos.Clear();
            m_ListAusstehendeSchreibKommandos.Clear();
            m_nAusstehendeKommunikation = 0;
            // Sende Kommando, um den Testmodus im Python-Skript zu aktivieren.
            m_nAusstehendeKommunikation++;
            // The trigger ON write is sent before the mode's enable write. Both bypass the
            // pending-write list, so they go out even if identical writes are still pending.
            m_CommunicationAdapter.writeAsync(commandTriggerTestmodus, ON); 

            // Sende Befehl, um die Hubverstellung zu aktivieren.
            m_nAusstehendeKommunikation++;
            // The reads that follow use the deduplicating helper. Since the pending lists were
            // just cleared, they are always sent here.
            m_CommunicationAdapter.writeAsync(strCommand, ON); 

            // Teste, ob die Hubverstellung aktiviert wurde
            readAsync(commandStatusHubverstellung);
            // Sende Anfrage für Active, Server-Activation als Antwort erwarten.
            readAsync(strCommand); 


            // Starting an already running DispatcherTimer is harmless, so enabling the second mode
            // while the first is active changes nothing here.
            m_Timer.Start();
        }

        /// <summary>
        /// Switching a mode off stops its grace counter, clears its local flag and switches off its
        /// buttons through simulateButtonClick. Each button that was on sends a stop or OFF write.
        /// The mode's disable command is then sent.
        /// </summary>
        protected void m_CheckBox_Unchecked(object? a_oSender, RoutedEventArgs a_RoutedEventArgs)
        {
            CheckBox senderCheckBox = (CheckBox)a_oSender!;
            string strCommand = null!;

            switch (senderCheckBox.Name)
            {
                case "m_ctrlCheckBoxStangenverstellungAktiv":
                    m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;
                    strCommand = commandFreigabeHubverstellung;
                    m_bHandebeneStangenverstellungAktiviert = false;
                    m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;
                    // For the stem mode, all three movement buttons are switched off. A button
                    // that was on sends a stop (NOTHING) write before the mode is disabled.
                    simulateButtonClick(m_ctrlButtonStangeEinfahren, false);
                    simulateButtonClick(m_ctrlButtonStangeAusfahren, false);
                    simulateButtonClick(m_ctrlButtonNormierterStellwert, false);
                    break;
                case "m_ctrlCheckBoxAusgaengeAktiv":
                    m_nMillisekundenNachHandebeneAusgaengeAktivierung = -1;
                    strCommand = commandFreigabeBinaerausgang;
                    m_bHandebeneBinaerausgangAktiviert = false;
                    simulateButtonClick(m_ctrlButtonBinaerausgang, false);
                    break;
                default:
                    throw new Exception("Fehler in IXRIRIO.TrovisE71Functions.CManualLevel.m_CheckBox_Click(). " +
                        "Die CheckBox \"" + senderCheckBox.Name +"\" exisitert nicht im Formular!");
            }

            // The shared enable icon shows the lock even if the other mode is still enabled.
            iconFreigabeDerHandebeneImageSource = iconLock;

            m_bManualLevelActivatedOnClick = false;
            // The disable write bypasses the pending list, so it is sent even if an enable write
            // for the same command is still unanswered.
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync(strCommand, OFF); // Sende Anfrage für Deactiv, Server-Activation als Antwort erwarten.

            // The trigger is switched off only when neither mode is enabled any more. The local
            // flag has already been cleared above, so this check reflects the new state.
            if (!istEineHandebeneAktiv())
            {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandTriggerTestmodus, OFF); // Sende Kommando, um den Testmodus im Python-Skript zu deaktivieren.
            }

            // Teste, ob die Hubverstellung noch aktiviert ist
            readAsync(commandStatusHubverstellung);
            // Sende Anfrage für Deactiv, Server-Activation als Antwort erwarten.
            readAsync(strCommand);

            // m_Timer stops only when the last enabled mode is switched off. The status and
            // enable-state reads above are still answered, because value polling continues.
            if (!istEineHandebeneAktiv())
                m_Timer.Stop();
        }
#endregion
    }
}
#nullable disable
