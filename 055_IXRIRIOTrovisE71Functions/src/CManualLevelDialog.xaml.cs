/*
 * Runs a WPF dialog that puts a device's manual levels (rod movement, position feedback, binary
 * output) under hand control through an asynchronous communication adapter, using command strings
 * the caller sets as properties. Ticking a level checkbox writes a trigger and a release and
 * starts a 500 ms timer that repeats the trigger every 5 s and sends edited slider values each
 * second. A second 1 s timer polls readings. Read and write results arrive as adapter events and
 * are matched against pending-command lists. They update bound properties, icons and checkboxes,
 * while errors uncheck every level and make the dialog return false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisE71Functions
{
	/// <summary>
	/// Formularklasse zum anzeigen der Handebenen-Register eines Gerätes.
	/// </summary>
	public partial class CManualLevelDialog : Window
	{
		#region Inner-Class: TStatusBetriebsebene
		/// <summary>
		/// Bits of the rod level's activation handshake. Ticking the rod box sets the request bit
		/// (2), and a nonzero status read ORs in the success bit (4), so 6 marks an activation the
		/// device accepted. Because deaktiviert (1) is a bit of its own, a status read arriving
		/// while the state is deaktiviert gives 5, not 6, and so does not count as an accepted
		/// request.
		/// </summary>
		[Flags]
		protected enum TStatusBetriebsebene
		{
			deaktiviert = 1,
			betriebsebeneAktivierungAngefordert = 2,
			betriebsebeneAktivierungErfolgreich = 4,
			betriebsebeneDeaktiviertVonGerät = 8
		}
		#endregion

		#region Konstanten
		/// <summary>
		/// Zeitintervall, nach dem der TriggerBefehl abgesetzt werden muss.
		/// </summary>
		protected const int TRIGGER_INTERVAL = 5000;

		/// <summary>
		/// Grundgeschwindigkeit des Timers
		/// </summary>
		protected const int TIMER_DURATION = 500;

		/// <summary>
		/// Geschwindigkeit des Timers zur Aktualisierung der Geräte-Werte.
		/// </summary>
		protected const int GERAETEWERTE_TIMER_DURATION = 1000;

		/// <summary>
		/// Wert für die Aktivierung des Menüs.
		/// </summary>
		protected const int ON = 1;

		/// <summary>
		/// Wert für die Deaktivierung des Meneüs.
		/// </summary>
		protected const int OFF = 0;

        /// <summary>
		/// Neutrale Stangenbewegung.
		/// </summary>
		protected const int NOTHING = 0;

		/// <summary>
		/// Befehl zum Einfahren der Stellstange.
		/// </summary>
		protected const int STANGE_EINFAHREN = 1;

		/// <summary>
		/// Befehl zum Ausfahren der Stellstange.
		/// </summary>
		protected const int STANGE_AUSFAHREN = 2;

		/// <summary>
		/// Befehl zur Bewegung der Stellstange im den normierten Sollwert.
		/// </summary>
		protected const int STANGE_NOMINAL = 4;

		/// <summary>
		/// Handstellwert in Prozent.
		/// </summary>
		protected const int NORMALIZED_POSITION_FEEDBACK = 1;

		/// <summary>
		/// Handstellungsmeldung in einem absoluten Wert.
		/// </summary>
		protected const int ABSOLUT_POSITION_FEEDBACK = 2;

		/// <summary>
		/// Herausgabe eines Alarmmeldung.
		/// </summary>
		protected const int ISSUE_ERROR_MESSAGE = 4;
		
		/// <summary>
		/// Fehlercodes für fehlende Geräteparameter.
		/// </summary>
		protected const string TV_SENSORBRUCH = "3000";
		/// <summary>
		/// Results are compared as raw strings, so each code is listed in its integer and its
		/// decimal spelling; any other text, such as "300.00", falls through to the numeric branch
		/// and is shown as a number.
		/// </summary>
		protected const string TV_SENSORBRUCH_FLOAT = "300.0";
		protected const string TV_SENSORWERT_NICHT_ERFASST = "3001";
		protected const string TV_SENSORWERT_NICHT_ERFASST_FLOAT = "300.1";
		protected const string TV_UNDEFINIERT = "3002";
		protected const string TV_UNDEFINIERT_FLOAT = "300.2";
		#endregion

		#region Konstanten
		/// <summary>
		/// Anzahl der Nachkommastellen.
		/// </summary>
		protected const int LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES = 1;

		protected const int LENGTH_BEHIND_COMMA_FOR_MILLI_AMPERE_VALUES = 1;

		/// <summary>
		/// Anzahl der Nachkommastellen.
		/// </summary>
		protected const int LENGTH_BEHIND_COMMA_FOR_NON_PERCENT_VALUES = 2;

		/// <summary>
		/// Einheit: Volt
		/// </summary>
		protected const string EINHEIT_VOLT = "V";

		/// <summary>
		/// Einheit: MilliAmpere
		/// </summary>
		protected const string EINHEIT_MILLI_AMPERE = "mA";

		/// <summary>
		/// Grace period in ms after a box is ticked. The counter grows by 500 per tick, so it first
		/// exceeds 2000 at 2500 ms, on the fifth tick, and only from then on does a release read of
		/// "0" untick the box.
		/// </summary>
		protected const int REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG = 2000;
		#endregion

		#region Konstanten

		/// <summary>
		/// Release values are matched against the result text exactly, so only the strings "0" and
		/// "1" select a branch in the read handler.
		/// </summary>
		protected const string HANDEBENE_DEAKTIVIERT = "0";

		protected const string HANDEBENE_AKTIVIERT = "1";

		protected const int BONUS_SCHLIESSVERSUCHE = 20;
		#endregion

		#region Members
        /// <summary>
        /// Ticks every 500 ms while at least one level is in use. It is started in
        /// m_CheckBox_Checked and stopped when no level stays active, when the device drops the rod
        /// release, or on closing.
        /// </summary>
        protected DispatcherTimer m_Timer;

        /// <summary>
        /// Polls the readings every 1000 ms from Window_Loaded until the window closes.
        /// </summary>
        protected DispatcherTimer m_GeraetewerteTimer;

		/// <summary>
		/// Supplies the language that translateWindow applies.
		/// </summary>
		protected IApplicationInfo m_ApplicationInfo;

		/// <summary>
		/// Adapter für die Kommunikation mit der Gerätekommunikation.
		/// </summary>
		protected IEasyCommunicationAdapter m_CommunicationAdapter;

		/// <summary>
		/// Bibliothek für die Führung eines Meldefensters des Systems.
		/// </summary>
		protected IMessageBoxProvider m_MessageBoxProvider;

		/// <summary>
		/// Millisekunden seit dem letzten Trigger-Kommando an das TROVIS-Gerät.
		/// </summary>
		protected int m_nMilliseconds;

		/// <summary>
		/// Rückgabecode des Handebenen-Dialog ( true = OK, false = ABBRECHEN)
		/// </summary>
		protected bool m_bReturnCode;
						
		/// <summary>
		/// Gibt an ob die Handebene durch einen OnClick-Event aktiviert wurde.
		/// </summary>
		protected bool m_bManualLevelActivatedOnClick;
		
		/// <summary>
		/// Gibt an, ob die Stangenverstellung freigeschaltet ist.
		/// </summary>
		protected bool m_bHandebeneStangenverstellungAktiviert;

		/// <summary>
		/// Gibt an, ob die Stellungsmeldung freigeschaltet ist.
		/// </summary>
		protected bool m_bHandebeneStellungsmeldungAktiviert;

		/// <summary>
		/// Gibt an, ob die Binären Ausgänge freigeschaltet sind.
		/// </summary>
		protected bool m_bHandebeneBinaerausgangAktiviert;

        /// <summary>
        /// Raised for each read or write sent. It is lowered only when a result arrives for a
        /// command held in one of the pending lists, and it is reset to 0 on errors, on closing and
        /// before the unlock writes.
        /// </summary>
        protected int m_nAusstehendeKommunikation;

        protected int m_nLetzteAusstehendeKommunikation;

        /// <summary>
        /// Set at the start of Window_Closing. From then on, read results, write results and ticks
        /// of either timer call Close again.
        /// </summary>
        protected bool m_bFensterSchliessen;

        /// <summary>
        /// True only while a read result is placed into the normalized setpoint slider;
        /// kommuniziereAenderungVonNormierterStellwert returns at once while it is set.
        /// </summary>
        protected bool m_bDeaktiviereNormierterStellwertBeiSchreibvorgang;

        /// <summary>
        /// Set by valid slider input and by switching the normalized setpoint button on, and
        /// cleared once the value has been written.
        /// </summary>
        protected bool m_bNormierterStellwertGeaendert;

        /// <summary>
        /// Same guard and change-flag pair as the two fields above, for the normalized position
        /// feedback slider.
        /// </summary>
        protected bool m_bDeaktiviereNormierteStellungsmeldungBeiSchreibvorgang;

        protected bool m_bNormierteSelltungsmeldungGeaendert;

        /// <summary>
        /// Same guard and change-flag pair, for the absolute position feedback slider.
        /// </summary>
        protected bool m_bDisableAbsolutePositionFeedbackWhileWriting;

        protected bool m_bAbsolutePositionFeebackValueChanged;

		/// <summary>
		/// Last values written for the three sliders. They start as NaN, which is unequal to every
		/// slider value, so the first check after a change writes. The mode buttons add 1 so that a
		/// slider value equal to the last write still differs and is sent again.
		/// </summary>
		protected double m_fLastPositionValue = double.NaN;

		protected double m_fLastNormalizedPositionFeedbackValue = double.NaN;		

		protected double m_fLastAbsolutePositionFeedbackValue = double.NaN;	

		/// <summary>
		/// Commands whose read or write result is outstanding. A listed command is not sent again,
		/// its entry goes when the result event arrives, and both lists are emptied on error and
		/// before unlocking.
		/// </summary>
		protected List<string> m_ListAusstehendeLeseKommandos;

		protected List<string> m_ListAusstehendeSchreibKommandos;

        /// <summary>
        /// Divisor for absolute feedback values read from the device and multiplier for values
        /// written back. It stays 2 until the unit read returns a nonzero integer, which sets it to
        /// 1.
        /// </summary>
        protected int m_nStellungsmeldungsMultiplikator = 2;

        /// <summary>
        /// Hilfsvariable. Erhält für alle einzulesenden Sensorwerte den Bewegungswert
        /// für die Hilfsstange. Ist zu einem Z. der Sensorwert in % zu ziehen, so wird der passende
        /// Wert nach vorherigem Einlesen des Volt-Werte berechnet. Ist zu einem Zeitpunkt der Sensorwert
        /// in V zu setzen, so wird ein vorher in % eingelesener Wert mit dem hier gespeicherten Stellungsmeldungsmultiplikator umgerechnet.
        /// Ist also ein % Wert da, so wird er zurückverwandelt und mit dem Teiler oder dem Multiplikator aus m_nStellungsmeldungsMultiplikator
        /// multipliziert um die korrekte Bewegung der Hilfsstange zu erhalten.
        /// </summary>
        protected int m_nTeilerfaktor;

		protected CultureInfo m_ParsingCultureInfo;

        /// <summary>
        /// Last numeric setpoint and travel in percent. Only normal readings store them, so error
        /// codes leave the previous numbers in place.
        /// </summary>
        protected double m_fLetzterStellwertInProzent = double.NaN;

        protected double m_fLetzerHubInProzent = double.NaN;

        protected int m_nAusstehendenKommunikationenBeiErstenSchliessen;

        protected bool m_bAusstehendenKommunikationenBeiErstemSchliessenGesetzt;

        protected int m_nZaehlerSchliessversuche;

		/// <summary>
		/// Milliseconds since each level box was ticked. -1 means not counting, ticking sets 0, and
		/// m_Timer_Tick adds 500 per tick while the value is 0 or more. It returns to -1 when the
		/// device confirms the release or the box is unticked.
		/// </summary>
		protected int m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;

		protected int m_nMillisekundenNachHandebeneStellungsmeldungAktivierung = -1;

        protected int m_nMillisekundenNachHandebeneAusgaengeAktivierung = -1;

        /// <summary>
        /// Handshake state of the rod level; its bits are explained at TStatusBetriebsebene.
        /// </summary>
        protected TStatusBetriebsebene m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;

        /// <summary>
        /// Starts true, so no error box appears before any read or write has succeeded. Each
        /// success clears it and each error sets it, so only the first error after a success is
        /// shown. m_CheckBox_Checked skips the unlock writes while it is true.
        /// </summary>
        protected bool m_bKommunikationsfehler = true;
		#endregion

		#region Dependency-Properties

		/// <summary>
		/// Display texts bound by the window. "100" is shown until the first matching read result
		/// replaces it.
		/// </summary>
		public static DependencyProperty valueActuatorTravelProperty = DependencyProperty.Register("valueActuatorTravel", typeof(string), typeof(CManualLevelDialog), new FrameworkPropertyMetadata("100"));
		
		public static DependencyProperty valueValvePositionFeedbackPercentProperty = DependencyProperty.Register("valueValvePositionFeedbackPercent", typeof(string), typeof(CManualLevelDialog), new FrameworkPropertyMetadata("100"));

		public static DependencyProperty valueValvePositionFeedbackVoltProperty = DependencyProperty.Register("valueValvePositionFeedbackVolt", typeof(string), typeof(CManualLevelDialog), new FrameworkPropertyMetadata("100"));

		public static DependencyProperty wertRegelabweichungInProzentProperty = DependencyProperty.Register("wertRegelabweichungInProzent", typeof(string), typeof(CManualLevelDialog), new FrameworkPropertyMetadata("100"));

		public static DependencyProperty wertStellwertInProzentProperty = DependencyProperty.Register("wertStellwertInProzent", typeof(string), typeof(CManualLevelDialog), new FrameworkPropertyMetadata("100"));

		/// <summary>
		/// Enable states for the three groups. They start false and become true only when a release
		/// read returns "1" while the matching box is ticked.
		/// </summary>
		protected static DependencyProperty stangenbewegungControlAktivierungProperty = DependencyProperty.Register("stangenbewegungControlAktivierung", typeof(bool), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(false));

		protected static DependencyProperty stellungsmeldungControlAktivierungProperty = DependencyProperty.Register("stellungsmeldungControlAktivierung", typeof(bool), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(false));

		protected static DependencyProperty binaerausgangControlAktivierungProperty = DependencyProperty.Register("binaerausgangControlAktivierung", typeof(bool), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(false));
		
        /// <summary>
        /// Lock or active icon for the releases. All three release reads set this one property, so
        /// it shows the outcome of whichever read arrived last.
        /// </summary>
        public static DependencyProperty iconFreigabeDerHandebeneImageSourceProperty = DependencyProperty.Register("iconFreigabeDerHandebeneImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        /// <summary>
		/// Property für die Image-Datei für den Stange-Einfahren-Button.
		/// </summary>
		public static DependencyProperty iconStangeEinfahrenImageSourceProperty = DependencyProperty.Register("iconStangeEinfahrenImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        /// <summary>
		/// Property für die Image-Datei für den Stange-Ausfahren-Button.
		/// </summary>
		public static DependencyProperty iconStangeAusfahrenImageSourceProperty = DependencyProperty.Register("iconStangeAusfahrenImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        /// <summary>
		/// Property für die Image-Datei für den Normierter-Stellwert-Button.
		/// </summary>
		public static DependencyProperty iconNormierterStellwertImageSourceProperty = DependencyProperty.Register("iconNormierterStellwertImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        /// <summary>
		/// Property für die Image-Datei für die Stellungsmeldung in Prozent.
		/// </summary>
		public static DependencyProperty iconStellungsmeldungInProzentImageSourceProperty = DependencyProperty.Register("iconStellungsmeldungInProzentImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        /// <summary>
		/// Property für die Image-Datei für den Normierte-Stellungsmeldung-Button.
		/// </summary>
		public static DependencyProperty iconNormierteStellungsmeldungImageSourceProperty = DependencyProperty.Register("iconNormierteStellungsmeldungImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        /// <summary>
		/// Property für die Image-Datei für den Absolute-Stellungsmeldung-Button.
		/// </summary>
		public static DependencyProperty iconAbsoluteStellungsmeldungImageSourceProperty = DependencyProperty.Register("iconAbsoluteStellungsmeldungImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        /// <summary>
		/// Property für die Image-Datei für den Fehlermeldung-Ausgeben-Button.
		/// </summary>
		public static DependencyProperty iconFehlermeldungAusgebenImageSourceProperty = DependencyProperty.Register("iconFehlermeldungAusgebenImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        /// <summary>
		/// Property für die Image-Datei für den Binärausgang-Button.
		/// </summary>
		public static DependencyProperty iconBinaerausgangImageSourceProperty = DependencyProperty.Register("iconBinaerausgangImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));
		#endregion

		#region Properties
		/// <summary>
		/// Gerät für das die Handwerte angezeigt werden.
		/// </summary>
		public string gerät { get; set; }

		/// <summary>
		/// Travel text from commandMeasuredValueActuator results, cut to one decimal, or "---" and
		/// "?" for the error codes.
		/// </summary>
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

		/// <summary>
		/// Percent feedback text. It also shows "---" when absolute feedback is on for a device
		/// whose name contains 3374 or 3375.
		/// </summary>
		public string valueValvePositionFeedbackPercent
		{
			get
			{
                return (string)GetValue(valueValvePositionFeedbackPercentProperty);
			}
			set
			{
				SetValue(valueValvePositionFeedbackPercentProperty, value);
			}
		}

		/// <summary>
		/// Absolute feedback text: the raw reading divided by the multiplier and cut to one
		/// decimal.
		/// </summary>
		public string valueValvePositionFeedbackVolt
		{
			get
			{
                return (string)GetValue(valueValvePositionFeedbackVoltProperty);
			}
			set
			{
				SetValue(valueValvePositionFeedbackVoltProperty, value);
			}
		}

		/// <summary>
		/// Regelabweichung in Prozent.
		/// </summary>
		public string wertRegelabweichungInProzent
		{
			get
			{
                return (string)GetValue(wertRegelabweichungInProzentProperty);
			}
			set
			{
				SetValue(wertRegelabweichungInProzentProperty, value);
			}
		}

		/// <summary>
		/// Stellwert in Prozent.
		/// </summary>
		public string wertStellwertInProzent
		{
			get
			{
                return (string)GetValue(wertStellwertInProzentProperty);
			}
			set
			{
				SetValue(wertStellwertInProzentProperty, value);
			}
		}

		/// <summary>
		/// Einstellung ob die Stangenverstellungsbox aufgrund des Geräte-Datenpunktes "FreigabeStangenbewegung" aktiv oder inaktiv ist.
		/// Wenn die Box im Geräte nicht aktiv ist, so soll sie inaktiv sein und umgekehrt.
		/// </summary>
		protected bool stangenbewegungControlAktivierung
		{
			get
			{
                return (bool)GetValue(stangenbewegungControlAktivierungProperty);
			}
			set
			{
				SetValue(stangenbewegungControlAktivierungProperty, value);
			}
		}

		/// <summary>
		/// Einstellung ob die Stellungsmeldungsbox aufgrund des Geräte-Datenpunktes "FreigabeStellungsmeldung" aktiv oder inaktiv ist.
		/// Wenn die Box im Geräte nicht aktiv ist, so soll sie inaktiv sein und umgekehrt.
		/// </summary>
		protected bool stellungsmeldungControlAktivierung
		{
			get
			{
                return (bool)GetValue(stellungsmeldungControlAktivierungProperty);
			}
			set
			{
				SetValue(stellungsmeldungControlAktivierungProperty, value);
			}
		}

		/// <summary>
		/// Einstellung ob die Binaerausgangsbox aufgrund des Geräte-Datenpunktes "FreigabeBinaerausgang" aktiv oder inaktiv ist.
		/// Wenn die Box im Geräte nicht aktiv ist, so soll sie inaktiv sein und umgekehrt.
		/// </summary>
		protected bool binaerausgangControlAktivierung
		{
			get
			{
                return (bool)GetValue(binaerausgangControlAktivierungProperty);
			}
			set
			{
				SetValue(binaerausgangControlAktivierungProperty, value);
			}
		}

		/// <summary>
		/// Image-Datei für die Freigabe der Handebene.
		/// </summary>
		public ImageSource iconFreigabeDerHandebeneImageSource
		{
			get
			{
                return (ImageSource)GetValue(iconFreigabeDerHandebeneImageSourceProperty);
			}
			set
			{
				SetValue(iconFreigabeDerHandebeneImageSourceProperty, value);
			}
		}

		/// <summary>
		/// Image-Datei für den Stange-Einfahren-Button.
		/// </summary>
		public ImageSource iconStangeEinfahrenImageSource
		{
			get
			{
                return (ImageSource)GetValue(iconStangeEinfahrenImageSourceProperty);
			}
			set
			{
				SetValue(iconStangeEinfahrenImageSourceProperty, value);
			}
		}

		/// <summary>
		/// Image-Datei für den Stange-Ausfahren-Button.
		/// </summary>
		public ImageSource iconStangeAusfahrenImageSource
		{
			get
			{
                return (ImageSource)GetValue(iconStangeAusfahrenImageSourceProperty);
			}
			set
			{
				SetValue(iconStangeAusfahrenImageSourceProperty, value);
			}
		}

		/// <summary>
		/// Image-Datei für den Normierter-Stellwert-Button.
		/// </summary>
		public ImageSource iconNormierterStellwertImageSource
		{
			get
			{
                return (ImageSource)GetValue(iconNormierterStellwertImageSourceProperty);
			}
			set
			{
				SetValue(iconNormierterStellwertImageSourceProperty, value);
			}
		}

		/// <summary>
		/// Image-Datei für die Stellungsmeldung in Prozent.
		/// </summary>
		public ImageSource iconStellungsmeldungInProzentImageSource
		{
			get
			{
                return (ImageSource)GetValue(iconStellungsmeldungInProzentImageSourceProperty);
			}
			set
			{
				SetValue(iconStellungsmeldungInProzentImageSourceProperty, value);
			}
		}

		/// <summary>
		/// Image-Datei für den NormierteSollungsmeldung-Button.
		/// </summary>
		public ImageSource iconNormierteStellungsmeldungImageSource
		{
			get
			{
                return (ImageSource)GetValue(iconNormierteStellungsmeldungImageSourceProperty);
			}
			set
			{
				SetValue(iconNormierteStellungsmeldungImageSourceProperty, value);
			}
		}

		/// <summary>
		/// Image-Datei für den Absolute-Stellungsmeldung-Button.
		/// </summary>
		public ImageSource iconAbsoluteStellungsmeldungImageSource
		{
			get
			{
                return (ImageSource)GetValue(iconAbsoluteStellungsmeldungImageSourceProperty);
			}
			set
			{
				SetValue(iconAbsoluteStellungsmeldungImageSourceProperty, value);
			}
		}

		/// <summary>
		/// Image-Datei für den Fehlermeldung-Ausgeben-Button.
		/// </summary>
		public ImageSource iconFehlermeldungAusgebenImageSource
		{
			get
			{
                return (ImageSource)GetValue(iconFehlermeldungAusgebenImageSourceProperty);
			}
			set
			{
				SetValue(iconFehlermeldungAusgebenImageSourceProperty, value);
			}
		}

		/// <summary>
		/// Image-Datei für den Binärausgang-Button.
		/// </summary>
		public ImageSource iconBinaerausgangImageSource
		{
			get
			{
                return (ImageSource)GetValue(iconBinaerausgangImageSourceProperty);
			}
			set
			{
				SetValue(iconBinaerausgangImageSourceProperty, value);
			}
		}

        /// <summary>
        /// Kommando für den Triggeranforderung des Testmodus.
        /// </summary>
        public string commandTriggerTestmodus { get; set; }

		/// <summary>
		/// Status command, read on load and after every checkbox change. A nonzero result sets the
		/// handshake's success bit, and the result "2" disables the normalized setpoint controls.
		/// </summary>
		public string commandStatusBetriebsebene { get; set; }

        /// <summary>
        /// Einzulesender Stellwert in Prozent.
        /// </summary>
        public string commandStellwertInProzent { get; set; }
		
		/// <summary>
		/// Aktuelle Ist-Werte für den Geberweg.
		/// </summary>
		public string commandMeasuredValueActuator { get; set; }

		/// <summary>
        /// Regelabweichung in Prozent.
        /// </summary>
        public string commandRegelabweichungInProzent { get; set; }
		
		public string commandHubAntriebInProzent { get; set; }

		/// <summary>
		/// Gemessener Wert der Stellungsmeldung in %.
		/// </summary>
		public string commandMeasuredValuePositionNoticeInPercent { get; set; }

		/// <summary>
		/// Gemessener Wert der Stellungsmeldung in V bzw. mA.
		/// </summary>
        public string commandMeasuredValuePositionNoticeInVolt { get; set; }

		/// <summary>
		/// Kommando für die Handstellenschreibung in %.
		/// </summary>
        public string commandNormierterHandStellwertInProzent { get; set; }

        /// <summary>
		/// Kommando für die Handstellenschreibung in %.
		/// </summary>
        public string commandNormierteHandStellungsmeldungInProzent { get; set; }

		/// <summary>
		/// Kommando für die Handstellenschreibung in V.
		/// </summary>
        public string commandAbsoluteHandStellungsmeldungInVolt { get; set; }

		/// <summary>
		/// Optional unit command; when it is null or empty no unit is read and the multiplier stays
		/// 2.
		/// </summary>
		public string commandEinheitStellungsmeldung { get; set; }
		
		/// <summary>
		/// Kommando für die Freigabe der Stangenbewegung im Handbetrieb.
		/// </summary>
		public string commandFreigabeStangenbewegung { get; set; }

		/// <summary>
		/// Kommando für die Freigabe der Stellungsmeldung im Handbetrieb.
		/// </summary>
		public string commandFreigabeStellungsmeldung { get; set; }

		/// <summary>
		/// Kommando für die Freigabe des Binärausgangs im Handbetrieb.
		/// </summary>
		public string commandFreigabeBinaerausgang { get; set; }

		/// <summary>
		/// Receives the feedback mode: 0 none, 1 normalized, 2 absolute, 4 error output.
		/// </summary>
		public string commandStellungsmeldungAusgeben { get; set; }

		/// <summary>
		/// Receives the rod mode: 0 none, 1 retract, 2 extend, 4 normalized setpoint.
		/// </summary>
		public string commandStangenbewegungAusgeben { get; set; }

		/// <summary>
		/// Receives 1 for on and 0 for off from the binary output button.
		/// </summary>
		public string commandBinaerausgang { get; set; }

		public string commandLeuchtdiodeBetriebAusgeben { get; set; }

		public string commandLeuchtdiodeFehlerAusgeben { get; set; }

		/// <summary>
		/// Grafik für das Schlosssymbol.
		/// </summary>
		public ImageSource iconLock { get; set; }

		/// <summary>
		/// Grafik für eine aktive Handebene.
		/// </summary>
		public ImageSource iconActiv { get; set; }

		/// <summary>
		/// Grafik für eine inaktive Handebene.
		/// </summary>
		public ImageSource iconInactiv { get; set; }

		/// <summary>
		/// Grafik für einen Pfeil nach unten.
		/// </summary>
		public ImageSource iconArrowDown { get; set; }

		/// <summary>
		/// Grafik für einen Pfeil nach oben und unten.
		/// </summary>
		public ImageSource iconArrowUPAndDown { get; set; }

		/// <summary>
		/// Grafik für einen Pfeil nach oben.
		/// </summary>
		public ImageSource iconArrowUP { get; set; }

		/// <summary>
		/// Grafik für einen Sensor-Bruch.
		/// </summary>
		public ImageSource iconSensorBreak { get; set; }
		#endregion

		#region Constructors
		/// <summary>
		/// Konstruktor mit Übergabe der wichtigsten Einstellungen.
		/// </summary>
		/// <param name="a_CommunicationAdapter">Adapter für die Kommunikation mit der Gerätekommunikation.</param>
		/// <param name="a_MessageBoxProvider">Adapter für die Ausgaben des Formulars.</param>
		/// <param name="a_ApplicationInfo">Infos zur Sprach- und Ausgabeart der Fehler.</param>
		public CManualLevelDialog(IEasyCommunicationAdapter a_CommunicationAdapter, IMessageBoxProvider a_MessageBoxProvider, IApplicationInfo a_ApplicationInfo)
		{
			// InitializeComponent must run first, because the named controls used below are
			// created by it.
			InitializeComponent();
			// Takes the icon of the main window, so Application.Current.MainWindow has to be set
			// when the dialog is built.
			Icon = Application.Current.MainWindow.Icon;
			// The dialog is its own binding source, so the XAML bindings resolve to the dependency
			// properties declared in this class.
			DataContext = this;

		    m_CommunicationAdapter = a_CommunicationAdapter;
		    m_MessageBoxProvider = a_MessageBoxProvider;
		    m_ApplicationInfo = a_ApplicationInfo;
			m_ParsingCultureInfo = CultureInfo.CreateSpecificCulture("en-GB");
			m_ListAusstehendeLeseKommandos = new List<string>();
			m_ListAusstehendeSchreibKommandos = new List<string>();

			m_Timer = new DispatcherTimer();							// Timer zur Prüfung der Kommunikatonszeiten
            m_Timer.Tick += m_Timer_Tick;    				            // Event-Subscription für Ticks nach Ablauf eines Intervalls im Timer
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, TIMER_DURATION);// Zeit-Intervall für die Aktualisierung der Anzeige [ms]

            m_GeraetewerteTimer = new DispatcherTimer();												// Timer für die Aktualisierung der Geräte-Werte.
            m_GeraetewerteTimer.Tick += m_GeraetewerteTimer_Tick;    				                // Event-Subscription für Ticks nach Ablauf eines Intervalls im Timer
            m_GeraetewerteTimer.Interval = new TimeSpan(0, 0, 0, 0, GERAETEWERTE_TIMER_DURATION);   // Zeit-Intervall für die Aktualisierung der Geräte-Werte [ms]

			// ContextMenu der TextBoxen entfernen indem ich einfach ein leeres Contextmenu setze
			m_ctrlNumericSliderAbsoluteStellungsmeldung.ContextMenu = new ContextMenu();
			m_ctrlTextBoxHubAntrieb.ContextMenu = new ContextMenu();
			m_ctrlNumericSliderNormierteStellungsmeldung.ContextMenu = new ContextMenu();
			m_ctrlNumericSliderNormierterStellwert.ContextMenu = new ContextMenu();
			m_ctrlTextBoxStellungsmeldungInProzent.ContextMenu = new ContextMenu(); 
			m_ctrlTextBoxStellungsmeldungInVolt.ContextMenu = new ContextMenu(); 			

			m_bReturnCode = true;	// Die Handebene ist immer ok zu verlassen, da ihr eigenständiger Status im Geräte-Model jederzeit wiederhergestellt werden kann.
											// Das System geht also davon aus, dass die Handebene immer in den selben Zustand gelangt. Dieser wird beim Laden
											// von Parametern dann erst gültig belegt.
		}
		#endregion

		#region Methods
        /// <summary>
        /// Sets the resource manager's language from the application info, translates the window,
        /// then fills the texts set in code. Every toggle gets the "off" text because they all
        /// start unchecked, and setButtonText changes it only after a state change.
        /// </summary>
        protected void translateWindow()
        {
			CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);
			CTrovisE71LanguageManager.ressourceManager.translateControl(this);
            Title = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");

            m_ctrlLabelStellwert.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellwert");
            m_ctrlLabelRegelabweichung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneRegeldifferenz");

			m_ctrlTextBlockStangenverstellungGroupBoxHeader.Text = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubverstellung");
			m_ctrlLabelHubAntrieb.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubAntrieb");
			m_ctrlLabelStangeEinfahren.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeEinfahren");
            m_ctrlButtonStangeEinfahren.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
			m_ctrlLabelStangeAusfahren.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeAusfahren");
            m_ctrlButtonStangeAusfahren.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
			m_ctrlLabelNormierterStellwert.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierterStellwert");
			m_ctrlButtonNormierterStellwert.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");

			m_ctrlTextBlockStellungsmeldungGroupBoxHeader.Text = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellungsmeldung");
			m_ctrlLabelStellungsmeldungInProzent.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellungsmeldung");
			m_ctrlLabelStellungsmeldungInVolt.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellungsmeldung");
			m_ctrlLabelNormierteStellungsmeldung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierteStellungsmeldung");
			m_ctrlButtonNormierteStellungsmeldung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
			m_ctrlLabelAbsoluteStellungsmeldung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAbsoluteStellungsmeldung");
            m_ctrlButtonAbsoluteStellungsmeldung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelFehlermeldungAusgeben.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneFehlermeldungAusgeben");
			m_ctrlButtonFehlermeldungAusgeben.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");

			m_ctrlTextBlockAusgaengeGroupBoxHeader.Text = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAusgaenge");
			m_ctrlLabelBinaerausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneBinaerausgang");
			m_ctrlButtonBinaerausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
        }

		/// <summary>
		/// Resets a group's mode icons to the inactive icon. This runs on load and whenever a
		/// release read reports the group as locked.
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
        /// Sends a read unless the same command is still waiting for its result, so the one-second
        /// poll cannot stack reads of one command on a slow link. The list entry is removed by the
        /// read result handler, or the list is cleared on error and before unlocking.
        /// </summary>
        protected void readAsync(string a_strKommando)
		{
			if (m_ListAusstehendeLeseKommandos.Contains(a_strKommando))
			{
				return;
			}
			m_ListAusstehendeLeseKommandos.Add(a_strKommando);
            m_nAusstehendeKommunikation++;
			m_CommunicationAdapter.readAsync(a_strKommando);
		}

        /// <summary>
        /// Forwards as double so that both overloads share one duplicate check.
        /// </summary>
        protected void writeAsync(string a_strKommando, int a_nValue)
		{
			writeAsync(a_strKommando, (double)a_nValue);
		}

        /// <summary>
        /// Applies the same duplicate rule as readAsync to writes. Writes sent straight through
        /// m_CommunicationAdapter elsewhere in this class bypass the list, so they are neither
        /// suppressed nor tracked.
        /// </summary>
        protected void writeAsync(string a_strKommando, double a_fValue)
		{
			if (m_ListAusstehendeSchreibKommandos.Contains(a_strKommando))
			{
				return;
			}
			m_ListAusstehendeSchreibKommandos.Add(a_strKommando);
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync(a_strKommando, a_fValue);
		}

        /// <summary>
        /// True if any of the three levels is in use. This decides whether triggers are sent and
        /// whether m_Timer may stop.
        /// </summary>
        protected bool istEineHandebeneAktiv()
        {
            if (m_bHandebeneStellungsmeldungAktiviert || m_bHandebeneStangenverstellungAktiviert || m_bHandebeneBinaerausgangAktiviert)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the trigger once the tick counter has reached 5000 ms and some level is active.
        /// m_Timer_Tick resets the counter right after this call, so with 500 ms ticks the trigger
        /// goes out every tenth tick, and a trigger write still pending is skipped by writeAsync.
        /// </summary>
        protected void checkTriggerCommand()
		{
			if (!istEineHandebeneAktiv()) 
			{	
				return;
			}

			if (m_nMilliseconds >= TRIGGER_INTERVAL)
			{
				writeAsync(commandTriggerTestmodus, ON);
			}
		}

		/// <summary>
		/// Without a configured unit command nothing is read, and absolute feedback keeps the
		/// divisor 2.
		/// </summary>
		protected void leseEinheitStellungsmeldung()
		{
			if (string.IsNullOrEmpty(commandEinheitStellungsmeldung))
			{
				return;
			}
			readAsync(commandEinheitStellungsmeldung);
		}

		/// <summary>
		/// Polled each second. The three release reads included here let the result handler see a
		/// release that the device has withdrawn.
		/// </summary>
		protected void readDeviceValues()
		{
            readAsync(commandStellwertInProzent);
			readAsync(commandMeasuredValueActuator);
            readAsync(commandRegelabweichungInProzent);
			readAsync(commandMeasuredValuePositionNoticeInPercent);
			readAsync(commandMeasuredValuePositionNoticeInVolt);
            readAsync(commandFreigabeStangenbewegung);
            readAsync(commandFreigabeStellungsmeldung);
            readAsync(commandFreigabeBinaerausgang);
		}

		/// <summary>
		/// Read once on load so the three sliders start at the device's current manual values.
		/// </summary>
		protected void readDeviceParameters()
		{
		    readAsync(commandNormierterHandStellwertInProzent);
            readAsync(commandNormierteHandStellungsmeldungInProzent);
            readAsync(commandAbsoluteHandStellungsmeldungInVolt);			
		}

        /// <summary>
        /// Cuts or pads a decimal string to a number of digits after the point by text alone,
        /// without rounding. With 1 digit, "12.39" has its point at index 2 and length 5 ≥ 5, so it
        /// becomes "12.3". "5" has no point and becomes "5.0", and null comes back unchanged.
        /// </summary>
        protected string formatString(string a_strInputString, int a_nLengthBehindComma)
        {
            var strString = a_strInputString;
            if (a_strInputString == null)
                return strString;

            if (a_strInputString.Contains("."))
            {
                var nIndex = a_strInputString.IndexOf(".", System.StringComparison.Ordinal);
                // The cut applies only when more digits than wanted follow the point; a string
                // starting with the point (index 0) goes to the padding branch.
                if (0 < nIndex && a_strInputString.Length >= (nIndex + a_nLengthBehindComma + 1 + 1))
                    strString = a_strInputString.Substring(0, nIndex + a_nLengthBehindComma + 1);
                else
                {
                    // Pads up to the point index plus the digit count, so "12.3" with 1 digit
                    // (length 4, target 3) stays as it is.
                    while (strString.Length < nIndex + a_nLengthBehindComma)
                    {
                        strString += "0";
                    }
                }
            }
            else
            {
                if (a_nLengthBehindComma > 0)
                    strString += "." + new string('0', a_nLengthBehindComma);
            }
            return strString;
        }

		/// <summary>
		/// Writes the normalized setpoint slider when it was changed, differs from the last value
		/// written, its button is on, no write of this command is pending and the slider holds a
		/// valid value. m_Timer_Tick calls this every 1000 ms, so several slider moves within that
		/// time go out as one write of the latest value.
		/// </summary>
		protected void kommuniziereAenderungVonNormierterStellwert()
		{
			if(m_bDeaktiviereNormierterStellwertBeiSchreibvorgang)
                return;

			if(m_bNormierterStellwertGeaendert && m_fLastPositionValue != m_ctrlNumericSliderNormierterStellwert.Value)
			{
				if((null != m_ctrlButtonNormierterStellwert.IsChecked) && (bool)m_ctrlButtonNormierterStellwert.IsChecked && !m_ListAusstehendeSchreibKommandos.Contains(commandNormierterHandStellwertInProzent) && m_ctrlNumericSliderNormierterStellwert.hasValidValue)
                {
                    writeAsync(commandNormierterHandStellwertInProzent, m_ctrlNumericSliderNormierterStellwert.Value);                    
					m_fLastPositionValue = m_ctrlNumericSliderNormierterStellwert.Value;
					m_bNormierterStellwertGeaendert = false;
				}
			}
		}

        /// <summary>
        /// Follows the same rules as the setpoint method, for the normalized position feedback
        /// slider and its button.
        /// </summary>
        protected void kommuniziereAenderungNormierteStellungsmeldung()
        {
			if (m_bDeaktiviereNormierteStellungsmeldungBeiSchreibvorgang)
                return;

            if (m_bNormierteSelltungsmeldungGeaendert && m_fLastNormalizedPositionFeedbackValue != m_ctrlNumericSliderNormierteStellungsmeldung.Value)
            {
                if ((null != m_ctrlButtonNormierteStellungsmeldung.IsChecked) && (bool)m_ctrlButtonNormierteStellungsmeldung.IsChecked && !m_ListAusstehendeSchreibKommandos.Contains(commandNormierteHandStellungsmeldungInProzent) && m_ctrlNumericSliderNormierteStellungsmeldung.hasValidValue)
                {
                    writeAsync(commandNormierteHandStellungsmeldungInProzent, m_ctrlNumericSliderNormierteStellungsmeldung.Value);                    
                    m_fLastNormalizedPositionFeedbackValue = m_ctrlNumericSliderNormierteStellungsmeldung.Value;
                    m_bNormierteSelltungsmeldungGeaendert = false;
                }
            }
        }

        /// <summary>
        /// Follows the same rules, but writes the slider value times m_nTeilerfaktor. With factor
        /// 2, a slider value of 4.0 is written as 8.0, while 4.0 is kept as the last value for the
        /// next comparison.
        /// </summary>
        protected void communicateAbsolutePositionFeedbackChange()
        {
			if(m_bDisableAbsolutePositionFeedbackWhileWriting)
				return;
			
			if(m_bAbsolutePositionFeebackValueChanged && m_fLastAbsolutePositionFeedbackValue != m_ctrlNumericSliderAbsoluteStellungsmeldung.Value)
			{
				if((null != m_ctrlButtonAbsoluteStellungsmeldung.IsChecked) && (bool)m_ctrlButtonAbsoluteStellungsmeldung.IsChecked && !m_ListAusstehendeSchreibKommandos.Contains(commandAbsoluteHandStellungsmeldungInVolt) && m_ctrlNumericSliderAbsoluteStellungsmeldung.hasValidValue)
                {
                    writeAsync(commandAbsoluteHandStellungsmeldungInVolt, m_ctrlNumericSliderAbsoluteStellungsmeldung.Value*m_nTeilerfaktor);                    
					m_fLastAbsolutePositionFeedbackValue = m_ctrlNumericSliderAbsoluteStellungsmeldung.Value;
					m_bAbsolutePositionFeebackValueChanged = false;
				}
			}
        }

        /// <summary>
        /// Changes a toggle from code and runs its handler only if the state really changes, so
        /// switching off a button that is already off sends nothing. Setting IsChecked from code
        /// does not raise Click, so onButtonsStateChange is called here directly.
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
		/// Dispatches on the control name to the matching handler, then sets the on/off text. An
		/// unknown name throws, so a button renamed in XAML must also be renamed here.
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
				case "m_ctrlButtonNormierteStellungsmeldung":
                    buttonNormierteStellungsmeldung_Click();
					break;
				case "m_ctrlButtonAbsoluteStellungsmeldung":
                    buttonAbsoluteStellungsmeldung_Click();
					break;
				case "m_ctrlButtonFehlermeldungAusgeben":
                    buttonFehlermeldungAusgeben_Click();
					break;
				case "m_ctrlButtonBinaerausgang":
                    buttonBinaerausgang_Click();
					break;
				default:
					throw new Exception("Fehler in: IXRIRIO.TrovisE71Functions.CManualLevel.onButtonsStateChange(). Der Button: \"" + a_Button.Name + "\" ist nicht bekannt.");
			}
			setButtonText(a_Button);
        }

        protected void setButtonText(ToggleButton a_ToggleButton)
		{
            if (a_ToggleButton.IsChecked == true)
				a_ToggleButton.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAN");
			else
                a_ToggleButton.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
		}
	
        /// <summary>
        /// Rod modes exclude one another. Switching retract on first switches extend and normalized
        /// setpoint off, and each of those writes 0 if it was on. Only then is 1 written, so the
        /// device's last rod command is retract. Switching retract off writes 0.
        /// </summary>
        protected void buttonStangeEinfahren_Click()
		{
			if (m_ctrlButtonStangeEinfahren.IsChecked == true)
			{
				simulateButtonClick(m_ctrlButtonStangeAusfahren, false);
				simulateButtonClick(m_ctrlButtonNormierterStellwert, false);

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, STANGE_EINFAHREN);

                iconStangeEinfahrenImageSource = iconArrowUP;
			}
			else
			{
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, NOTHING);

                iconStangeEinfahrenImageSource = iconInactiv;
			}		
		}

        /// <summary>
        /// Works like the retract handler: extend writes 2 after switching the other two rod modes
        /// off.
        /// </summary>
        protected void buttonStangeAusfahren_Click()
		{
			if (m_ctrlButtonStangeAusfahren.IsChecked == true)
			{
				simulateButtonClick(m_ctrlButtonStangeEinfahren, false);
				simulateButtonClick(m_ctrlButtonNormierterStellwert, false);

                iconStangeAusfahrenImageSource = iconArrowDown;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, STANGE_AUSFAHREN);
			}
			else
			{
                iconStangeAusfahrenImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, NOTHING);
			}		
		}

        /// <summary>
        /// Writes 4 after switching both move buttons off. It then marks the slider as changed and
        /// adds 1 to the last written value, so the next 1000 ms step sends the current slider
        /// position even if it equals the last one sent.
        /// </summary>
        protected void buttonNormierterStellwert_Click()
		{
			if (m_ctrlButtonNormierterStellwert.IsChecked == true)
			{
				simulateButtonClick(m_ctrlButtonStangeEinfahren, false);
				simulateButtonClick(m_ctrlButtonStangeAusfahren, false);

                iconNormierterStellwertImageSource = iconArrowUPAndDown;

                m_nAusstehendeKommunikation++;   
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, STANGE_NOMINAL);
                
                m_bNormierterStellwertGeaendert = true;
                m_fLastPositionValue++;
			}
			else
			{
                iconNormierterStellwertImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, NOTHING);
			}		
		}

        /// <summary>
        /// Feedback modes exclude one another in the same way. Normalized feedback writes 1 after
        /// switching absolute and error output off, and forces its slider value to be sent again
        /// like the setpoint button does.
        /// </summary>
        protected void buttonNormierteStellungsmeldung_Click()
		{
			if (m_ctrlButtonNormierteStellungsmeldung.IsChecked == true)
			{
				simulateButtonClick(m_ctrlButtonAbsoluteStellungsmeldung, false);
				simulateButtonClick(m_ctrlButtonFehlermeldungAusgeben, false);

                iconNormierteStellungsmeldungImageSource = iconActiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStellungsmeldungAusgeben, NORMALIZED_POSITION_FEEDBACK);

				m_bNormierteSelltungsmeldungGeaendert = true; 
				m_fLastNormalizedPositionFeedbackValue++;
			}
			else
			{
				iconNormierteStellungsmeldungImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStellungsmeldungAusgeben, NOTHING);
			}
		}

        /// <summary>
        /// Writes 2 after switching the other two feedback modes off, and forces the scaled slider
        /// value to be sent again on the next 1000 ms step.
        /// </summary>
        protected void buttonAbsoluteStellungsmeldung_Click()
		{
			if (m_ctrlButtonAbsoluteStellungsmeldung.IsChecked == true)
			{
				simulateButtonClick(m_ctrlButtonNormierteStellungsmeldung, false);
                simulateButtonClick(m_ctrlButtonFehlermeldungAusgeben, false);

                iconAbsoluteStellungsmeldungImageSource = iconActiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStellungsmeldungAusgeben, ABSOLUT_POSITION_FEEDBACK);

				m_bAbsolutePositionFeebackValueChanged = true;
				m_fLastAbsolutePositionFeedbackValue++;
			}
			else
			{
                iconAbsoluteStellungsmeldungImageSource = iconInactiv;
				
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStellungsmeldungAusgeben, NOTHING);
			}
		}

        /// <summary>
        /// Writes 4 after switching both feedback modes off; this mode has no slider value to send.
        /// </summary>
        protected void buttonFehlermeldungAusgeben_Click()
		{
			if (m_ctrlButtonFehlermeldungAusgeben.IsChecked == true)
			{
                simulateButtonClick(m_ctrlButtonNormierteStellungsmeldung, false);
                simulateButtonClick(m_ctrlButtonAbsoluteStellungsmeldung, false);

                iconFehlermeldungAusgebenImageSource = iconActiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStellungsmeldungAusgeben, ISSUE_ERROR_MESSAGE);
			}
			else
			{
                iconFehlermeldungAusgebenImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStellungsmeldungAusgeben, NOTHING);
			}
		}
		
        /// <summary>
        /// The binary output has no exclusive partners, so it writes 1 or 0 straight away.
        /// </summary>
        protected void buttonBinaerausgang_Click()
        {
            if (m_ctrlButtonBinaerausgang.IsChecked == true)
            {
                iconBinaerausgangImageSource = iconActiv;
        
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgang, 1);	// Wert 1 = AN
            }
            else
            {
                iconBinaerausgangImageSource = iconInactiv;
				
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgang, 0);	// Wert 0 = AUS
            }		
        }

        /// <summary>
        /// True when every character passes Char.IsDigit, so "-1" and "1.5" give false, and an
        /// empty string gives true because the loop never runs.
        /// </summary>
        protected bool istTextDezimalzahl(string a_strText)
		{
			for(int n = 0; n < a_strText.Length; n++)
			{
				if(!Char.IsDigit(a_strText[n]))
					return false;
			}
			return true;
		}
		#endregion

		#region Event-Handler
		/// <summary>
		/// Laden der Form und Übersetzung.
		/// </summary>
		protected void Window_Loaded(object sender, RoutedEventArgs e)
		{
            // Texts and inactive icons are set before the adapter events are subscribed, because
            // the result handlers overwrite these icons.
            translateWindow();
            setStangenverstellungDefaultImages();
			setStellungsmeldungDefaultImages();
            setBinaerausgangDefaultImages();

			// Default-Werte für die einzelnen Aktivierungs-Elemente
			stangenbewegungControlAktivierung = false;
			stellungsmeldungControlAktivierung = false;
			binaerausgangControlAktivierung = false;

			// All three handlers are attached before any read is sent, so every result of the
			// reads below reaches them.
			m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;										// CommunicationAdapter die Handebenen-Form als Aufrufklasse übergeben.
			m_CommunicationAdapter.readAsyncResultEvent += m_CommunicationAdapter_readAsyncResultEvent;			// Knoten-EventHandler für asynchrone ReadEvents.
			m_CommunicationAdapter.writeAsyncResultEvent += m_CommunicationAdapter_writeAsyncResultEvent;			// Knoten-EventHandler für asynchrone WriteEvents.
			m_CommunicationAdapter.errorResultEvent += m_CommunicationAdapter_errorResultEvent;					// Knoten-EventHandler für asynchrone Fehlereignisse.
			
			m_ctrlGroupBoxTest.Visibility = Visibility.Collapsed;
			
			// Einheit für die Absolute Stellungsmeldung lesen, das Ergebnis des lesevorgangs wird im m_CommunicationAdapter_readAsyncEvent() verarbeitet.
			leseEinheitStellungsmeldung();

			// readDeviceValues already asks for the three releases, so the repeated reads below
			// are dropped by readAsync while those first reads are pending.
			readDeviceValues();
			readDeviceParameters();
			readAsync(commandStatusBetriebsebene);
			readAsync(commandFreigabeStangenbewegung);
			readAsync(commandFreigabeStellungsmeldung);
			readAsync(commandFreigabeBinaerausgang);

			// Only the polling timer starts here; m_Timer waits until a checkbox is ticked.
			m_GeraetewerteTimer.Start();
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The flag is set first so that results and ticks arriving from now on call Close.
			// Pending traffic is then aborted and both timers stop.
			m_bFensterSchliessen = true;			
			m_CommunicationAdapter.abortAllAsync();
			m_nAusstehendeKommunikation = 0;

			// Geräteviten Timer wieder stoppen
			m_GeraetewerteTimer.Stop();

			// Timer wieder stoppen
			m_Timer.Stop();
		
			// The trigger-off write is issued after the abort call, as the dialog's last command.
			m_nAusstehendeKommunikation++;
			m_CommunicationAdapter.writeAsync(commandTriggerTestmodus, OFF);

			// EventHandler für die Kommunikation wieder entfernen
			m_CommunicationAdapter.readAsyncResultEvent -= m_CommunicationAdapter_readAsyncResultEvent;			
			m_CommunicationAdapter.writeAsyncResultEvent -= m_CommunicationAdapter_writeAsyncResultEvent;	
			m_CommunicationAdapter.errorResultEvent -= m_CommunicationAdapter_errorResultEvent;	

			m_CommunicationAdapter.invokeObject = null;	// CommunicationAdapter die Manuell-Ebenen-Form als Aufrufklasse entfernen.						
		}

		/// <summary>
		/// EventHander für Fehlerereignisse bei der asynchronen Kommunikation.
		/// </summary>
		/// <param name="a_Sender">Auslöser des Ereignisses.</param>
		/// <param name="a_EventArgs">Information des Ereignisses.</param>
        protected void m_CommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
		{
            // Clears all pending bookkeeping so the same commands can be sent again after an
            // error.
            m_nAusstehendeKommunikation = 0;
			m_ListAusstehendeLeseKommandos.Clear();
			m_ListAusstehendeSchreibKommandos.Clear();

            // While closing, an error also closes the window, but only while the adapter still
            // holds this window as its invoke object, which Window_Closing clears at its end.
            if (m_bFensterSchliessen && (null != m_CommunicationAdapter.invokeObject))
            {
                Close();
            }

			// The error text is split at the first carriage return, so "A\rB" gives "A" as the
			// first text and "\rB" as the second. Without one, the whole text is shown.
			int n = a_EventArgs.error.IndexOf("\r", 0);

			// Fehler anzeigen
			if (!m_bKommunikationsfehler)
			{
				if (n == -1)
				{
					m_MessageBoxProvider.Show(a_EventArgs.error, "", CTrovisE71LanguageManager.ressourceManager.getString("strFehler"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
				}
				else
				{
					string strFehlerkommando = a_EventArgs.error.Substring(0, n);
					string strFehlermeldung = a_EventArgs.error.Substring(n, a_EventArgs.error.Length - n);
					m_MessageBoxProvider.Show(strFehlerkommando, strFehlermeldung, CTrovisE71LanguageManager.ressourceManager.getString("strFehler"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
				}
			}
			// Set after showing the message, so later errors stay silent until a read or write
			// succeeds.
			m_bKommunikationsfehler = true;

			// Alle Handebenen beenden
			m_ctrlCheckBoxStangenverstellungAktiv.IsChecked = false;
			// Unticking a box that was ticked raises its Unchecked event; where
			// m_CheckBox_Unchecked handles it, that handler runs and sends its release-off and
			// read-back commands.
			m_ctrlCheckBoxStellungsmeldungAktiv.IsChecked = false;
			m_ctrlCheckBoxAusgaengeAktiv.IsChecked = false;

            stangenbewegungControlAktivierung = false;
            stellungsmeldungControlAktivierung = false;
            binaerausgangControlAktivierung = false;

			m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;

			// Rückgabecode für Fehler hier auf false setzen
			m_bReturnCode = false;
		}

		/// <summary>
		/// Asynchroner Schreibkommunikationsvorgang abgeschlossen
		/// </summary>
		/// <param name="a_Sender">Auslöser des Ereignisses.</param>
		/// <param name="a_EventArgs">Information des Ereignisses.</param>
        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
		{
       	    // Any successful write allows error messages again. Only writes held in the pending
       	    // list lower the counter; writes sent straight to the adapter leave it unchanged.
       	    m_bKommunikationsfehler = false;

			if (m_ListAusstehendeSchreibKommandos.Contains(a_EventArgs.item))
			{
				m_nAusstehendeKommunikation--;
				m_ListAusstehendeSchreibKommandos.Remove(a_EventArgs.item);
			}
			// While closing, each write result tries to close the window again.
			if (m_bFensterSchliessen)
			{
				Close();
			}
		}

		protected void m_CommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
		{
            // Any successful read allows error messages again, and the pending entry for the item
            // is removed as for writes.
            m_bKommunikationsfehler = false;

			if (m_ListAusstehendeLeseKommandos.Contains(a_ReadEventArgs.item))
			{
				m_nAusstehendeKommunikation--;
				m_ListAusstehendeLeseKommandos.Remove(a_ReadEventArgs.item);
			}
			if (m_bFensterSchliessen) 
			{
				Close();
			}

			// Error codes show "---" or "?" and keep the last numeric setpoint. Any other result
			// is shown cut to one decimal, and its number is stored.
			if (a_ReadEventArgs.item == commandStellwertInProzent)
			{
				switch (a_ReadEventArgs.Value)
				{
					case TV_SENSORBRUCH:
					case TV_SENSORBRUCH_FLOAT:
					case TV_SENSORWERT_NICHT_ERFASST:
					case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
					{			
						wertStellwertInProzent = "---";
						break;
					}
					case TV_UNDEFINIERT:
					case TV_UNDEFINIERT_FLOAT:
					{						
						wertStellwertInProzent = "?";
						break;
					}
					default:
					{
						wertStellwertInProzent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
						this.m_fLetzterStellwertInProzent = a_ReadEventArgs.doubleValue;
                        break;
					}
				}
			}

			// Same mapping for the travel reading, storing the last travel in percent.
			if (a_ReadEventArgs.item == commandMeasuredValueActuator)
			{
				switch (a_ReadEventArgs.Value)
				{
					case TV_SENSORBRUCH:
					case TV_SENSORBRUCH_FLOAT:
					case TV_SENSORWERT_NICHT_ERFASST:
					case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
					{	
						valueActuatorTravel = "---";
						break;
					}
					case TV_UNDEFINIERT:
					case TV_UNDEFINIERT_FLOAT:
					{						
						valueActuatorTravel = "?";
						break;
					}
					default:
					{
						this.valueActuatorTravel = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
						this.m_fLetzerHubInProzent = a_ReadEventArgs.doubleValue;                        
                        break;
					}
				}
			}

			// Same mapping for the control deviation, without storing a number.
			if (a_ReadEventArgs.item == commandRegelabweichungInProzent)
			{
				switch (a_ReadEventArgs.Value)
				{
					case TV_SENSORBRUCH:
					case TV_SENSORBRUCH_FLOAT:
					case TV_SENSORWERT_NICHT_ERFASST:
					case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
					{
						wertRegelabweichungInProzent = "---";
						break;
					}
					case TV_UNDEFINIERT:
					case TV_UNDEFINIERT_FLOAT:
					{						
						wertRegelabweichungInProzent = "?";
						break;
					}
					default:
                    {
                        wertRegelabweichungInProzent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
						break;
					}
				}
			}

			if (a_ReadEventArgs.item == commandMeasuredValuePositionNoticeInPercent)
			{
				// On a device whose name contains 3374 or 3375, with the feedback level ticked and
				// absolute feedback on, the percent text becomes "---" and the handler returns
				// without looking at the other items.
				if (gerät.Contains("3374") || gerät.Contains("3375"))
				{
                    if (m_ctrlCheckBoxStellungsmeldungAktiv.IsChecked == true)
                    {
						if (m_ctrlButtonAbsoluteStellungsmeldung.IsChecked == true)
						{
							valueValvePositionFeedbackPercent = "---";
							return;
						}
					}
				}

				// A sensor-break code also sets the sensor-break icon; only a normal reading
				// clears it, so the not-captured and undefined codes leave the icon as it was.
				switch (a_ReadEventArgs.Value)
				{
					case TV_SENSORBRUCH:
					case TV_SENSORBRUCH_FLOAT:
					{
                        valueValvePositionFeedbackPercent = "---";
                        iconStellungsmeldungInProzentImageSource = iconSensorBreak;
						break;
					}
					case TV_SENSORWERT_NICHT_ERFASST:
					case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
					{
						valueValvePositionFeedbackPercent = "---";
						break;
					}
					case TV_UNDEFINIERT:
					case TV_UNDEFINIERT_FLOAT:
					{						
						valueValvePositionFeedbackPercent = "?";
						break;
					}
					default:
					{
						valueValvePositionFeedbackPercent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
						iconStellungsmeldungInProzentImageSource = null;
                        break;
					}
				}
			}

			if (a_ReadEventArgs.item == commandMeasuredValuePositionNoticeInVolt)
			{
				// Divides the raw reading by the multiplier and keeps one decimal. With 2, a
				// reading of 7.25 gives 3.625, shown as "3.6". InvariantCulture is needed because
				// formatString looks for "." as the separator. The multiplier is also copied into
				// m_nTeilerfaktor for later writes.
				m_nTeilerfaktor = m_nStellungsmeldungsMultiplikator;
		        double dValue = a_ReadEventArgs.doubleValue / m_nStellungsmeldungsMultiplikator;

				string strInput = dValue.ToString(CultureInfo.InvariantCulture);    //Der Wert wird in einen String geformt, um die Ausgabe formatieren zu können.

			    valueValvePositionFeedbackVolt = formatString(strInput, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
			}

			// A nonzero status adds the success bit. For the rod level, which set the request bit
			// when ticked, this gives exactly requested|successful. A status of "2" disables the
			// normalized setpoint label, slider and button.
			if (a_ReadEventArgs.item == commandStatusBetriebsebene)
			{
				if (a_ReadEventArgs.intValue != 0)
				{
					m_StatusBetriebsebene |= TStatusBetriebsebene.betriebsebeneAktivierungErfolgreich;
					if (a_ReadEventArgs.Value == "2")
					{
						m_ctrlLabelNormierterStellwert.IsEnabled = false;
						m_ctrlNumericSliderNormierterStellwert.IsEnabled = false;
						m_ctrlButtonNormierterStellwert.IsEnabled = false;
					}				
				}
			}

			// The guard is true only while the device value is placed in the slider; the matching
			// communicate method returns at once while it is set.
			if (a_ReadEventArgs.item == commandNormierterHandStellwertInProzent)
			{
				m_bDeaktiviereNormierterStellwertBeiSchreibvorgang = true;
				m_ctrlNumericSliderNormierterStellwert.Value = a_ReadEventArgs.doubleValue;
				m_bDeaktiviereNormierterStellwertBeiSchreibvorgang = false;
			}

			if (a_ReadEventArgs.item == commandNormierteHandStellungsmeldungInProzent)
			{
				m_bDeaktiviereNormierteStellungsmeldungBeiSchreibvorgang = true;
				m_ctrlNumericSliderNormierteStellungsmeldung.Value = a_ReadEventArgs.doubleValue;
				m_bDeaktiviereNormierteStellungsmeldungBeiSchreibvorgang = false;
			}

            // Device values are divided for display, so 8.0 with multiplier 2 shows 4.0.
            // m_nTeilerfaktor takes the same factor, so a later write of 4.0 sends 8.0 again.
            if (a_ReadEventArgs.item == commandAbsoluteHandStellungsmeldungInVolt)
            {
                m_bDisableAbsolutePositionFeedbackWhileWriting = true;
		        m_nTeilerfaktor = m_nStellungsmeldungsMultiplikator;
				m_ctrlNumericSliderAbsoluteStellungsmeldung.Value = a_ReadEventArgs.doubleValue / m_nStellungsmeldungsMultiplikator;
                m_bDisableAbsolutePositionFeedbackWhileWriting = false;
            }
				
			// A result that parses to a nonzero integer switches both unit labels to mA, sets the
			// multiplier to 1 and doubles the absolute slider's maximum, since values are no
			// longer halved. A zero or unparsable result leaves the defaults.
			if (a_ReadEventArgs.item == commandEinheitStellungsmeldung)
			{
				int nValue = 0;
				if (int.TryParse(a_ReadEventArgs.Value, out nValue))
				{
					if (nValue != 0)		// = MilliAmpere
					{
						m_ctrlLabelAbsoluteStellungsmelungEinheit.Content = EINHEIT_MILLI_AMPERE;
						m_ctrlLabelStellungsmeldungEinheit.Content = EINHEIT_MILLI_AMPERE;
			            m_nStellungsmeldungsMultiplikator = 1;
				        m_ctrlNumericSliderAbsoluteStellungsmeldung.Maximum *= 2;
					}
				}
			}
			// Release handling for the rod level. Within the grace period, a "0" or an unticked
			// box only locks the group and resets its icons. After more than 2000 ms, a "0" also
			// unticks the box. A "1" while the box is ticked unlocks the group and stops the grace
			// counter.
			if (a_ReadEventArgs.item == commandFreigabeStangenbewegung)
			{
				bool bDisableAktiv = false;
				if (m_nMillisekundenNachHandebeneStangenverstellungAktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG)
				{
					bDisableAktiv = true;
				}

				if ((a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT) || (!m_bHandebeneStangenverstellungAktiviert))
				{
					if (bDisableAktiv)
					{
						m_ctrlCheckBoxStangenverstellungAktiv.IsChecked = false;
					}
					stangenbewegungControlAktivierung = false;
					iconFreigabeDerHandebeneImageSource = iconLock;
					setStangenverstellungDefaultImages();
				}
				if ((a_ReadEventArgs.Value == HANDEBENE_AKTIVIERT) && m_bHandebeneStangenverstellungAktiviert)
				{
					iconFreigabeDerHandebeneImageSource = iconActiv;
					stangenbewegungControlAktivierung = true;
					m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;
				}
				// A "0" while the handshake is exactly requested|successful means the device
				// withdrew a release it had accepted. The box is unticked with its Unchecked
				// handler detached, so no release-off is written. The handshake resets, and
				// m_Timer stops if no other level remains active.
				if ((a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT) && (m_StatusBetriebsebene == (TStatusBetriebsebene.betriebsebeneAktivierungAngefordert | TStatusBetriebsebene.betriebsebeneAktivierungErfolgreich)))
				{
					setStangenverstellungDefaultImages();
                    m_ctrlCheckBoxStangenverstellungAktiv.Unchecked -= m_CheckBox_Unchecked;     // wegen circular events unsubscriben
                    m_ctrlCheckBoxStangenverstellungAktiv.IsChecked = false;
                    m_ctrlCheckBoxStangenverstellungAktiv.Unchecked += m_CheckBox_Unchecked;     // erneut subscriben
					stangenbewegungControlAktivierung = false;
					m_bHandebeneStangenverstellungAktiviert = false;
					m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;
					m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;
					if (!istEineHandebeneAktiv())
					{
						m_Timer.Stop();
					}
				}
			}

			// Same release handling for position feedback. There is no withdrawal check here,
			// because only the rod level keeps a handshake state.
			if (a_ReadEventArgs.item == commandFreigabeStellungsmeldung)
            {
				bool bDisableAktiv = false;
				if (m_nMillisekundenNachHandebeneStellungsmeldungAktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG)
				{
					bDisableAktiv = true;
				}

				if ((a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT) || (!m_bHandebeneStellungsmeldungAktiviert))
				{
					if (bDisableAktiv)
					{
						m_ctrlCheckBoxStellungsmeldungAktiv.IsChecked = false;
					}
                    stellungsmeldungControlAktivierung = false;
					iconFreigabeDerHandebeneImageSource = iconLock;
					setStellungsmeldungDefaultImages();
				}
				if ((a_ReadEventArgs.Value == HANDEBENE_AKTIVIERT) && m_bHandebeneStellungsmeldungAktiviert)
				{
					iconFreigabeDerHandebeneImageSource = iconActiv;
					stellungsmeldungControlAktivierung = true;
					m_nMillisekundenNachHandebeneStellungsmeldungAktivierung = -1;
				}
			}

            // Same release handling for the binary output.
            if (a_ReadEventArgs.item == commandFreigabeBinaerausgang)
            {
				bool bDisableAktiv = false;
				if (m_nMillisekundenNachHandebeneAusgaengeAktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG)
				{
					bDisableAktiv = true;
				}

				if ((a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT) || (!m_bHandebeneBinaerausgangAktiviert))
				{
					if (bDisableAktiv)
					{
						m_ctrlCheckBoxAusgaengeAktiv.IsChecked = false;
					}
                    binaerausgangControlAktivierung = false;
					iconFreigabeDerHandebeneImageSource = iconLock;
					setBinaerausgangDefaultImages();
				}
				if ((a_ReadEventArgs.Value == HANDEBENE_AKTIVIERT) && m_bHandebeneBinaerausgangAktiviert)
                {
					iconFreigabeDerHandebeneImageSource = iconActiv;
                    binaerausgangControlAktivierung = true;
					m_nMillisekundenNachHandebeneAusgaengeAktivierung = -1;
				}
			}
		}

        /// <summary>
        /// Shared click handler of the toggle buttons, so user clicks take the same path as
        /// simulated ones.
        /// </summary>
        protected void button_Click(object a_oSender, RoutedEventArgs a_EventArgs)
		{
			onButtonsStateChange((ToggleButton)a_oSender);			
		}

		/// <summary>
		/// Setting DialogResult closes a window shown as a modal dialog, which raises
		/// Window_Closing. The value is false after any communication error and true otherwise.
		/// </summary>
		protected void m_ctrlButtonClose_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = m_bReturnCode;
		}

		/// <summary>
		/// Timeout im Timer-Objekt.
		/// </summary>
		/// <param name="a_oSender"></param>
		/// <param name="a_EventArgs"></param>
        protected void m_Timer_Tick(object a_oSender, EventArgs a_EventArgs)
		{
			// Once closing has begun, each tick calls Close again, and the rest of the tick still
			// runs.
			if (m_bFensterSchliessen)
			{
				Close();
			}
			
			// Counts 500, 1000, …, 5000. At 5000 the trigger is due, and the counter resets to 0
			// at the end of this tick.
			m_nMilliseconds += TIMER_DURATION;		// Trigger-Aktualisierung
			
			// Grace counters move only while counting (0 or more): 0, 500, 1000, and so on, first
			// exceeding 2000 on the fifth tick after ticking.
			if (m_nMillisekundenNachHandebeneStangenverstellungAktivierung >= 0)
			{
				m_nMillisekundenNachHandebeneStangenverstellungAktivierung += TIMER_DURATION;
			}

			if (m_nMillisekundenNachHandebeneStellungsmeldungAktivierung >= 0)
			{
				m_nMillisekundenNachHandebeneStellungsmeldungAktivierung += TIMER_DURATION;
			}

			if (m_nMillisekundenNachHandebeneAusgaengeAktivierung >= 0)
			{
				m_nMillisekundenNachHandebeneAusgaengeAktivierung += TIMER_DURATION;
			}

			// Runs before the reset below, so it still sees 5000 on the tenth tick.
			checkTriggerCommand();

			// True on every second tick (1000, 2000, …, 5000) because the counter grows by 500, so
			// edited slider values go out at most once a second.
			if(m_nMilliseconds % GERAETEWERTE_TIMER_DURATION == 0)
			{
				kommuniziereAenderungVonNormierterStellwert();
				kommuniziereAenderungNormierteStellungsmeldung();
				communicateAbsolutePositionFeedbackChange();
			}

			if (m_nMilliseconds >= TRIGGER_INTERVAL)
			{
                m_nMilliseconds = 0;
			}
		}

		/// <summary>
		/// Timeout im Timer-Objekt.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void m_GeraetewerteTimer_Tick(object sender, EventArgs e)
		{
			// Same closing behaviour as m_Timer_Tick; the poll is still sent afterwards.
			if (m_bFensterSchliessen)
			{
				Close();
			}

			readDeviceValues();
		}

		protected void m_ctrlNumericSliderNormalizedPositioningValue_valueChangedEvent(object sender, EventArgs e)
		{
			// Only valid input marks the setpoint as changed, and the write itself waits for the
			// next 1000 ms step of m_Timer.
			if (m_ctrlNumericSliderNormierterStellwert.hasValidValue)
			{
				m_bNormierterStellwertGeaendert = true;
			}
		}

        protected void m_ctrlNumericSliderNormalizedPositionFeedback_valueChangedEvent(object sender, EventArgs e)
		{
			// Same rule for the normalized position feedback slider.
			if (m_ctrlNumericSliderNormierteStellungsmeldung.hasValidValue)
			{
				m_bNormierteSelltungsmeldungGeaendert = true;
			}
		}

		protected void m_ctrlNumericSlicerAbsolutePositionFeedback_valueChangedEvent(object sender, EventArgs e)
		{
			// Same rule for the absolute position feedback slider, whose value is scaled only when
			// written.
			if (m_ctrlNumericSliderAbsoluteStellungsmeldung.hasValidValue)
			{
				m_bAbsolutePositionFeebackValueChanged = true;
			}
		}

        /// <summary>
        /// Kontexmenü der TextBox ausschalten
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void m_ctrlTextBox_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            // Marks the opening as handled and closes any menu, in addition to the empty menus set
            // in the constructor.
            e.Handled = true;
            var ctrlTextBox = (TextBox)sender;
			if(null != ctrlTextBox.ContextMenu)
                ((TextBox)sender).ContextMenu.IsOpen = false;
        }

		protected void m_CheckBox_Checked(object a_oSender, RoutedEventArgs a_RoutedEventArgs)
		{
			var ctrlCheckBox = (CheckBox)a_oSender;

			string strHandebeneCommand = null;
			m_bManualLevelActivatedOnClick = true;

			switch (ctrlCheckBox.Name)
			{
				case "m_ctrlCheckBoxStangenverstellungAktiv":
					// Only the rod level records the handshake request. Its grace counter starts
					// at 0, so m_Timer_Tick begins adding to it.
					m_nMillisekundenNachHandebeneStangenverstellungAktivierung = 0;						// Einschwing-Delay beim erstenmal positiv überschritten Änderung von -1 auf 0.
					strHandebeneCommand = commandFreigabeStangenbewegung;
					m_bHandebeneStangenverstellungAktiviert = true;
					m_StatusBetriebsebene = TStatusBetriebsebene.betriebsebeneAktivierungAngefordert;
					break;
				case "m_ctrlCheckBoxStellungsmeldungAktiv":
					// Position feedback starts its grace counter but does not touch the handshake
					// state.
					m_nMillisekundenNachHandebeneStellungsmeldungAktivierung = 0;						// Einschwing-Delay beim erstenmal positiv überschritten Änderung von -1 auf 0.
					strHandebeneCommand = commandFreigabeStellungsmeldung;
					m_bHandebeneStellungsmeldungAktiviert = true;
					break;
                case "m_ctrlCheckBoxAusgaengeAktiv":
                    // The binary output starts its grace counter in the same way.
                    m_nMillisekundenNachHandebeneAusgaengeAktivierung = 0;						// Einschwing-Delay beim erstenmal positiv überschritten Änderung von -1 auf 0.
                    strHandebeneCommand = commandFreigabeBinaerausgang;
					m_bHandebeneBinaerausgangAktiviert = true;
					break;
				default:
					throw new Exception("Fehler in IXRIRIO.TrovisE71Functions.CManualLevel.m_CheckBox_Click(). Die CheckBox \"" + ctrlCheckBox.Name + "\" exisitert nicht im Formular!");
			}
			// Unlocking needs the link to be working. Pending traffic is aborted first so that the
			// trigger and unlock writes go out right away, and the status and unlock value are
			// then read back to confirm. Both lists are cleared here, so an aborted write does not
			// block further writes of the same command.
			if (!m_bKommunikationsfehler)			// Nur wenn kein Kommunikationsfehler vorhanden ist, wird die Freigabe angeschrieben.
			{
				// Alle Lese und Schreibkommandos abbrechen und Listen leeren.
				m_CommunicationAdapter.abortAll();
				m_ListAusstehendeLeseKommandos.Clear();
				m_ListAusstehendeSchreibKommandos.Clear();
				m_nAusstehendeKommunikation = 0;

				// Freigabe anschreiben
				m_nAusstehendeKommunikation++;
				m_CommunicationAdapter.writeAsync(commandTriggerTestmodus, 1);
				m_nAusstehendeKommunikation++;
				m_CommunicationAdapter.writeAsync(strHandebeneCommand, 1);
		
				// Status and release are read back. Their results set the success bit and enable
				// the group once the device reports "1".
				readAsync(commandStatusBetriebsebene);
				readAsync(strHandebeneCommand);
			}
			// The timer starts even when a communication error prevented the unlock writes. The
			// grace counter then still runs, and a later release read of "0" unticks the box.
			m_Timer.Start();
		}

		protected void m_CheckBox_Unchecked(object a_oSender, RoutedEventArgs a_RoutedEventArgs)
		{
			var ctrlCheckBox = (CheckBox)a_oSender;

			string strHandebeneCommand = null;
			switch (ctrlCheckBox.Name)
			{
				case "m_ctrlCheckBoxStangenverstellungAktiv":
					// Unticking the rod box resets its counter and handshake, disables the group,
					// and switches all three rod modes off; each mode that was on writes 0.
					m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;
					strHandebeneCommand = commandFreigabeStangenbewegung;
					m_bHandebeneStangenverstellungAktiviert = false;
					m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;

                    stangenbewegungControlAktivierung = false;

					simulateButtonClick(m_ctrlButtonStangeEinfahren, false);
					simulateButtonClick(m_ctrlButtonStangeAusfahren, false);
					simulateButtonClick(m_ctrlButtonNormierterStellwert, false);
					break;
				case "m_ctrlCheckBoxStellungsmeldungAktiv":
					// Unticking position feedback disables its group and switches all three
					// feedback modes off, each writing 0 if it was on.
					m_nMillisekundenNachHandebeneStellungsmeldungAktivierung = -1;
					strHandebeneCommand = commandFreigabeStellungsmeldung;
					m_bHandebeneStellungsmeldungAktiviert = false;

					stellungsmeldungControlAktivierung = false;

					simulateButtonClick(m_ctrlButtonNormierteStellungsmeldung, false);
					simulateButtonClick(m_ctrlButtonAbsoluteStellungsmeldung, false);
					simulateButtonClick(m_ctrlButtonFehlermeldungAusgeben, false);
					break;
				case "m_ctrlCheckBoxAusgaengeAktiv":
					// Unticking the outputs disables the group and switches the binary output off,
					// which writes 0 if it was on.
					m_nMillisekundenNachHandebeneAusgaengeAktivierung = -1;
					strHandebeneCommand = commandFreigabeBinaerausgang;
					m_bHandebeneBinaerausgangAktiviert = false;

					binaerausgangControlAktivierung = false;

					simulateButtonClick(m_ctrlButtonBinaerausgang, false);
					break;  
				default:
					throw new Exception("Fehler in IXRIRIO.TrovisE71Functions.CManualLevel.m_CheckBox_Click(). Die CheckBox \"" + ctrlCheckBox.Name + "\" exisitert nicht im Formular!");
			}

			// The shared release icon shows the lock, whichever box was unticked.
			iconFreigabeDerHandebeneImageSource = iconLock;
			m_bManualLevelActivatedOnClick = false;			
			
			if (istEineHandebeneAktiv())		// Falls eine der Handebenen noch aktiv ist, trotzdem noch den Freigabewert schreiben
			{
				m_nAusstehendeKommunikation++;
				m_CommunicationAdapter.writeAsync(strHandebeneCommand, 0);
			}
			else
			{
				// When this was the last active level, only the trigger is written off; the
				// release command itself gets no 0 in this branch.
				m_nAusstehendeKommunikation++;
				m_CommunicationAdapter.writeAsync(commandTriggerTestmodus, OFF);
			}

			// Read back so the group states and icon follow the device; readAsync drops either
			// read if it is already pending.
			readAsync(commandStatusBetriebsebene);
			readAsync(strHandebeneCommand);

			// Keine Handebene ist mehr aktiv, der Timer kann gestoppt werden.
			if (!istEineHandebeneAktiv())
			{
				// With no level left, m_Timer stops, so no more triggers or slider writes are
				// sent.
				m_Timer.Stop();
			}			
		}
		#endregion
	}
}
