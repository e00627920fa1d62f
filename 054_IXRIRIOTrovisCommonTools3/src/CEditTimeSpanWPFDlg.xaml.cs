/*
 * Code-behind for a WPF dialog that edits a time span through days, hours, minutes and seconds
 * sliders and reports whether the value lies between a minimum and a maximum. The edited value and
 * both limits are dependency properties, and the constructor makes the dialog its own DataContext
 * so the markup binds straight to them. Any value or validity change on one of the four sliders
 * runs updateErrorText, which turns slider validity and the range check into one localized message
 * in errorText and a matching isRangeValid flag. Both limits default to a zero span, so a caller
 * has to set them before a nonzero time can pass the range check.
 */
using System;
using System.Windows;

namespace IXRIRIO.TrovisCommonTools3
{
    /// <summary>
    /// Dialog to edit a timespan
    /// </summary>
    public partial class CEditTimeSpanWPFDlg
    {
        #region Dependency Properties

            /// <summary>
            /// Holds the edited span; the one CTimeSpan given as metadata default is used by every
            /// dialog that never assigns its own.
            /// </summary>
            public static DependencyProperty timeProperty = DependencyProperty.Register("time",
                typeof(CTimeSpan), typeof(CEditTimeSpanWPFDlg),
                new FrameworkPropertyMetadata(new CTimeSpan()));

            /// <summary>
            /// Lower bound, compared by whole seconds in updateErrorText; its zero default means no
            /// time is ever too low.
            /// </summary>
            public static DependencyProperty minTimeProperty = DependencyProperty.Register("minTime",
                typeof(CTimeSpan), typeof(CEditTimeSpanWPFDlg),
                new FrameworkPropertyMetadata(new CTimeSpan()));

            /// <summary>
            /// Upper bound, compared by whole seconds; with its zero default any positive time,
            /// e.g. 30 s, gets the too-high message until a real maximum is set.
            /// </summary>
            public static DependencyProperty maxTimeProperty = DependencyProperty.Register("maxTime",
                typeof(CTimeSpan), typeof(CEditTimeSpanWPFDlg),
                new FrameworkPropertyMetadata(new CTimeSpan()));

            /// <summary>
            /// Availability flags for the four units; all four start false and are only stored here
            /// for bindings.
            /// </summary>
            public static DependencyProperty isDaysAvailableProperty = DependencyProperty.Register("isDaysAvailable",
                typeof(bool), typeof(CEditTimeSpanWPFDlg),
                new FrameworkPropertyMetadata(false));

            public static DependencyProperty isHoursAvailableProperty = DependencyProperty.Register("isHoursAvailable",
                typeof(bool), typeof(CEditTimeSpanWPFDlg),
                new FrameworkPropertyMetadata(false));

            public static DependencyProperty isMinutesAvailableProperty = DependencyProperty.Register("isMinutesAvailable",
                typeof(bool), typeof(CEditTimeSpanWPFDlg),
                new FrameworkPropertyMetadata(false));

            public static DependencyProperty isSecondsAvailableProperty = DependencyProperty.Register("isSecondsAvailable",
                typeof(bool), typeof(CEditTimeSpanWPFDlg),
                new FrameworkPropertyMetadata(false));

            /// <summary>
            /// Starts true and is then rewritten by updateErrorText to be true exactly when
            /// errorText is empty.
            /// </summary>
            public static DependencyProperty isRangeValidProperty = DependencyProperty.Register("isRangeValid",
                typeof(bool), typeof(CEditTimeSpanWPFDlg),
                new FrameworkPropertyMetadata(true));

            /// <summary>
            /// Empty by default; updateErrorText replaces it with the last applicable localized
            /// message or an empty string.
            /// </summary>
            public static DependencyProperty errorTextProperty = DependencyProperty.Register("errorText",
                typeof(string), typeof(CEditTimeSpanWPFDlg),
                new FrameworkPropertyMetadata(""));


            /// <summary>
            /// Wrapper over timeProperty; reads and writes go through GetValue and SetValue, so
            /// bindings and code see the same stored value.
            /// </summary>
            public CTimeSpan time
            {
                get
                {
                    return (CTimeSpan)GetValue(timeProperty);
                }
                set
                {
                    SetValue(timeProperty, value);
                }
            }
            
            public CTimeSpan minTime
            {
                get
                {
                    return (CTimeSpan)GetValue(minTimeProperty);
                }
                set
                {
                    SetValue(minTimeProperty, value);
                }
            }

            public CTimeSpan maxTime
            {
                get
                {
                    return (CTimeSpan)GetValue(maxTimeProperty);
                }
                set
                {
                    SetValue(maxTimeProperty, value);
                }
            }

            public bool isDaysAvailable
            {
                get
                {
                    return (bool)GetValue(isDaysAvailableProperty);
                }
                set
                {
                    SetValue(isDaysAvailableProperty, value);
                }
            }

            public bool isHoursAvailable
            {
                get
                {
                    return (bool)GetValue(isHoursAvailableProperty);
                }
                set
                {
                    SetValue(isHoursAvailableProperty, value);
                }
            }

