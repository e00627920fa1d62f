/*
 * A WPF dialog that lets the user switch a device into a manual test mode, drive its binary
 * outputs and watch a travel value that is read again and again. When the window loads, it hooks
 * the communication adapter's read, write and error events, sends a first read, and starts a
 * one-second timer that repeats that read. Enabling manual level writes the test-mode command ON
 * and starts a 500 ms timer that writes it again about every five seconds. The three output toggle
 * buttons exclude each other, and each one writes to the same output command. Every async request
 * raises a pending counter that the result handlers lower; closing waits while requests are open,
 * and an error clears that state, shows a message once and resets the enable button.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaction logic for CDialogHandebene5724_3_5757_3_v1.xaml
    /// </summary>
    public partial class CDialogHandebene5724_3_5757_3_v1 : Window
    {
        #region Constants
        /// <summary>
        /// Milliseconds between test-mode rewrites, counted in TIMER_DURATION steps: 5000 / 500
        /// means every tenth tick of m_Timer.
        /// </summary>
        protected const int TRIGGER_INTERVAL = 5000;
        /// <summary>
        /// Tick interval of m_Timer in milliseconds, which is also the amount each tick adds to
        /// both millisecond counters.
        /// </summary>
        protected const int TIMER_DURATION = 500;
        /// <summary>
        /// Interval in milliseconds of the timer that reads the travel value again.
        /// </summary>
        protected const int GERAETEWERTE_TIMER_DURATION = 1000;

        /// <summary>
        /// Values written to the test-mode command to switch it on and off.
        /// </summary>
        protected const int ON = 1;
        protected const int OFF = 0;

        /// <summary>
        /// Value written to the output command while the switching output is on; the stem values
        /// below go to the same command, so only one of these states is written at a time.
        /// </summary>
        protected const int BINAEREINGANG_ON = 16;
        protected const int BINAEREINGANG_OFF = 0;

        /// <summary>
        /// Values for the output command: NOTHING clears it, and the other two choose the stem
        /// direction.
        /// </summary>
        protected const int NOTHING = 0;
        protected const int STEM_RETRACT = 1;
        protected const int STEM_EXTEND = 2;

        /// <summary>
        /// Read values that show as "---"; each case is matched both as integer text and as float
        /// text.
        /// </summary>
        protected const string TV_SENSORBRUCH = "3000";
        protected const string TV_SENSORBRUCH_FLOAT = "300.0";        
        protected const string TV_SENSORWERT_NICHT_ERFASST = "3001";
        protected const string TV_SENSORWERT_NICHT_ERFASST_FLOAT = "300.1";
        /// <summary>
        /// Read value that shows as "?", matched in both text forms.
        /// </summary>
        protected const string TV_UNDEFINIERT = "3002";
        protected const string TV_UNDEFINIERT_FLOAT = "300.2";

        /// <summary>
        /// Number of decimals kept when the travel value is formatted.
        /// </summary>
        protected const int LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES = 1;
        /// <summary>
        /// Device identifiers compared with gerät; only GERAET_5757_3V100 changes the layout.
        /// </summary>
        protected const string GERAET_5724_3V100 = "5724-3V100";
        protected const string GERAET_5757_3V100 = "5757-3V100";
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Bound travel text; it shows "100" until the first read result replaces it.
        /// </summary>
        public static DependencyProperty valueActuatorTravelProperty = DependencyProperty.Register("valueActuatorTravel", typeof(string), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata("100"));
        /// <summary>
        /// False after loading and after an error; a completed test-mode write copies m_bIsActive
        /// into it.
        /// </summary>
        protected static DependencyProperty controlAktivierungProperty = DependencyProperty.Register("controlAktivierung", typeof(bool), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Status icon sources; null until setDefaultImages assigns iconInactiv while the window
        /// loads.
        /// </summary>
        public static DependencyProperty iconEnableManualLevelImageSourceProperty = DependencyProperty.Register("iconEnableManualLevelImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconActuatorStemRetractsImageSourceProperty = DependencyProperty.Register("iconActuatorStemRetractsImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconActuatorStemExtendsImageSourceProperty = DependencyProperty.Register("iconActuatorStemExtendsImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconNormalizedPositioningValueImageSourceProperty = DependencyProperty.Register("iconNormalizedPositioningValueImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconSchaltausgangImageSourceProperty = DependencyProperty.Register("iconSchaltausgangImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        #endregion

        #region Properties
        /// <summary>
        /// CLR wrappers over the dependency properties, so bindings and code read and write the
        /// same stored value.
        /// </summary>
        public string valueActuatorTravel
        {
            get { return (string)GetValue(valueActuatorTravelProperty); }
            set { SetValue(valueActuatorTravelProperty, value); }
        }
        protected bool controlAktivierung
        {
            get { return (bool)GetValue(controlAktivierungProperty); }
            set { SetValue(controlAktivierungProperty, value); }
        }
        public ImageSource iconEnableManualLevelImageSource
        {
            get { return (ImageSource)GetValue(iconEnableManualLevelImageSourceProperty); }
            set { SetValue(iconEnableManualLevelImageSourceProperty, value); }
        }
        public ImageSource iconActuatorStemRetractsImageSource
        {
            get { return (ImageSource)GetValue(iconActuatorStemRetractsImageSourceProperty); }
            set { SetValue(iconActuatorStemRetractsImageSourceProperty, value); }
        }
        public ImageSource iconActuatorStemExtendsImageSource
        {
            get { return (ImageSource)GetValue(iconActuatorStemExtendsImageSourceProperty); }
            set { SetValue(iconActuatorStemExtendsImageSourceProperty, value); }
        }
        public ImageSource iconNormalizedPositioningValueImageSource
        {
            get { return (ImageSource)GetValue(iconNormalizedPositioningValueImageSourceProperty); }
            set { SetValue(iconNormalizedPositioningValueImageSourceProperty, value); }
        }
        public ImageSource iconSchaltausgangImageSource
        {
            get { return (ImageSource)GetValue(iconSchaltausgangImageSourceProperty); }
            set { SetValue(iconSchaltausgangImageSourceProperty, value); }
        }
        /// <summary>
        /// Read in Window_Loaded to choose which groups are visible, so it must be set before the
        /// window is shown; null or an unknown value leaves everything visible.
        /// </summary>
        public string gerät { get; set; }
        /// <summary>
        /// Command names passed to the adapter and compared with the item of each result; they must
        /// be set before loading, because Window_Loaded already reads commandBerechneterHubAntrieb.
        /// </summary>
        public string commandTestmodusTriggern { get; set; }
        public string commandBerechneterHubAntrieb { get; set; }
        public string commandAbsoluteHandMeasuredValueInVolt { get; set; }
        public string commandSwitchStackMovement { get; set; }
        public string commandBinaerausgaengeSchreiben { get; set; }
        /// <summary>
        /// Icons supplied by the caller; setDefaultImages and the button handlers copy them into
        /// the bound icon properties.
        /// </summary>
        public ImageSource iconActiv { get; set; }
        public ImageSource iconInactiv { get; set; }
        public ImageSource iconArrowDown { get; set; }
        public ImageSource iconArrowUPAndDown { get; set; }
        public ImageSource iconArrowUP { get; set; }
        public ImageSource iconSensorBreak { get; set; }
        #endregion

        #region Variables
        /// <summary>
        /// Carries every read and write; its events are subscribed between Window_Loaded and
        /// Window_Closing.
        /// </summary>
        protected IEasyCommunicationAdapter m_CommunicationAdapter = null;
        protected IXRIRIO.TV4Interfaces.IMessageBoxProvider m_MessageBoxProvider = null;
        /// <summary>
        /// Milliseconds gathered towards the next trigger check; m_Timer adds to it and resets it
        /// to 0 once it reaches TRIGGER_INTERVAL.
        /// </summary>
        protected int m_nMilliseconds = 0;
        protected DispatcherTimer m_Timer = null;

        /// <summary>
        /// Returned as DialogResult by the close button; an error sets it to false.
        /// </summary>
        protected bool m_bReturnCode = false;
        /// <summary>
        /// True from enabling manual level until disabling it; checkTriggerCommand writes nothing
        /// while it is false.
        /// </summary>
        protected bool m_bManualLevelActivatedOnClick = false;
        /// <summary>
        /// Open async requests: raised before each read or write, lowered in both result handlers,
        /// and set to 0 on error; closing waits while it is above 0.
        /// </summary>
        protected int m_nAusstehendeKommunikation = 0;
        /// <summary>
        /// Set when a close was cancelled to wait for results; the result and error handlers then
        /// call Close again.
        /// </summary>
        protected bool m_bFensterSchliessen = false;
        protected DispatcherTimer m_GeraetewerteTimer = null;

        /// <summary>
        /// Names of commands whose request is still open, used to avoid sending the same read or
        /// trigger again; the result handlers remove them and an error clears them.
        /// </summary>
        protected List<string> m_ListAusstehendeLeseKommandos = null;
        protected List<string> m_ListAusstehendeSchreibKommandos = null;
        /// <summary>
        /// -1 while manual level is off; otherwise milliseconds since enabling, raised on every
        /// m_Timer tick.
        /// </summary>
        protected int m_nMillisekundenNachHandebenenaktivierung = -1;

        protected IXRIRIO.CoreObjects.IApplicationInfo m_ApplicationInfo = null;
        /// <summary>
        /// Starts true, so a close before any successful result neither waits nor writes OFF, and
        /// an error before the first result shows no message; any read or write result clears it,
        /// and an error sets it.
        /// </summary>
        private bool m_bHasCommunicationProblem = true;

        /// <summary>
        /// Wanted active state, published to controlAktivierung only when a test-mode write result
        /// arrives.
        /// </summary>
        private bool m_bIsActive = false;
        #endregion

        #region Construction
        /// <summary>
        /// Stores the adapter, message box provider and application info, and creates both timers
        /// without starting them; Window_Loaded and the enable button start them. The icon is taken
        /// from the application's main window, so a main window must exist.
        /// </summary>
        public CDialogHandebene5724_3_5757_3_v1(
            IEasyCommunicationAdapter a_CommunicationAdapter,
            IMessageBoxProvider a_MessageBoxProvider,
            IXRIRIO.CoreObjects.IApplicationInfo a_ApplicationInfo)
        {
            // Must run first, because the lines below use the named controls it creates.
            InitializeComponent();

            // Icon setzen
            Icon = Application.Current.MainWindow.Icon;

            // Binden
            DataContext = this;

            // Communication
            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider = a_MessageBoxProvider;

            // ApplicationInfo, um aktuelle Sprache herauszufinden
            m_ApplicationInfo = a_ApplicationInfo;

            // Created here so the handlers can use the lists at once, even before anything is
            // queued.
            m_ListAusstehendeLeseKommandos = new List<string>();
            m_ListAusstehendeSchreibKommandos = new List<string>();

            // Timer zur Triggerung der Kommandos initialisieren
            m_Timer = new DispatcherTimer();
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
            // TimeSpan(days, hours, minutes, seconds, milliseconds), so this is 500 ms.
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, TIMER_DURATION);

            m_GeraetewerteTimer = new DispatcherTimer();
            m_GeraetewerteTimer.Tick += new EventHandler(m_GeraetewerteTimer_Tick);
            m_GeraetewerteTimer.Interval = new TimeSpan(0, 0, 0, 0, GERAETEWERTE_TIMER_DURATION);

            // Rechte Maustaste in TextBox verbieten
            m_ctrlTextBoxActuatorTravel.ContextMenu = new ContextMenu();
        }
        #endregion

        #region Methoden
        /// <summary>
        /// Sets the language from the application info before translating the whole window, then
        /// sets specific captions; every toggle button starts with the "AUS" text to match its
        /// unchecked state, and setButtonText changes it later.
        /// </summary>
        protected void translateWindow()
        {
            // Uebersetzen des ControlBoards nach Sprachekennung
            CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);
            // Runs after setLanguage, so the controls are translated into the chosen language.
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            Title = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
            m_ctrlGroupBoxEnableManualLevel.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
            m_ctrlLabelEnableManualLevel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneFreigabeDerHandebene");
            m_ctrlButtonEnableManualLevel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");

            m_ctrlGroupBoxStemAdjustment.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubverstellung");
            m_ctrlLabelActuatorTravel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubAntrieb");
            m_ctrlLabelActuatorStemRetracts.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeEinfahren");
            m_ctrlButtonActuatorStemRetracts.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelActuatorStemExtends.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeAusfahren");
            m_ctrlButtonActuatorStemExtends.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");

            m_ctrlGroupBoxOutputs.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAusgaenge");
            m_ctrlLabelSchaltausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strSchaltausgang");
            m_ctrlButtonSchaltausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
        }

        /// <summary>
        /// Sets every status icon to the inactive image; Window_Loaded calls it after translating.
        /// </summary>
        protected void setDefaultImages()
        {
            iconEnableManualLevelImageSource = iconInactiv;
            iconActuatorStemRetractsImageSource = iconInactiv;
            iconActuatorStemExtendsImageSource = iconInactiv;
            iconNormalizedPositioningValueImageSource = iconInactiv;
            iconSchaltausgangImageSource = iconInactiv;
        }

        /// <summary>
        /// Does nothing unless manual level is enabled; otherwise, once the counter reaches
        /// TRIGGER_INTERVAL and no trigger write is open, it writes ON again and marks it open.
        /// Example: ticks of 500 ms bring m_nMilliseconds to 5000 on the tenth tick, the write goes
        /// out, and the tick resets the counter to 0; if a trigger write is still open, this cycle
        /// is skipped.
        /// </summary>
        protected void checkTriggerCommand()
        {
            if (m_bManualLevelActivatedOnClick == false)
            {
                return;
            }

            if ((m_nMilliseconds >= TRIGGER_INTERVAL) && (!m_ListAusstehendeSchreibKommandos.Contains(commandTestmodusTriggern)))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeSchreibKommandos.Add(commandTestmodusTriggern);
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, ON);
            }
        }

        /// <summary>
        /// Sends the travel read only if none is open; it is called on load and every second, the
        /// read result removes the marker, and an error clears it so reads start again.
        /// </summary>
        protected void readDeviceValues()
        {
            //Berechneter Hub Antrieb            
            if (!m_ListAusstehendeLeseKommandos.Contains(commandBerechneterHubAntrieb))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeLeseKommandos.Add(commandBerechneterHubAntrieb);
                m_CommunicationAdapter.readAsync(commandBerechneterHubAntrieb);
            }           
        }

        /// <summary>
        /// Cuts the text to a_nLengthBehindComma decimals, or adds them when there is no point;
        /// null is returned unchanged. Only "." counts as the decimal point, and the decimals are
        /// cut, not rounded.
        /// </summary>
        protected string formatString(
            string a_strInputString,
            int a_nLengthBehindComma)
        {
            string strReturnString = a_strInputString;
            
            if (a_strInputString != null)
            {
                if (a_strInputString.Contains("."))
                {
                    int nIndex = a_strInputString.IndexOf(".");
                    // Cuts only when at least one digit comes before the point and enough
                    // characters follow it. Example with 1 decimal: "12.345" has the point at 2,
                    // its length 6 is at least 2+1+2 = 5, so Substring(0, 4) gives "12.3"; "12.3"
                    // (length 4) stays unchanged.
                    if ((nIndex > 0) && (a_strInputString.Length >= (nIndex + a_nLengthBehindComma + 2)))
                    {
                        //auf Anzahl der Nachkommastellen kuerzen (soviele Nachkommastellen plus eine Vorkommastelle)                
                        strReturnString = a_strInputString.Substring(0, nIndex + a_nLengthBehindComma + 1);
                    }

                    int nLengthIntegerPart = nIndex;

                    while (strReturnString.Length < (nLengthIntegerPart + a_nLengthBehindComma))
                    {
                        strReturnString += "0";
                    }
                }
                else
                {
                    // Example with 1 decimal: "12" becomes "12.0"; with 0 decimals the text stays
                    // as it is.
                    if (a_nLengthBehindComma > 0)
                    {
                        //dann auch Nachkommastellen hinzufuegen
                        strReturnString += ".";
                        for (int j = 0; j < a_nLengthBehindComma; j++)
                        {
                            strReturnString += "0";
                        }
                    }
                }
            }

            // Die korrigierten Werte zurueckgeben
            return strReturnString;
        }

        /// <summary>
        /// Only when the button is not already in the wanted state, it sets IsChecked and runs the
        /// same handling as a user click, so the device write, icon and caption all follow.
        /// Skipping buttons already in that state avoids repeated writes and stops the exclusive
        /// buttons from calling each other in a loop.
        /// </summary>
        protected void simulateButtonClick(ToggleButton a_Button, bool a_bCheckButton)
        {
            if (a_Button.IsChecked != a_bCheckButton)
            {
                a_Button.IsChecked = Convert.ToBoolean(a_bCheckButton);
                onButtonsStateChange(a_Button);
            }
        }

        /// <summary>
        /// Dispatches by the control's XAML name, so these strings must match the names in the
        /// markup; an unknown name throws. The caption is updated after the handler, from the new
        /// IsChecked value.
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
                case "m_ctrlButtonSchaltausgang":
                    buttonSchaltausgang_Click();
                    break;
                default:
                    throw new Exception("Keine Behandlung von Button " + a_Button.Name + " in CDialogHandebene5724-3_5757_3_v2.onButtonsStateChane()");
            }
            setButtonText(a_Button);
        }

        /// <summary>
        /// Reads IsChecked.Value, which throws if the button is in the indeterminate state, so
        /// these buttons must stay two-state.
        /// </summary>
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

        /********************* Buttons ******************************/
        protected void buttonEnableManualLevel_Click()
        {
            // Toggles on its own flag, not on the button state. Enabling sends the ON write and
            // starts m_Timer, but the active icon only appears when the write result arrives.
            // Disabling first clears the three output buttons (each writes NOTHING if it was on),
            // then writes OFF and stops the timer.
            if (m_bManualLevelActivatedOnClick == false)
            {
                m_bManualLevelActivatedOnClick = true;
                m_nAusstehendeKommunikation += 1;     
           
                m_nMillisekundenNachHandebenenaktivierung = 0;
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, ON);
                m_bIsActive = true;
                m_Timer.Start();
            }
            else
            {
                iconEnableManualLevelImageSource = iconInactiv;
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonSchaltausgang, false);

                m_bManualLevelActivatedOnClick = false;
                m_nAusstehendeKommunikation += 1;
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, OFF);
                m_bIsActive = false;

                m_nMillisekundenNachHandebenenaktivierung = -1;
                // Stopping the timer ends the rewrites; m_nMilliseconds is not reset, so after
                // enabling again the first rewrite can come before five seconds.
                m_Timer.Stop();
            }
        }
        
        /// <summary>
        /// When checked, it first clears Extends and the switching output, whose handlers write
        /// NOTHING if they were on, then writes STEM_RETRACT and shows the up arrow. When
        /// unchecked, it writes NOTHING. So a switch from Extends sends NOTHING, then STEM_RETRACT.
        /// </summary>
        protected void buttonActuatorStemRetracts_Click()
        {            
            if ((m_ctrlButtonActuatorStemRetracts.IsChecked.Value == true))
            {                
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonSchaltausgang, false);                
                m_nAusstehendeKommunikation += 1;
                m_CommunicationAdapter.writeAsync(commandBinaerausgaengeSchreiben, STEM_RETRACT);
                iconActuatorStemRetractsImageSource = iconArrowUP;                
            }
            else
            {
                m_nAusstehendeKommunikation += 1;
                m_CommunicationAdapter.writeAsync(commandBinaerausgaengeSchreiben, NOTHING);
                iconActuatorStemRetractsImageSource = iconInactiv;
            }
        }
        
        /// <summary>
        /// Mirrors the retract handler: clears the other two outputs, then writes STEM_EXTEND with
        /// the down arrow; when unchecked, it writes NOTHING.
        /// </summary>
        protected void buttonActuatorStemExtends_Click()
        {            
            if ((m_ctrlButtonActuatorStemExtends.IsChecked.Value == true))
            {               
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonSchaltausgang, false);
                iconActuatorStemExtendsImageSource = iconArrowDown;
                m_nAusstehendeKommunikation += 1;
                m_CommunicationAdapter.writeAsync(commandBinaerausgaengeSchreiben, STEM_EXTEND);
            }
            else
            {
                iconActuatorStemExtendsImageSource = iconInactiv;
                m_nAusstehendeKommunikation += 1;
                m_CommunicationAdapter.writeAsync(commandBinaerausgaengeSchreiben, NOTHING);
            }
        }

        /// <summary>
        /// Clears both stem buttons, then writes BINAEREINGANG_ON (16); when unchecked, it writes
        /// NOTHING. For GERAET_5757_3V100 this group is hidden.
        /// </summary>
        protected void buttonSchaltausgang_Click()
        {                        
            if ((m_ctrlButtonSchaltausgang.IsChecked.Value == true))
            {               
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);                
                iconSchaltausgangImageSource = iconActiv;
                m_nAusstehendeKommunikation += 1;
                m_CommunicationAdapter.writeAsync(commandBinaerausgaengeSchreiben, BINAEREINGANG_ON);
            }
            else
            {
                iconSchaltausgangImageSource = iconInactiv;
                m_nAusstehendeKommunikation += 1;
                m_CommunicationAdapter.writeAsync(commandBinaerausgaengeSchreiben, NOTHING);
            }
        }

        /// <summary>
        /// Only GERAET_5757_3V100 hides the outputs group; any other value, null included, leaves
        /// it visible.
        /// </summary>
        protected void setzeSchaltflaechenSichtbarkeit()
        {
            switch (gerät)
            {
                case GERAET_5757_3V100:
                    m_ctrlGroupBoxOutputs.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Translates and sets default icons, registers this window as the adapter's invoke object,
        /// and subscribes to the events before the first read so its result is not missed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Übersetzen des Bedienfensters gemäß Spracheigenschaft
            translateWindow();
            setDefaultImages();

            controlAktivierung = false;

            // Objektklasse für das Control Invoke im Adapter setzen
            m_CommunicationAdapter.invokeObject = (IXRIRIO.CommonWPFControls.CWPFInvokeWrapper)this;

            // Kommunikationsevents des Moduls verbinden
            m_CommunicationAdapter.readAsyncResultEvent += new IXRIRIO.TV4Interfaces.ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
            m_CommunicationAdapter.writeAsyncResultEvent += new IXRIRIO.TV4Interfaces.WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent += new IXRIRIO.TV4Interfaces.ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);

            // The test group is always hidden.
            m_ctrlGroupBoxTest.Visibility = System.Windows.Visibility.Collapsed;

            setzeSchaltflaechenSichtbarkeit();

            // First read right away; the timer then repeats it every second.
            readDeviceValues();
            m_GeraetewerteTimer.Start();
        }

        /// <summary>
        /// Stops the read timer first. If communication worked and any request or trigger write is
        /// still open, it cancels the close and sets m_bFensterSchliessen; the next result or error
        /// calls Close again and comes back here. Otherwise it stops m_Timer, writes OFF,
        /// unsubscribes and clears the invoke object.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            m_GeraetewerteTimer.Stop();
            if (m_bHasCommunicationProblem == false)
            {
                if ((m_nAusstehendeKommunikation > 0) || (m_ListAusstehendeSchreibKommandos.Contains(commandTestmodusTriggern)))
                {
                    // Auf den Rueckgabewert des Probe-Kommandos warten und erst dann das Fenster schliessen.
                    // Es koennen aber bereits alle Ergebnisse von Ueobergabekommandos schon bekannt sein.
                    // Z.B. war es schnell genug. In diesem Fall wird das Fenster auch geschlossen.
                    m_bFensterSchliessen = true;
                    e.Cancel = true;
                    return;
                }
            }

            m_Timer.Stop();
            
            // With a communication problem, no OFF write is sent.
            if (m_bHasCommunicationProblem == false)
            {
                // Triggerung abschalten
                m_nAusstehendeKommunikation += 1;
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, OFF);
            }

            // Austragen aus den Events
            m_CommunicationAdapter.readAsyncResultEvent -= new IXRIRIO.TV4Interfaces.ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
            // Removing with a new delegate works because delegates compare equal by target and
            // method.
            m_CommunicationAdapter.writeAsyncResultEvent -= new IXRIRIO.TV4Interfaces.WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent -= new IXRIRIO.TV4Interfaces.ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
            
            // Objektklasse für Control invoke im Adapter wieder loeschen
            m_CommunicationAdapter.invokeObject = null;
            
        }

        /*********************** Communication ************************************/
        /// <summary>
        /// Ereignis-Handler des Communication Adapter-Objekts
        /// ACHTUNG: Aufruf des Ereignis-Handlers im eigenen Thread
        /// </summary>
        protected void m_CommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            // Resets all open-request state, so a waiting close or later reads are no longer
            // blocked by answers that will not come; if a close was waiting and the invoke object
            // is still set, it closes.
            m_nAusstehendeKommunikation = 0;
            m_ListAusstehendeLeseKommandos.Clear();
            m_ListAusstehendeSchreibKommandos.Clear();

            // Sicherheitshalber das Fenster schliessen falls es auf geschlossenwerden gesetzt ist.
            // Falls die Kommunikation weg ist, koennen ansonsten die Fenster immer noch geöffnet bleiben.
            if (m_bFensterSchliessen && m_CommunicationAdapter.invokeObject != null)
            {
                Close();
            }
                       
            // Splits the error at the first "\r". Example: "Timeout\r\nDetails" shows "Timeout" as
            // the message and "\r\nDetails" as the second part; without "\r", the whole text is
            // the message and the second part is empty.
            int nPosLinebreak = a_EventArgs.error.IndexOf("\r", 0);

            // Meldung nur beim ersten Auftreten eines Kommunikationsproblems anzeigen
            if (!m_bHasCommunicationProblem)
            {                
                if (nPosLinebreak == -1)
                {
                    m_MessageBoxProvider.Show(a_EventArgs.error, "", CTrovisE71LanguageManager.ressourceManager.getString("strFehler"), IXRIRIO.TV4Interfaces.ProviderMessageBoxButtons.OK, IXRIRIO.TV4Interfaces.ProviderMessageBoxIcon.Error, IXRIRIO.TV4Interfaces.ProviderMessageBoxDefaultButton.Button1);
                }
                else
                {
                    string strFirstMessagePart = a_EventArgs.error.Substring(0, nPosLinebreak);
                    string strSecondMessagePart = a_EventArgs.error.Substring(nPosLinebreak, a_EventArgs.error.Length - nPosLinebreak);
                    m_MessageBoxProvider.Show(strFirstMessagePart, strSecondMessagePart, CTrovisE71LanguageManager.ressourceManager.getString("strFehler"), IXRIRIO.TV4Interfaces.ProviderMessageBoxButtons.OK, IXRIRIO.TV4Interfaces.ProviderMessageBoxIcon.Error, IXRIRIO.TV4Interfaces.ProviderMessageBoxDefaultButton.Button1);
                }
            }

            // Set after the message check, so further errors show nothing until a successful
            // result clears the flag.
            m_bHasCommunicationProblem = true;

            controlAktivierung = false;
            m_bReturnCode = false;
            
            // Hier muss der Button nun zurückgestellt werden. Da der Timer aufgrund der Kommunikationsschwierigkeiten
            // nun ggf. angehalten wird.
            if (m_CommunicationAdapter.invokeObject != null)
            {
                // The reset runs through the invoke object and is skipped once the window has
                // cleared it. If the enable button was checked, the full disable path runs,
                // sending the output-reset and OFF writes again.
                m_CommunicationAdapter.invokeObject.beginInvoke(new Action(() => { simulateButtonClick(m_ctrlButtonEnableManualLevel, false); }));
            }
        }

        /// <summary>
        /// Ereignis-Handler des Communication Adapter-Objekts
        /// ACHTUNG: Aufruf des Ereignis-Handlers im eigenen Thread
        /// </summary>
        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            // Any write result counts as working communication and closes one open request.
            m_bHasCommunicationProblem = false;
            m_nAusstehendeKommunikation--;

            // Removes the trigger marker and publishes m_bIsActive, so the active icon appears
            // only when a write comes back while manual level is enabled.
            if (a_EventArgs.item == commandTestmodusTriggern)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandTestmodusTriggern);
                controlAktivierung = m_bIsActive;

                if (m_bIsActive == true)
                {
                    iconEnableManualLevelImageSource = iconActiv;
                }
            }

            if (a_EventArgs.item == commandAbsoluteHandMeasuredValueInVolt)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandAbsoluteHandMeasuredValueInVolt);
            }

            // Retried on every result; Window_Closing cancels again until no request and no
            // trigger write is open.
            if (m_bFensterSchliessen)
            {
                Close();
            }
        }

        /// <summary>
        /// Ereignis-Handler des Communication Adapter-Objekts
        /// ACHTUNG: Aufruf des Ereignis-Handlers im eigenen Thread
        /// </summary>
        protected void m_CommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            // Same bookkeeping as for writes; a waiting close is retried before the value is
            // handled.
            m_bHasCommunicationProblem = false;
            m_nAusstehendeKommunikation--;
            if (m_bFensterSchliessen)
            {
                Close();
            }
            if (a_ReadEventArgs.item == commandBerechneterHubAntrieb)
            {
                //Berechneter Hub am Antrieb
                m_ListAusstehendeLeseKommandos.Remove(commandBerechneterHubAntrieb);
                // Special values become "---" or "?"; any other value is cut to one decimal, for
                // example "45.678" becomes "45.6".
                switch (a_ReadEventArgs.Value)
                {
                    case (TV_SENSORBRUCH):
                    case (TV_SENSORBRUCH_FLOAT):
                    case (TV_SENSORWERT_NICHT_ERFASST):
                    case (TV_SENSORWERT_NICHT_ERFASST_FLOAT):
                        valueActuatorTravel = "---";                       
                        break;
                   
                    case (TV_UNDEFINIERT):
                    case (TV_UNDEFINIERT_FLOAT):
                        valueActuatorTravel = "?";                       
                        break;                        
                    
                    default:
                        valueActuatorTravel = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                        break;
                }
            }
        }

        /********************* Buttons ******************************/
        /// <summary>
        /// Immitation von Eventhandlern fuer die Pushbuttons (um konsistet im Ein/Aus-Verhalten zu sein)
        /// IsChecked zeigt an, ob ein Togglebutton gerade aktiv ist
        /// </summary>
        protected void button_Click(object a_oSender, RoutedEventArgs a_EventArgs)
        {
            // WPF has already toggled IsChecked before Click fires, so the handlers see the new
            // state; this handler must only be attached to toggle buttons, or the cast throws.
            ToggleButton Button = (ToggleButton)a_oSender;

            onButtonsStateChange(Button);
        }

        protected void m_ctrlButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, which runs
            // Window_Closing; if that cancels, the dialog stays open until a later result calls
            // Close.
            DialogResult = m_bReturnCode;
        }
        #endregion

        #region Timer-Eventhandler
        /// <summary>
        /// Timereventhandler handler
        /// </summary>
        protected void m_Timer_Tick(object a_oSender, EventArgs a_EventArgs)
        {
            // Millisekunden inkrementieren
            m_nMilliseconds += TIMER_DURATION;
            // Counts only while manual level is on; -1 means off. Example: two ticks after
            // enabling it holds 1000.
            if (m_nMillisekundenNachHandebenenaktivierung >= 0)
            {
                m_nMillisekundenNachHandebenenaktivierung += TIMER_DURATION;
            }

            // Trigger inkrementieren
            checkTriggerCommand();

            // Reset after checkTriggerCommand has seen the value, so each cycle gets one check at
            // 5000.
            if (m_nMilliseconds >= TRIGGER_INTERVAL)
            {
                m_nMilliseconds = 0;
            }
        }

        /// <summary>
        /// Asks for the travel value every second; readDeviceValues skips it while the last read is
        /// open.
        /// </summary>
        protected void m_GeraetewerteTimer_Tick(object sender, EventArgs e)
        {
            readDeviceValues();            
        }
        #endregion

        /// <summary>
        /// The constructor gives the text box an empty context menu; marking the event handled and
        /// closing it keeps the right-click menu from showing.
        /// </summary>
        protected void m_ctrlTextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
            ((TextBox)sender).ContextMenu.IsOpen = false; 
        }
    }
}
