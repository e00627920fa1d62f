/*
 * Edits a time program shown as a bit field. init decodes a hex string through CTimeProgram into
 * one item per decoded entry, and hexEncodedString reads or replaces the item states as hex. After
 * each load and before each state change, validateBitFieldItemStates turns the states into period
 * strings, shows up to three of them in the labels, and sets isTimePeriodFailure when there are
 * more. A 24-hour scale for m_ctrlScaleControl is built in the constructor and again whenever
 * scaleLineHourFactor changes.
 */
using IXRIRIO.CommonWPFControls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.TrovisE71Functions;

public partial class CTimeProgramControl : UserControl
{
    public static readonly DependencyProperty isTimePeriodFailureProperty = DependencyProperty.Register("IsTimePeriodFailure", (global::System.Type)typeof(bool), (global::System.Type)typeof(CTimeProgramControl), (PropertyMetadata)new FrameworkPropertyMetadata((object)false));
    public static readonly DependencyProperty areOnlyThreeTimePeriodsAllowedProperty = DependencyProperty.Register("areOnlyThreeTimePeriodsAllowed", (global::System.Type)typeof(bool), (global::System.Type)typeof(CTimeProgramControl), (PropertyMetadata)new FrameworkPropertyMetadata((object)false));
    public static readonly DependencyProperty period1NameProperty = DependencyProperty.Register("period1Name", (global::System.Type)typeof(string), (global::System.Type)typeof(CTimeProgramControl), (PropertyMetadata)new FrameworkPropertyMetadata((PropertyChangedCallback)null));
    public static readonly DependencyProperty period2NameProperty = DependencyProperty.Register("period2Name", (global::System.Type)typeof(string), (global::System.Type)typeof(CTimeProgramControl), (PropertyMetadata)new FrameworkPropertyMetadata((PropertyChangedCallback)null));
    public static readonly DependencyProperty period3NameProperty = DependencyProperty.Register("period3Name", (global::System.Type)typeof(string), (global::System.Type)typeof(CTimeProgramControl), (PropertyMetadata)new FrameworkPropertyMetadata((PropertyChangedCallback)null));
    /// <summary>
    /// Only this property has a change callback; the other properties here have none.
    /// </summary>
    public static readonly DependencyProperty scaleLineHourFactorProperty = DependencyProperty.Register("scaleLineHourFactor", (global::System.Type)typeof(int), (global::System.Type)typeof(CTimeProgramControl), (PropertyMetadata)new FrameworkPropertyMetadata((object)1, new PropertyChangedCallback(onScaleLineHourFactorChanged)));
    public static readonly DependencyProperty weekDayNameStringProperty = DependencyProperty.Register("weekDayNameString", (global::System.Type)typeof(string), (global::System.Type)typeof(CTimeProgramControl), (PropertyMetadata)new FrameworkPropertyMetadata((PropertyChangedCallback)null));

    internal bool areOnlyThreeTimePeriodsAllowed
    {
        get => (bool)GetValue(CTimeProgramControl.areOnlyThreeTimePeriodsAllowedProperty);
        set => SetValue(CTimeProgramControl.areOnlyThreeTimePeriodsAllowedProperty, (object)value);
    }