            public bool isMinutesAvailable
            {
                get
                {
                    return (bool)GetValue(isMinutesAvailableProperty);
                }
                set
                {
                    SetValue(isMinutesAvailableProperty, value);
                }
            }

            public bool isSecondsAvailable
            {
                get
                {
                    return (bool)GetValue(isSecondsAvailableProperty);
                }
                set
                {
                    SetValue(isSecondsAvailableProperty, value);
                }
            }
            
            public bool isRangeValid
            {
                get
                {
                    return (bool)GetValue(isRangeValidProperty);
                }
                set
                {
                    SetValue(isRangeValidProperty, value);
                }
            }

            public string errorText
            {
                get
                {
                    return (string)GetValue(errorTextProperty);
                }
                set
                {
                    SetValue(errorTextProperty, value);
                }
            }

            #endregion
        

        
        /// <summary>
        /// Private method forupdate the error text
        /// </summary>
        private void updateErrorText()
        {
            // Each later check overwrites text, so the last failing check wins: slider validity
            // first, then too high, then too low.
            string text = "";
            
            // All four slider checks produce the same generic invalid-range message, so the text
            // does not say which unit is bad.
            if (!m_ctrlDaysNumericSlider.hasValidValue)
            {
                text = CStaticLanguage.rm.getString("strInvalidRange");
            }
            if (!m_ctrlHoursNumericSlider.hasValidValue)
            {
                text = CStaticLanguage.rm.getString("strInvalidRange");
            }
            if (!m_ctrlMinutesNumericSlider.hasValidValue)
            {
                text = CStaticLanguage.rm.getString("strInvalidRange");
            }
            if (!m_ctrlSecondsNumericSlider.hasValidValue)
            {
                text = CStaticLanguage.rm.getString("strInvalidRange");
            }

            // Compares whole seconds; e.g. time 90 s against maxTime 60 s gives the too-high
            // message with $MAX_TIME$ replaced by the maximum's text, 00:01:00.
            if (time.totalSeconds > maxTime.totalSeconds)
            {
                text = CStaticLanguage.rm.getString("strTimeSpanTooHigh").Replace("$MAX_TIME$", maxTime.ToString());
            }

            // Checked last, so if minTime is above maxTime and time falls between them, the
            // too-low message is the one shown.
            if (time.totalSeconds < minTime.totalSeconds)
            {
                text = CStaticLanguage.rm.getString("strTimeSpanTooLow").Replace("$MIN_TIME$", minTime.ToString());
            }

            errorText = text;
            // The flag depends only on the message being empty, which keeps it and the shown text
            // in step.
            isRangeValid = (text == "");
        }

        // Event handler for controls
        private void m_ctrlDaysNumericSlider_valueChangedEvent(object sender, EventArgs e)
        {
            // Value changes and validity changes of all four sliders run this same recompute.
            updateErrorText();
        }

        private void m_ctrlHoursNumericSlider_valueChangedEvent(object sender, EventArgs e)
        {
            updateErrorText();
        }

        private void m_ctrlMinutesNumericSlider_valueChangedEvent(object sender, EventArgs e)
        {
            updateErrorText();
        }

        private void m_ctrlSecondsNumericSlider_valueChangedEvent(object sender, EventArgs e)
        {
            updateErrorText();
        }

        private void m_ctrlDaysNumericSlider_hasValidValueChangedEvent(object sender, EventArgs e)
        {
            updateErrorText();
        }

        private void m_ctrlHoursNumericSlider_hasValidValueChangedEvent(object sender, EventArgs e)
        {
            updateErrorText();
        }

        private void m_ctrlMinutesNumericSlider_hasValidValueChangedEvent(object sender, EventArgs e)
        {
            updateErrorText();
        }

        private void m_ctrlSecondsNumericSlider_hasValidValueChangedEvent(object sender, EventArgs e)
        {
            updateErrorText();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CEditTimeSpanWPFDlg() {
            // Must run first: it creates the named sliders and text blocks that the following
            // lines use.
            this.InitializeComponent();

            // Takes the icon from the application's main window, so the dialog must be created
            // while Application.Current and its MainWindow exist, or this line throws.
            Icon = System.Windows.Application.Current.MainWindow.Icon;

            // Title and the four unit labels are looked up by key in the shared language resource
            // manager.
            Title = CStaticLanguage.rm.getString("CEditTimeSpanDlg");

            m_ctrlDaysTextBlock.Text = CStaticLanguage.rm.getString("m_ctrlDaysLabel");
            m_ctrlHoursTextBlock.Text = CStaticLanguage.rm.getString("m_ctrlHoursLabel");
            m_ctrlMinutesTextBlock.Text = CStaticLanguage.rm.getString("m_ctrlMinutesLabel");
            m_ctrlSecondsTextBlock.Text = CStaticLanguage.rm.getString("m_ctrlSecondsLabel");
            
            // Makes the dialog's own dependency properties the binding source for the markup.
            this.DataContext = this;

            // Lifts the days slider's upper limit to double.MaxValue so the day count has no
            // practical cap.
            m_ctrlDaysNumericSlider.Maximum = double.MaxValue;
        }
    }
}
