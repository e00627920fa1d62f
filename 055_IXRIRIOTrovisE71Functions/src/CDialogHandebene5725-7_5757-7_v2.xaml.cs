using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Media;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisE71Functions
{
    #region CDialogHandebene5725-7_5757-7_v2
    /// <summary>
    /// Implements the CDialogHandebene5725-7_5757-7_v2
    /// </summary>
    public partial class CDialogHandebene5725_7_5757_7_v2 : Window
    {
        #region Members
        /// <summary>
        /// Integer for the interval in which the commnad are triggered in ms.
        /// </summary>
        protected const int TRIGGER_INTERVAL = 5000;
        /// <summary>
        /// Integer for the duration of the Timer in ms.
        /// </summary>
        protected const int TIMER_DURATION = 5 * 100;
        /// <summary>
        /// Integer for the duration of Geraetewerte Timer in ms.
        /// </summary>
        protected const int GERAETEWERTE_TIMER_DURATION = 10 * 100;

        /// <summary>
        /// Constant integer which represents on.
        /// </summary>
        protected const int ON = 1;
        /// <summary>
        /// Constant integer which represents off.
        /// </summary>
        protected const int OFF = 0;


        /// <summary>
        /// The sensor break error value.
        /// </summary>
        protected const string TV_SENSORBRUCH = "3000";
        /// <summary>
        /// The sensor break error value. It's transformed to a float.
        /// </summary>
        protected const string TV_SENSORBRUCH_FLOAT = "300.0";

        /// <summary>
        /// The invalid measured value error value.
        /// </summary>
        protected const string TV_SENSORWERT_NICHT_ERFASST = "3001";
        /// <summary>
        /// The invalid measured value error value. It's transformed to a float.
        /// </summary>
        protected const string TV_SENSORWERT_NICHT_ERFASST_FLOAT = "300.1";

        /// <summary>
        /// The undefined error value.
        /// </summary>
        protected const string TV_UNDEFINIERT = "3002";
        /// <summary>
        /// The undefined error value. It's transformed to a float.
        /// </summary>
        protected const string TV_UNDEFINIERT_FLOAT = "300.2";

        /// <summary>
        /// Constant integer which represents the length behind comma for the percentage values.
        /// </summary>
        protected const int LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES = 1;

        /// <summary>
        /// Constant integer which represents the reaktionsintervall nach handebenenaktivierung in ms.
        /// </summary>
        protected const int REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG = 2000;

        /// <summary>
        /// Member of the triggercommand timer.
        /// </summary>
        protected DispatcherTimer m_Timer;
        /// <summary>
        /// Member of the Geraetewerte timer.
        /// </summary>
        protected DispatcherTimer m_GeraetewerteTimer;

        /// <summary>
        /// Member of the application info.
        /// </summary>
        protected IApplicationInfo m_ApplicationInfo;
        /// <summary>
        /// Member of the easy communication adapter.
        /// </summary>
        protected IEasyCommunicationAdapter m_CommunicationAdapter;
        /// <summary>
        /// Member of the provider messageBox.
        /// </summary>
        protected IMessageBoxProvider m_MessageBoxProvider;

        /// <summary>
        /// Member for the milliseconds.
        /// </summary>
        protected int m_nMilliseconds;
        /// <summary>
        /// Member of the return value.
        /// </summary>
        protected bool m_bReturnCode;
        /// <summary>
        /// Member for the manual level activation on click.
        /// </summary>
        protected bool m_bManualLevelActivatedOnClick;
        /// <summary>
        /// Member for the ausstehende kommunikation.
        /// </summary>
        protected int m_nAusstehendeKommunikation;
        /// <summary>
        /// Member for the fenster schliessen.
        /// </summary>
        protected bool m_bFensterSchliessen;
        /// <summary>
        /// Member for the disable nominal position value event while writing.
        /// </summary>
        protected bool m_bDisableNominalPositionValueEventWhileWriting;
        /// <summary>
        /// Member for the nominal position value event value changed.
        /// </summary>
        protected bool m_bNominalPositionValueEventValueChanged;

        /// <summary>
        /// Member for the liste ausstehende lese kommandos.
        /// </summary>
        protected List<string> m_ListAusstehendeLeseKommandos;
        /// <summary>
        /// Member for the liste ausstehende schreib kommandos.
        /// </summary>
        protected List<string> m_ListAusstehendeSchreibKommandos;

        /// <summary>
        /// Member of the last position value.
        /// </summary>
        protected double m_fLastPositionValue = Double.NaN;
        /// <summary>
        /// Member for the Milliseonds nach hand ebenen aktivierung.
        /// </summary>
        protected int m_nMillisekundenNachHandebenenaktivierung = -1;

        private bool m_bHasCommunicationProblem = true;

        /// <summary>
        /// Value of the actuator position
        /// </summary>
        #region valueActuatorTravel         (public)
        public string valueActuatorTravel
        {
            get { return (string)GetValue(valueActuatorTravelProperty); }
            set
            {
                SetValue(valueActuatorTravelProperty, value);
            }
        }
        public static DependencyProperty valueActuatorTravelProperty = DependencyProperty.Register("valueActuatorTravel", typeof(string), typeof(CDialogHandebene5725_7_5757_7_v2), new FrameworkPropertyMetadata("100"));
        #endregion


        /// <summary>
        /// Bool value, if the normalized position control is activated
        /// </summary>
        #region controlAktivierungNormierteStellungsmeldung         (protected)
        protected bool controlAktivierungNormierteStellungsmeldung
        {
            get { return (bool)GetValue(controlAktivierungNormierteStellungsmeldungProperty); }
            set
            {
                SetValue(controlAktivierungNormierteStellungsmeldungProperty, value);
            }
        }
        protected static DependencyProperty controlAktivierungNormierteStellungsmeldungProperty = DependencyProperty.Register("controlAktivierungNormierteStellungsmeldung", typeof(bool), typeof(CDialogHandebene5725_7_5757_7_v2), new FrameworkPropertyMetadata(false));
        #endregion

        /// <summary>
        /// Bool value, if the control is activated
        /// </summary>
        #region controlAktivierung          (protected)
        protected bool controlAktivierung
        {
            get { return (bool)GetValue(controlAktivierungProperty); }
            set
            {
                SetValue(controlAktivierungProperty, value);
                // Setting the general activation also sets the slider activation, so both follow
                // together unless the slider flag is set separately afterwards.
                SetValue(controlAktivierungNormierteStellungsmeldungProperty, value);
            }
        }
        protected static DependencyProperty controlAktivierungProperty = DependencyProperty.Register("controlAktivierung", typeof(bool), typeof(CDialogHandebene5725_7_5757_7_v2), new FrameworkPropertyMetadata(false));
        #endregion

        /// <summary>
        /// ImageSource for the enable manual level icon
        /// </summary>
        #region iconEnableManualLevelImageSource        (public)
        public ImageSource iconEnableManualLevelImageSource
        {
            get { return (ImageSource)GetValue(iconEnableManualLevelImageSourceProperty); }
            set
            {
                SetValue(iconEnableManualLevelImageSourceProperty, value);
            }
        }
        public static DependencyProperty iconEnableManualLevelImageSourceProperty = DependencyProperty.Register("iconEnableManualLevelImageSource", typeof(ImageSource), typeof(CDialogHandebene5725_7_5757_7_v2), new FrameworkPropertyMetadata(null));
        #endregion

        /// <summary>
        /// ImageSource for the actuator stem retract icon
        /// </summary>
        #region iconActuatorStemRetractsImageSource          (public)
        public ImageSource iconActuatorStemRetractsImageSource
        {
            get { return (ImageSource)GetValue(iconActuatorStemRetractsImageSourceProperty); }
            set
            {
                SetValue(iconActuatorStemRetractsImageSourceProperty, value);
            }
        }
        public static DependencyProperty iconActuatorStemRetractsImageSourceProperty = DependencyProperty.Register("iconActuatorStemRetractsImageSource", typeof(ImageSource), typeof(CDialogHandebene5725_7_5757_7_v2), new FrameworkPropertyMetadata(null));
        #endregion

        /// <summary>
        /// ImageSource for the actuator stem extend icon
        /// </summary>
        #region iconActuatorStemExtendsImageSource          (public)
        public ImageSource iconActuatorStemExtendsImageSource
        {
            get { return (ImageSource)GetValue(iconActuatorStemExtendsImageSourceProperty); }
            set
            {
                SetValue(iconActuatorStemExtendsImageSourceProperty, value);
            }
        }
        public static DependencyProperty iconActuatorStemExtendsImageSourceProperty = DependencyProperty.Register("iconActuatorStemExtendsImageSource", typeof(ImageSource), typeof(CDialogHandebene5725_7_5757_7_v2), new FrameworkPropertyMetadata(null));
        #endregion

        /// <summary>
        /// ImageSource for the normalized positioning value icon
        /// </summary>
        #region iconNormalizedPositioningValueImageSource       (public)
        public ImageSource iconNormalizedPositioningValueImageSource
        {
            get { return (ImageSource)GetValue(iconNormalizedPositioningValueImageSourceProperty); }
            set
            {
                SetValue(iconNormalizedPositioningValueImageSourceProperty, value);
            }
        }
        public static DependencyProperty iconNormalizedPositioningValueImageSourceProperty = DependencyProperty.Register("iconNormalizedPositioningValueImageSource", typeof(ImageSource), typeof(CDialogHandebene5725_7_5757_7_v2), new FrameworkPropertyMetadata(null));
        #endregion

        /// <summary>
        /// ImageSource for the switch output icon
        /// </summary>
        #region iconSchaltausgangImageSource            (public)
        public ImageSource iconSchaltausgangImageSource
        {
            get { return (ImageSource)GetValue(iconSchaltausgangImageSourceProperty); }
            set
            {
                SetValue(iconSchaltausgangImageSourceProperty, value);
            }
        }
        public static DependencyProperty iconSchaltausgangImageSourceProperty = DependencyProperty.Register("iconSchaltausgangImageSource", typeof(ImageSource), typeof(CDialogHandebene5725_7_5757_7_v2), new FrameworkPropertyMetadata(null));
        #endregion

        #region Properties
        /// <summary>
        /// Property of the local gerät value.
        /// </summary>
        public string gerät { get; set; }
        /// <summary>
        /// Property of the testmodus triggern command.
        /// </summary>
        public string commandTestmodusTriggern { get; set; }
        /// <summary>
        /// Property of the berechneter hub antrieb command.
        /// </summary>
        public string commandBerechneterHubAntrieb { get; set; }
        /// <summary>
        /// Property of the parameter normierter hand stellwert in prozent command.
        /// </summary>
        public string commandParameterNormierterHandStellwertInProzent { get; set; }
        /// <summary>
        /// Property of the absolute hand measured value in volt command.
        /// </summary>
        public string commandAbsoluteHandMeasuredValueInVolt { get; set; }
        /// <summary>
        /// Property of the einheit stellungsmeldung command.
        /// </summary>
        public string commandEinheitStellungsmeldung { get; set; }
        /// <summary>
        /// Property of the freigabe der handebene command.
        /// </summary>
        public string commandFreigabeDerHandebene { get; set; }
        /// <summary>
        /// Property of the stangenbewegung einfahren command.
        /// </summary>
        public string commandStangenbewegungEinfahren { get; set; }
        /// <summary>
        /// Property of the stangenbewegung ausfahren command.
        /// </summary>
        public string commandStangenbewegungAusfahren { get; set; }
        /// <summary>
        /// Property of the stangenbewegung hand command.
        /// </summary>
        public string commandStangenbewegungHand { get; set; }
        /// <summary>
        /// Property of the schaltausgang command.
        /// </summary>
        public string commandSchaltausgang { get; set; }

        /// <summary>
        /// Property of the active icon image source.
        /// </summary>
        public ImageSource iconActiv { get; set; }
        /// <summary>
        /// Property of the inactive icon image source.
        /// </summary>
        public ImageSource iconInactiv { get; set; }
        /// <summary>
        /// Property of the arrow down icon image source.
        /// </summary>
        public ImageSource iconArrowDown { get; set; }
        /// <summary>
        /// Property of the arrow up and down icon image source.
        /// </summary>
        public ImageSource iconArrowUPAndDown { get; set; }
        /// <summary>
        /// Property of the arrow up icon image source.
        /// </summary>
        public ImageSource iconArrowUP { get; set; }
        /// <summary>
        /// Property of the sensor break icon image source.
        /// </summary>
        public ImageSource iconSensorBreak { get; set; }

        #endregion

        /// <summary>
        /// Creates an instance of CDialogHandebene5725_7_5757_7_v2
        /// </summary>
        /// <param name="a_CommunicationAdapter">a_CommunicationAdapter of type IEasyCommunicationAdapter</param>
        /// <param name="a_MessageBoxProvider">a_MessageBoxProvider of type IMessageBoxProvider</param>
        /// <param name="a_ApplicationInfo">a_ApplicationInfo of type IApplicationInfo</param>
        public CDialogHandebene5725_7_5757_7_v2(IEasyCommunicationAdapter a_CommunicationAdapter, IMessageBoxProvider a_MessageBoxProvider, IApplicationInfo a_ApplicationInfo)
        {
            InitializeComponent();
            // Application.Current.MainWindow must already exist when this dialog is constructed.
            this.Icon = Application.Current.MainWindow.Icon;
            this.DataContext = this;

            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider = a_MessageBoxProvider;
            m_ApplicationInfo = a_ApplicationInfo;
            m_ListAusstehendeLeseKommandos = new List<string>();
            m_ListAusstehendeSchreibKommandos = new List<string>();

            m_Timer = new DispatcherTimer();
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, TIMER_DURATION);

            m_GeraetewerteTimer = new DispatcherTimer();
            m_GeraetewerteTimer.Tick += new EventHandler(m_GeraetewerteTimer_Tick);
            m_GeraetewerteTimer.Interval = new TimeSpan(0, 0, 0, 0, GERAETEWERTE_TIMER_DURATION);

            m_ctrlTextBoxActuatorTravel.ContextMenu = new ContextMenu();
            m_ctrlTextBoxNormalizedPositioningValue.ContextMenu = new ContextMenu();
        }

        /// <summary>
        /// Translate the window.
        /// </summary>
        protected void translateWindow()
        {
            CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            //This values need to be set directly, due to exceptions in translatorTool or strings which depends on others
            this.Title = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
            m_ctrlGroupBoxEnableManualLevel.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
            m_ctrlLabelEnableManualLevel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneFreigabeDerHandebene");
            m_ctrlButtonEnableManualLevel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlGroupBoxStemAdjustment.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubverstellung");
            m_ctrlLabelActuatorTravel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubAntrieb");
            m_ctrlLabelActuatorStemRetracts.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeEinfahren");
            m_ctrlButtonActuatorStemRetracts.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelActuatorStemExtends.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeAusfahren");
            m_ctrlButtonActuatorStemExtends.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelNormalizedPositioningValue.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierterStellwert");
            m_ctrlButtonNormalizedPositioningValue.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlGroupBoxOutputs.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAusgaenge");
            m_ctrlLabelSchaltausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strSchaltausgang");
            m_ctrlButtonSchaltausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
        }

        /// <summary>
        /// Set the default images.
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
        /// Check to send the manual level activation command.
        /// </summary>
        protected void checkTriggerCommand()
        {
            if (!m_bManualLevelActivatedOnClick)
                return;

            // Fires only on a tick where the counter has reached 5000, and only if no earlier
            // keep-alive write is still waiting for its result. This keeps at most one test-mode
            // write in flight.
            if (m_nMilliseconds >= TRIGGER_INTERVAL && !m_ListAusstehendeSchreibKommandos.Contains(commandTestmodusTriggern))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeSchreibKommandos.Add(commandTestmodusTriggern);
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, ON);
            }
        }

        /// <summary>
        /// Read the unit of measurement to form the boundaries of the slider (0% - 100%).
        /// </summary>
        protected void leseEinheitStellungsmeldung()
        {
            // The unit read is optional. An empty command means no request, and the counter is
            // left unchanged.
            if (String.IsNullOrEmpty(commandEinheitStellungsmeldung))
                return;

            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandEinheitStellungsmeldung);
        }

        /// <summary>
        /// Reads the device values.
        /// </summary>
        protected void readDeviceValues()
        {
            // Skips the poll while the previous travel read is still pending, so a slow device
            // does not pile up requests every second.
            if (!m_ListAusstehendeLeseKommandos.Contains(commandBerechneterHubAntrieb))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeLeseKommandos.Add(commandBerechneterHubAntrieb);
                m_CommunicationAdapter.readAsync(commandBerechneterHubAntrieb);
            }
        }

        /// <summary>
        /// Read the device parameters.
        /// </summary>
        protected void readDeviceParameters()
        {
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandParameterNormierterHandStellwertInProzent);
        }

        /// <summary>
        /// Format the string to x.0.
        /// </summary>
        /// <param name="a_strInputString">The string to format</param>
        /// <param name="a_nLengthBehindComma">Number of digits behind comma.</param>
        /// <returns>The formatted string</returns>
        protected string formatString(string a_strInputString, int a_nLengthBehindComma)
        {
            string sReturn = a_strInputString;

            // Null is passed through as null.
            if (a_strInputString == null)
            { return sReturn; }

            if (a_strInputString.Contains("."))
            {
                int nIndexOfComma = a_strInputString.IndexOf(".");

                // Cuts extra decimals instead of rounding, for example "12.345" with 1 becomes
                // "12.3". A leading "." (index 0) is left untouched.
                if (nIndexOfComma > 0 && a_strInputString.Length >= (nIndexOfComma + (a_nLengthBehindComma + 2)))
                {
                    sReturn = a_strInputString.Substring(0, nIndexOfComma + (a_nLengthBehindComma + 1));
                }

                // Pads while the length is below index + digits. For example "5." with 1 digit has
                // index 1 and needs length 2, so it stays "5.".
                while (sReturn.Length < (nIndexOfComma + a_nLengthBehindComma))
                {
                    sReturn = sReturn + "0";
                }
            }
            else
            {
                // With no decimal point, the digits are appended, for example "42" with 1 becomes
                // "42.0". Zero or negative digits return the input unchanged.
                if (a_nLengthBehindComma <= 0)
                { return sReturn; }

                sReturn = sReturn + ".";

                for (int i = 0; i < a_nLengthBehindComma; i++)
                {
                    sReturn = sReturn + "0";
                }
            }

            return sReturn;
        }

        /// <summary>
        /// MUST be 0-100% or electrical: Communicate the change of the nominal position value by the slider.
        /// </summary>
        protected void communicateNominalPositionValueChange()
        {
            // Set while a read result is pushed into the slider, so a value that came from the
            // device is not written back to it.
            if (m_bDisableNominalPositionValueEventWhileWriting)
            { return; }

            // Writes only when no earlier write of this parameter is pending, the user changed the
            // slider, the value differs from the last one sent, and the slider reports a valid
            // value. The NaN start value makes the first comparison always differ.
            if (!m_ListAusstehendeSchreibKommandos.Contains(commandParameterNormierterHandStellwertInProzent) &&
                m_bNominalPositionValueEventValueChanged &&
                m_fLastPositionValue != m_ctrlTextBoxNormalizedPositioningValue.Value &&
                m_ctrlTextBoxNormalizedPositioningValue.hasValidValue)
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeSchreibKommandos.Add(commandParameterNormierterHandStellwertInProzent);
                m_CommunicationAdapter.writeAsync(commandParameterNormierterHandStellwertInProzent, m_ctrlTextBoxNormalizedPositioningValue.Value);
                m_fLastPositionValue = m_ctrlTextBoxNormalizedPositioningValue.Value;
                m_bNominalPositionValueEventValueChanged = false;
            }
        }

        /// <summary>
        /// Simulates the button click.
        /// </summary>
        /// <param name="a_Button">The Button to simulate</param>
        /// <param name="a_bCheckButton">The bool to check the button.</param>
        protected void simulateButtonClick(ToggleButton a_Button, bool a_bCheckButton)
        {
            // Acts only on an actual state change, so calling this with the current state sends no
            // command and no extra counter increment.
            if (a_Button.IsChecked != a_bCheckButton)
            {
                a_Button.IsChecked = a_bCheckButton;
                onButtonsStateChange(a_Button);
            }
        }

        /// <summary>
        /// Change the button state.
        /// </summary>
        /// <param name="a_Button">The ToggleButton which changed the state</param>
        protected void onButtonsStateChange(ToggleButton a_Button)
        {
            // Dispatch is done by the control's x:Name, so renaming a button in the XAML needs a
            // matching case here. An unknown name throws.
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
                default:
                    throw new Exception("Keine Behandlung von Button " + a_Button.Name + " in CDialogHandebene5724-3_5757_3_v2.onButtonsStateChane()");
            }

            // The caption is updated after the handler runs, because a handler may reset IsChecked
            // when the manual level is off.
            setButtonText(a_Button);
        }


        /// <summary>
        /// Sets the toggle button text.
        /// </summary>
        /// <param name="a_ToggleButton">a_ToggleButton of type ToggleButton</param>
        protected void setButtonText(ToggleButton a_ToggleButton)
        {
            // IsChecked.Value throws if the button is in the indeterminate state. These
            // ToggleButtons are not declared as three-state.
            if (a_ToggleButton.IsChecked.Value == true)
                a_ToggleButton.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAN");
            else
                a_ToggleButton.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
        }

        /// <summary>
        /// Change the state of the EnableManualLevel Button.
        /// </summary>
        protected void buttonEnableManualLevel_Click()
        {
            if (!m_bManualLevelActivatedOnClick)
            {
                m_bManualLevelActivatedOnClick = true;
                m_nAusstehendeKommunikation++;
                m_nMillisekundenNachHandebenenaktivierung = 0;
                // only needed at the beginning, because the manual level activation resets after five seconds
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, ON);
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandFreigabeDerHandebene, ON);
                // Starting the timer here begins the 5 s keep-alive cycle. It must run before the
                // write result arrives, because the test-mode result handler treats a stopped
                // timer as "manual level off".
                m_Timer.Start();

            }
            else
            {
                iconEnableManualLevelImageSource = iconInactiv;

                // The dependent outputs are switched off first. Each handler returns early when the
                // manual level button is unchecked, so the button is checked again around them.
                m_ctrlButtonEnableManualLevel.IsChecked = true;
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);
                simulateButtonClick(m_ctrlButtonSchaltausgang, false);
                m_ctrlButtonEnableManualLevel.IsChecked = false;

                // The flag is cleared after the simulated clicks, so the keep-alive check already
                // stops on the next tick even though the timer is stopped just below.
                m_bManualLevelActivatedOnClick = false;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, OFF);
                m_nMillisekundenNachHandebenenaktivierung = -1;
                // With the timer stopped, the result of the OFF write in the test-mode branch of
                // the write handler disables the controls and resets the icons.
                m_Timer.Stop();
            }
        }

        /// <summary>
        /// Change the state of the ActuatorStemRetracts Button.
        /// </summary>
        protected void buttonActuatorStemRetracts_Click()
        {
            // An output can only be set while the manual level is enabled. Otherwise the toggle is
            // reverted and nothing is written.
            if (!m_ctrlButtonEnableManualLevel.IsChecked.Value)
            {
                m_ctrlButtonActuatorStemRetracts.IsChecked = false;
                return;
            }

            if (m_ctrlButtonActuatorStemRetracts.IsChecked.Value)
            {
                // Retract, extend and manual positioning exclude each other. The other two are
                // switched off, each with its own OFF write, before the ON write for this one.
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungEinfahren, ON);
                iconActuatorStemRetractsImageSource = iconArrowUP;
            }
            else
            {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungEinfahren, OFF);
                iconActuatorStemRetractsImageSource = iconInactiv;
            }
        }

        /// <summary>
        /// Change the state of the ActuatorStemExtends Button.
        /// </summary>
        protected void buttonActuatorStemExtends_Click()
        {
            if (!m_ctrlButtonEnableManualLevel.IsChecked.Value)
            {
                m_ctrlButtonActuatorStemExtends.IsChecked = false;
                return;
            }

            if (m_ctrlButtonActuatorStemExtends.IsChecked.Value)
            {
                // Same exclusion as for retract: only one stem movement mode may be on at a time.
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);
                iconActuatorStemExtendsImageSource = iconArrowDown;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusfahren, ON);
            }
            else
            {
                iconActuatorStemExtendsImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusfahren, OFF);
            }
        }

        /// <summary>
        /// Change the state of the NormalizedPositioningValue Button.
        /// </summary>
        protected void buttonNormalizedPositioningValue_Click()
        {
            if (!m_ctrlButtonEnableManualLevel.IsChecked.Value)
            {
                m_ctrlButtonNormalizedPositioningValue.IsChecked = false;
                return;
            }

            if (m_ctrlButtonNormalizedPositioningValue.IsChecked.Value)
            {
                // Same exclusion as for retract and extend: only one stem movement mode may be on
                // at a time.
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                iconNormalizedPositioningValueImageSource = iconArrowUPAndDown;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungHand, ON);
            }
            else
            {
                iconNormalizedPositioningValueImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungHand, OFF);
            }
        }

        /// <summary>
        /// Change the state of the Schaltausgang Button.
        /// </summary>
        protected void buttonSchaltausgang_Click()
        {
            if (!m_ctrlButtonEnableManualLevel.IsChecked.Value)
            {
                m_ctrlButtonSchaltausgang.IsChecked = false;
                return;
            }

            if (m_ctrlButtonSchaltausgang.IsChecked.Value)
            {
                iconSchaltausgangImageSource = iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSchaltausgang, ON);
            }
            else
            {
                iconSchaltausgangImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSchaltausgang, OFF);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// EventHandler for the Dialog load
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Arguments for the event</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            translateWindow();
            setDefaultImages();
            // All output controls stay disabled until the device confirms the manual level
            // release.
            controlAktivierung = false;

            // The adapter is given this window as its invoke object before any request is issued,
            // presumably so results are handled on the UI thread.
            m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;
            m_CommunicationAdapter.readAsyncResultEvent += new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
            m_CommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent += new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);

            m_ctrlGroupBoxTest.Visibility = Visibility.Collapsed;

            leseEinheitStellungsmeldung();
            readDeviceValues();
            readDeviceParameters();

            m_GeraetewerteTimer.Start();
        }


        /// <summary>
        /// EventHandler für das Schließen
        /// </summary>
        /// <param name="sender">Sender der das Event ausgelöst hat</param>
        /// <param name="e">Argumente des Events</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The poll timer is stopped before the check, so no new reads are started while the
            // close is being deferred.
            m_GeraetewerteTimer.Stop();
            // Closing is deferred while any request is in flight or a keep-alive write is pending.
            // The flag makes the next read, write or error result call Close again, which
            // re-enters this check.
            if (m_nAusstehendeKommunikation > 0 || m_ListAusstehendeSchreibKommandos.Contains(commandTestmodusTriggern))
            {
                m_bFensterSchliessen = true;
                e.Cancel = true;
                return;
            }
            m_Timer.Stop();

            m_nAusstehendeKommunikation++;
            // Test mode is ended synchronously on the final close so the device leaves test mode
            // before the handlers are detached below. The counter increment here is never
            // decremented because the handlers are removed.
            m_CommunicationAdapter.writeSyncWithMessageQueue(commandTestmodusTriggern, OFF);

            // Unsubscribing with new delegate instances works because delegates compare equal by
            // target and method.
            m_CommunicationAdapter.readAsyncResultEvent -= new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
            m_CommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent -= new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
            // Clearing the invoke object after the handlers are removed matches the check in the
            // error handler, which closes only while it is still set.
            m_CommunicationAdapter.invokeObject = null;
        }

        /// <summary>
        /// Eventhandler for the error result event of the communication adapter.
        /// </summary>
        /// <param name="a_Sender">a_Sender of type Object</param>
        /// <param name="a_EventArgs">a_EventArgs of type IErrorEventArg</param>
        protected void m_CommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            // On any error all bookkeeping is reset, so a pending close is no longer blocked by
            // requests that will never answer.
            m_nAusstehendeKommunikation = 0;
            m_ListAusstehendeLeseKommandos.Clear();
            m_ListAusstehendeSchreibKommandos.Clear();

            //Close Window if no messageBox is shown
            if (m_bFensterSchliessen && m_CommunicationAdapter.invokeObject != null)
            {
                this.Close();
            }

            int nIndexOfFirstNewLine = a_EventArgs.error.IndexOf("\r", 0);

            // A message is shown only for the first error after a successful exchange. The flag
            // starts true, so an error before any success is not shown, and repeated errors stay
            // silent until a read or write succeeds again.
            if (!m_bHasCommunicationProblem)
            {
                if (nIndexOfFirstNewLine == -1)
                {
                    m_MessageBoxProvider.Show(a_EventArgs.error,
                                "",
                                CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                                ProviderMessageBoxButtons.OK,
                                ProviderMessageBoxIcon.Error,
                                ProviderMessageBoxDefaultButton.Button1);
                }
                else
                {
                    string sPrimary = a_EventArgs.error.Substring(0, nIndexOfFirstNewLine);
                    // The secondary text keeps the leading "\r" because the substring starts at
                    // the separator.
                    string sSecondary = a_EventArgs.error.Substring(nIndexOfFirstNewLine, a_EventArgs.error.Length - nIndexOfFirstNewLine);

                    m_MessageBoxProvider.Show(sPrimary,
                                sSecondary,
                                CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                                ProviderMessageBoxButtons.OK,
                                ProviderMessageBoxIcon.Error,
                                ProviderMessageBoxDefaultButton.Button1);
                }
            }

            m_bHasCommunicationProblem = true;

            // The manual level is switched off, which also sends OFF for every dependent output
            // through the simulated clicks.
            simulateButtonClick(m_ctrlButtonEnableManualLevel, false);

            controlAktivierung = false;
            m_bReturnCode = false;
        }

        /// <summary>
        /// Eventhandler for the write result event of the communication adapter.
        /// </summary>
        /// <param name="a_Sender">a_Sender of type Object</param>
        /// <param name="a_EventArgs">a_EventArgs of type IWriteItemEventArg</param>
        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            m_bHasCommunicationProblem = false;
            // Every successful result decrements the counter that each request incremented. The
            // counter reaches 0 only when all requests have been answered.
            m_nAusstehendeKommunikation--;

            // The controls are enabled only after the device confirms the manual level release,
            // not when the button is clicked.
            if (a_EventArgs.item == commandFreigabeDerHandebene)
            {
                controlAktivierung = true;
                controlAktivierungNormierteStellungsmeldung = true;
                iconEnableManualLevelImageSource = iconActiv;
            }

            if (a_EventArgs.item == commandTestmodusTriggern)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandTestmodusTriggern);
                // A test-mode result that arrives while the keep-alive timer is stopped means the
                // manual level was switched off, so the UI returns to its inactive state.
                if (!m_Timer.IsEnabled)
                {
                    controlAktivierung = false;
                    controlAktivierungNormierteStellungsmeldung = false;
                    setDefaultImages();
                }
            }

            if (a_EventArgs.item == commandParameterNormierterHandStellwertInProzent)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandParameterNormierterHandStellwertInProzent);
            }

            if (a_EventArgs.item == commandAbsoluteHandMeasuredValueInVolt)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandAbsoluteHandMeasuredValueInVolt);
            }

            // The close is retried after the pending-write lists are updated, so Window_Closing
            // sees the current state.
            if (m_bFensterSchliessen)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Event handler for the read result event of the communication adapter.
        /// </summary>
        /// <param name="a_Sender">Sender of type Object</param>
        /// <param name="a_ReadEventArgs">Argument of type IReadItemEventArg</param>
        protected void m_CommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_bHasCommunicationProblem = false;
            m_nAusstehendeKommunikation--;

            // The read result handler retries the close before handling the value. A deferred
            // close is then blocked again only if requests are still outstanding.
            if (m_bFensterSchliessen)
            {
                this.Close();
            }

            if (a_ReadEventArgs.item == commandBerechneterHubAntrieb)
            {
                m_ListAusstehendeLeseKommandos.Remove(commandBerechneterHubAntrieb);

                // The sensor error codes may arrive either as the integer form or as the value
                // divided by ten. Both forms map to the same placeholder instead of being shown as
                // a travel.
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

            if (a_ReadEventArgs.item == commandParameterNormierterHandStellwertInProzent)
            {
                double fValue = 0.0;

                // An unparseable reply leaves the slider unchanged.
                if (Double.TryParse(a_ReadEventArgs.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
                {
                    // The guard is raised around the assignment, so any change notification from
                    // the slider during this write is ignored.
                    m_bDisableNominalPositionValueEventWhileWriting = true;
                    m_ctrlTextBoxNormalizedPositioningValue.Value = fValue;
                    m_bDisableNominalPositionValueEventWhileWriting = false;
                }
            }
        }


        /// <summary>
        /// Eventhandler for a general click of a button
        /// </summary>
        /// <param name="a_oSender">Sender</param>
        /// <param name="a_EventArgs">RoutedEventArgs</param>
        protected void button_Click(object a_oSender, RoutedEventArgs a_EventArgs)
        {
            onButtonsStateChange((ToggleButton)a_oSender);
        }

        /// <summary>
        /// Eventhandler for clicking the close button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void m_ctrlButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, which goes through Window_Closing and may be
            // deferred there. The value is false after any communication error.
            DialogResult = m_bReturnCode;
        }

        /// <summary>
        /// Eventhandler for the m_Timer_tick
        /// </summary>
        /// <param name="a_oSender">Sender</param>
        /// <param name="a_EventArgs">EventArgs</param>
        protected void m_Timer_Tick(object a_oSender, EventArgs a_EventArgs)
        {
            // Counts up in 500 ms steps and wraps to 0 once it reaches TRIGGER_INTERVAL (5000), so
            // it runs 500, 1000, ... 5000 and then starts again. The keep-alive check and the
            // nominal value write both depend on this value.
            m_nMilliseconds += TIMER_DURATION;
            // Stays at -1 while the manual level is off, and only counts from 0 after activation.
            if(m_nMillisekundenNachHandebenenaktivierung >= 0)
                m_nMillisekundenNachHandebenenaktivierung += TIMER_DURATION;

            checkTriggerCommand();
            // Because m_nMilliseconds only takes multiples of 500, this is true on every second
            // tick (1000, 2000, ... 5000). A slider change is therefore written at most once per
            // second.
            if (m_nMilliseconds % GERAETEWERTE_TIMER_DURATION == 0)
            {
                communicateNominalPositionValueChange();
            }

            // The reset comes after checkTriggerCommand, so the tick that reaches 5000 still sends
            // the keep-alive. Resetting first would mean the trigger is never sent.
            if (m_nMilliseconds >= TRIGGER_INTERVAL)
                m_nMilliseconds = 0;
        }

        /// <summary>
        /// Eventhandler for the m_GeraetewerteTimer tick
        /// </summary>
        /// <param name="sender">The sender of the function call.</param>
        /// <param name="e">Arguments for the event</param>
        protected void m_GeraetewerteTimer_Tick(object sender, EventArgs e)
        {
            readDeviceValues();
        }

        /// <summary>
        /// Handler for a new value of the slider
        /// </summary>
        /// <param name="sender">The sender of the function call.</param>
        /// <param name="e">Arguments for the event</param>
        protected void m_ctrlNumericSliderNormalizedPositioningValue_valueChangedEvent(object sender, EventArgs e)
        {
            // Only valid slider input marks a change. Invalid input is never written to the
            // device.
            if (m_ctrlTextBoxNormalizedPositioningValue.hasValidValue)
            {
                m_bNominalPositionValueEventValueChanged = true;
            }
        }

        /// <summary>
        /// ContextMenu the TextBox.
        /// </summary>
        /// <param name="sender">The sender of the function call.</param>
        /// <param name="e">Arguments for the event</param>
        protected void m_ctrlTextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Both the editable slider and the read-only travel box suppress their context menus.
            // An empty ContextMenu is assigned in the constructor so IsOpen can be set here.
            e.Handled = true;
            ((TextBox)sender).ContextMenu.IsOpen = false;
        }
        #endregion
    }
    #endregion
}