    /// <summary>
    /// The getter encodes the current states. The setter rejects null or empty text with
    /// ArgumentNullException, replaces the states and refreshes the labels, whatever validation
    /// returns.
    /// </summary>
    internal string hexEncodedString
    {
        get => CTimeProgram.convertBoolListToHexString(m_ctrlBitFieldControl.bitFieldItemStates);
        set
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException("The hex string may not be null or empty!");
            m_ctrlBitFieldControl.bitFieldItemStates = CTimeProgram.convertHexStringToBoolList(value);
            validateBitFieldItemStates(m_ctrlBitFieldControl.bitFieldItemStates);
        }
    }

    internal bool isTimePeriodFailure
    {
        get => (bool)GetValue(CTimeProgramControl.isTimePeriodFailureProperty);
        set => SetValue(CTimeProgramControl.isTimePeriodFailureProperty, (object)value);
    }

    /// <summary>
    /// These two texts are static, so all instances share them. They go into the first period label
    /// and are null until set.
    /// </summary>
    internal static string markedTimePeriodCountExceededText { get; set; }

    internal static string noMarkedTimePeriodText { get; set; }

    internal string period1Name
    {
        get => (string)GetValue(CTimeProgramControl.period1NameProperty);
        set => SetValue(CTimeProgramControl.period1NameProperty, (object)value);
    }

    internal string period2Name
    {
        get => (string)GetValue(CTimeProgramControl.period2NameProperty);
        set => SetValue(CTimeProgramControl.period2NameProperty, (object)value);
    }

    internal string period3Name
    {
        get => (string)GetValue(CTimeProgramControl.period3NameProperty);
        set => SetValue(CTimeProgramControl.period3NameProperty, (object)value);
    }

    internal int scaleLineHourFactor
    {
        get => (int)GetValue(CTimeProgramControl.scaleLineHourFactorProperty);
        set => SetValue(CTimeProgramControl.scaleLineHourFactorProperty, (object)value);
    }

    internal string weekDayNameString
    {
        get => (string)GetValue(CTimeProgramControl.weekDayNameStringProperty);
        set => SetValue(CTimeProgramControl.weekDayNameStringProperty, (object)value);
    }

    public CTimeProgramControl()
    {
        InitializeComponent();
        // The scale is filled before validation. Validation here sees whatever states the bit
        // field starts with, and null or empty states leave the labels untouched.
        initScaleValues();
        validateBitFieldItemStates(m_ctrlBitFieldControl.bitFieldItemStates);
    }

    private void CBitFieldControl_BeforeBitFieldItemStateChange(
        object a_sender,
        CBeforeBitFieldItemStateChangeEventArgs a_beforeBitFieldItemStateChangeEventArgs)
    {
        // Validation runs on the proposed states, so the labels and isTimePeriodFailure already
        // show them when this returns. The event is marked handled only when validation fails:
        // null or empty proposed states, or more than three periods while
        // areOnlyThreeTimePeriodsAllowed is true.
        if (validateBitFieldItemStates(a_beforeBitFieldItemStateChangeEventArgs.newBitFieldItemStates))
            return;
        ((RoutedEventArgs)a_beforeBitFieldItemStateChangeEventArgs).Handled = true;
    }

    private void m_ctrlCheckBox_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
    {
        CheckBox checkBox = (CheckBox)a_sender;
        // An indeterminate check box (null) counts as unchecked and removes the bit field from tab
        // navigation.
        m_ctrlBitFieldControl.IsTabStop = checkBox.IsChecked.GetValueOrDefault();
    }

    private static void onScaleLineHourFactorChanged(
        DependencyObject a_dependencyObject,
        DependencyPropertyChangedEventArgs a_dependencyPropertyChangedEventArgs)
    {
        CTimeProgramControl timeProgramControl = (CTimeProgramControl)a_dependencyObject;
        // The scale's properties do not trigger a redraw, so InvalidateVisual follows the rebuild
        // of its items.
        timeProgramControl.initScaleValues();
        ((UIElement)timeProgramControl.m_ctrlScaleControl).InvalidateVisual();
    }

    public void init(string a_strHexEncodedString)
    {
        if (string.IsNullOrEmpty(a_strHexEncodedString))
            throw new ArgumentNullException("The hex string may not be null or empty!");
        m_ctrlBitFieldControl.bitFieldItems.Clear();
        IList<bool?> boolList = CTimeProgram.convertHexStringToBoolList(a_strHexEncodedString);
        // Each decoded entry becomes one item. Every fourth item (index 3, 7, 11, ...) gets a
        // right margin of 3 instead of 1, grouping items in fours. Its tooltip is the span from
        // index to index + 1, as formatted by CTimeProgram.createTimePeriodString.
        for (int index = 0; index < boolList.Count; ++index)
            m_ctrlBitFieldControl.bitFieldItems.Add(new CBitFieldItem()
            {
                isSet = boolList[index],
                margin = index % 4 == 3
                    ? new Thickness(0.0, 0.0, 3.0, 0.0)
                    : new Thickness(0.0, 0.0, 1.0, 0.0),
                toolTipText = CTimeProgram.createTimePeriodString(index, index + 1)
            });
        validateBitFieldItemStates(m_ctrlBitFieldControl.bitFieldItemStates);
    }

    public void validate()
    {
        validateBitFieldItemStates(m_ctrlBitFieldControl.bitFieldItemStates);
    }

    private void initScaleValues()
    {
        m_ctrlScaleControl.scaleValuesList = (IList<CScaleItem>)new List<CScaleItem>(24);
        // One label per hour, "0" through "23", which CScaleControl places scaleLineDistance
        // apart; each call replaces the list instead of clearing it.
        for (int index = 0; index < 24; ++index)
            m_ctrlScaleControl.scaleValuesList.Add(new CScaleItem()
            {
                lineHeight = 0.0,
                value = index.ToString()
            });
    }

    private bool validateBitFieldItemStates(IList<bool?> a_bitFieldStates)
    {
        // Null or empty input returns false before any label is touched, so the previous labels
        // and isTimePeriodFailure remain.
        if (a_bitFieldStates == null || a_bitFieldStates.Count < 1)
            return false;
        // The number of display strings CTimeProgram returns picks the case. With 0,
        // noMarkedTimePeriodText is shown. With 1 to 3, the labels are filled in order and the
        // rest blanked, e.g. two strings fill labels 1 and 2 and clear label 3.
        IList<string> boolListToDisplayStringList = CTimeProgram.convertBoolListToDisplayStringList(a_bitFieldStates);
        switch (boolListToDisplayStringList.Count)
        {
            case 0:
                m_ctrlPeriod1Label.Content = (object)CTimeProgramControl.noMarkedTimePeriodText;
                m_ctrlPeriod2Label.Content = (object)string.Empty;
                m_ctrlPeriod3Label.Content = (object)string.Empty;
                isTimePeriodFailure = false;
                break;
            case 1:
            case 2:
            case 3:
                m_ctrlPeriod1Label.Content = boolListToDisplayStringList.Count > 0
                    ? (object)boolListToDisplayStringList[0]
                    : (object)string.Empty;
                m_ctrlPeriod2Label.Content = boolListToDisplayStringList.Count > 1
                    ? (object)boolListToDisplayStringList[1]
                    : (object)string.Empty;
                m_ctrlPeriod3Label.Content = boolListToDisplayStringList.Count > 2
                    ? (object)boolListToDisplayStringList[2]
                    : (object)string.Empty;
                isTimePeriodFailure = false;
                break;
            // With four or more strings, the exceeded text is shown and isTimePeriodFailure is set
            // either way. The method still returns true unless areOnlyThreeTimePeriodsAllowed is
            // true.
            default:
                m_ctrlPeriod1Label.Content =
                    (object)CTimeProgramControl.markedTimePeriodCountExceededText;
                m_ctrlPeriod2Label.Content = (object)string.Empty;
                m_ctrlPeriod3Label.Content = (object)string.Empty;
                isTimePeriodFailure = true;
                return !areOnlyThreeTimePeriodsAllowed;
        }

        return true;
    }
}
