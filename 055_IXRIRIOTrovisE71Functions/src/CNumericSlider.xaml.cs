/*
 * A WPF user control that keeps a numeric Value and a slider position (sliderValue) in step, with
 * a text box for typed entry. Value binds two-way by default and is coerced into the range Minimum
 * to Maximum. The change callbacks of Value and sliderValue copy into each other and raise
 * valueChangedEvent. decimalPlaces and minStepSize together yield realMinStepSize, which the
 * Loaded handler uses to snap Value. decimalPlaces is also handed to the number format converter
 * that renders the text. hasValidValue follows validation errors raised inside the control and
 * announces each change through hasValidValueChangedEvent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using IXRIRIO.CommonWPFControls;
using System.Windows.Controls.Primitives;
using System.Globalization;

namespace IXRIRIO.TrovisE71Functions
{
    [ContentProperty("Value")]
    public partial class CNumericSlider : UserControl
    {
        /// <summary>
        /// Its change callback pushes the count into the text formatter and recomputes
        /// realMinStepSize. The default of 0 gives a step of 1 while minStepSize is unset.
        /// </summary>
        public static readonly DependencyProperty decimalPlacesProperty = DependencyProperty.Register("decimalPlaces", typeof(int), typeof(CNumericSlider), new FrameworkPropertyMetadata(0, onDecimalPlacesChanged));
        public int decimalPlaces
        {
            get
            {
                return (int)GetValue(decimalPlacesProperty);
            }
            set
            {
                SetValue(decimalPlacesProperty, value);
            }
        }

        /// <summary>
        /// Registered read-only, so only this control can set it, through the private setter. Its
        /// change callback raises hasValidValueChangedEvent.
        /// </summary>
        private static readonly DependencyPropertyKey hasValidValuePropertyKey = DependencyProperty.RegisterReadOnly("hasValidValue", typeof(bool), typeof(CNumericSlider), new FrameworkPropertyMetadata(true, onHasValidValueChanged));
        public static readonly DependencyProperty hasValidValueProperty = hasValidValuePropertyKey.DependencyProperty;
        public bool hasValidValue
        {
            get
            {
                return (bool)GetValue(hasValidValueProperty);
            }
            private set
            {
                SetValue(hasValidValuePropertyKey, value);
            }
        }
        public event EventHandler hasValidValueChangedEvent;

        /// <summary>
        /// Changing either limit runs onRangeChanged, which updates slider visibility and
        /// LargeChange and re-coerces Value.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(CNumericSlider), new FrameworkPropertyMetadata(100.0, onRangeChanged));
        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(CNumericSlider), new FrameworkPropertyMetadata(0.0, onRangeChanged));
        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// The NaN default means no explicit step is set, and realMinStepSize then falls back to 10
        /// to the power of minus decimalPlaces.
        /// </summary>
        public static readonly DependencyProperty minStepSizePropoperty = DependencyProperty.Register("minStepSize", typeof(double), typeof(CNumericSlider), new FrameworkPropertyMetadata(Double.NaN, onMinStepSizeChanged));
        public double minStepSize
        {
            get
            {
                return (double)GetValue(minStepSizePropoperty);
            }
            set
            {
                SetValue(minStepSizePropoperty, value);
            }
        }

        /// <summary>
        /// The effective step used when snapping Value on load; it is set only by
        /// updateRealMinStepSize.
        /// </summary>
        private static readonly DependencyPropertyKey realMinStepSizeProperty = DependencyProperty.RegisterReadOnly("realMinStepSize", typeof(double), typeof(CNumericSlider), new FrameworkPropertyMetadata(0.0));
        public double realMinStepSize {
            get
            {
                return (double)GetValue(realMinStepSizeProperty.DependencyProperty);
            }
            private set
            {
                SetValue(realMinStepSizeProperty, value);
            }
        }

        /// <summary>
        /// The slider-side mirror of Value. It is not coerced itself, but writing it into Value
        /// passes through coerceValue, and onValueChanged then writes the clamped result back.
        /// </summary>
        public static readonly DependencyProperty sliderValueProperty = DependencyProperty.Register("sliderValue", typeof(double), typeof(CNumericSlider), new FrameworkPropertyMetadata(0.0, onSliderValueChanged));
        public double sliderValue
        {
            get
            {
                return (double)GetValue(sliderValueProperty);
            }
            set
            {
                SetValue(sliderValueProperty, value);
            }
        }

        public static readonly DependencyProperty sliderVisibilityProperty = DependencyProperty.Register("sliderVisibility", typeof(Visibility), typeof(CNumericSlider), new FrameworkPropertyMetadata(Visibility.Visible));
        public Visibility sliderVisibility
        {
            get
            {
                return (Visibility)GetValue(sliderVisibilityProperty);
            }
            set
            {
                SetValue(sliderVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Binds two-way by default, so an outer binding follows both typing and dragging. Every
        /// assignment passes through coerceValue.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(CNumericSlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onValueChanged, coerceValue));
        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }
        public event EventHandler valueChangedEvent;


        /// <summary>
        /// Maximum is applied before Minimum, so if Minimum exceeds Maximum the result is Minimum.
        /// Example: with Minimum 10 and Maximum 5, a value of 7 clamps to 5 and then rises to 10.
        /// </summary>
        private static object coerceValue(DependencyObject a_sender, object a_value) {
            CNumericSlider numericSlider = (CNumericSlider)a_sender;
            double value = (double)a_value;

            if (value > numericSlider.Maximum) {
                value = numericSlider.Maximum;
            }

            if (value < numericSlider.Minimum) {
                value = numericSlider.Minimum;
            }

            return value;
        }

        CFormatNumberConverter m_numberFormatConverter = new CFormatNumberConverter();

        public CNumericSlider()
        {
            InitializeComponent();
            // Sets realMinStepSize right away. Otherwise it keeps its registered default of 0 if
            // neither decimalPlaces nor minStepSize ever changes, and the Loaded rounding divides
            // by it.
            updateRealMinStepSize();
        }

        private void onErrorEvent(object sender, RoutedEventArgs a_routedEventArgs) {
            ValidationErrorEventArgs validationErrorEventArgs = a_routedEventArgs as ValidationErrorEventArgs;
            // An added validation error clears hasValidValue, and a removed one sets it again.
            hasValidValue = validationErrorEventArgs.Action != ValidationErrorEventAction.Added;
        }

        protected static void onRangeChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_eventArgs) {
            CNumericSlider numericSlider = (CNumericSlider)a_dependencyObject;

            if(Double.IsInfinity(numericSlider.Maximum) || Double.IsInfinity(numericSlider.Minimum) ) {
                throw new ArgumentOutOfRangeException("Ranges are not allowed to be infinite. Use double.MinValue/MaxValue instead.");
            }

            // Either limit at a double extreme hides the slider. LargeChange is then left
            // as it was, since Maximum minus Minimum would overflow to infinity.
            if(numericSlider.Maximum == Double.MaxValue || numericSlider.Minimum == Double.MinValue) { 
                numericSlider.sliderVisibility = Visibility.Hidden;
            } else {
                numericSlider.sliderVisibility = Visibility.Visible;
                numericSlider.updateLargeStep();
            }
            
            // Re-clamps the current Value to the new limits. Example: Value 80 becomes 50 when
            // Maximum is lowered to 50.
            a_dependencyObject.CoerceValue(ValueProperty);
        }

        protected static void onValueChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_eventArgs) {
            CNumericSlider numericSlider = (CNumericSlider)a_dependencyObject;

            // Setting sliderValue here runs onSliderValueChanged, which finds both values equal
            // and only raises valueChangedEvent. Listeners therefore hear the event from both
            // callbacks for one Value change.
            if (numericSlider.Value != numericSlider.sliderValue) {
                numericSlider.sliderValue = numericSlider.Value;
            }

            numericSlider.valueChangedEvent?.Invoke(numericSlider, EventArgs.Empty);
        }

        private static void onSliderValueChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_eventArgs) {
            CNumericSlider numericSlider = (CNumericSlider)a_dependencyObject;

            double value = (double)a_eventArgs.NewValue;

            // Writing Value here runs coercion and onValueChanged, which copies any clamped result
            // back into sliderValue.
            if (numericSlider.sliderValue != numericSlider.Value) {
                numericSlider.Value = numericSlider.sliderValue;
            }

            numericSlider.valueChangedEvent?.Invoke(numericSlider, EventArgs.Empty);
        }
        
        /// <summary>
        /// Marks the event handled and closes any open menu, so the slider shows no context menu.
        /// </summary>
        private void m_ctrlSlider_ContextMenuOpening(object sender, ContextMenuEventArgs a_eventArgs) {
            a_eventArgs.Handled = true;
            Slider slider = (Slider)sender;

            if(slider.ContextMenu != null) {
                slider.ContextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Set by selectAll so that the next text change selects the whole text again; it is
        /// cleared after one use.
        /// </summary>
        bool m_bSelectAll = false;
        private void m_ctrlTextBox_TextChanged(object sender, TextChangedEventArgs a_eventArgs) {
            if (m_bSelectAll) {
                m_ctrlTextBox.SelectAll();
                m_bSelectAll = false;
            }
        }
        
        protected static void onDecimalPlacesChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_eventArgs) {
            CNumericSlider numericSlider = (CNumericSlider)a_dependencyObject;
            numericSlider.m_numberFormatConverter.decimalPlaces = (int)a_eventArgs.NewValue;
            numericSlider.updateRealMinStepSize();
        }
          
        protected static void onMinStepSizeChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_eventArgs) {
            CNumericSlider numericSlider = (CNumericSlider)a_dependencyObject;
            numericSlider.updateRealMinStepSize();
        }
        
        protected static void onHasValidValueChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_eventArgs) {
            CNumericSlider numericSlider = (CNumericSlider)a_dependencyObject;
            numericSlider.onHasValidValueChanged();
        }

        /// <summary>
        /// Suppresses the context menu for the repeat buttons in the same way.
        /// </summary>
        private void RepeatButton_ContextMenuOpening(object a_sender, System.Windows.Controls.ContextMenuEventArgs a_eventArgs) {
            a_eventArgs.Handled = true;
            RepeatButton repeatButton = (RepeatButton)a_sender;

            if (repeatButton.ContextMenu != null) {
                repeatButton.ContextMenu.IsOpen = false;
            }
        }
        
        /// <summary>
        /// One disallowed character rejects the whole input chunk. For example, "1a" is dropped
        /// entirely, not just the letter.
        /// </summary>
        private void TextBox_PreviewTextInput(object a_sender, TextCompositionEventArgs a_eventArgs) {
            if (!a_eventArgs.Handled) {
                String input = a_eventArgs.Text;
                foreach (char Char in input) {
                    if (!isAllowedChar(Char)) {
                        a_eventArgs.Handled = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Blocks the Space key at the key stage, separately from the character filter.
        /// </summary>
        private void TextBox_PreviewKeyDown(object a_sender, KeyEventArgs a_eventArgs) {
            if (a_eventArgs.Key == Key.Space) {
                a_eventArgs.Handled = true;
            }
        }
        
        private void UserControl_Loaded(object a_sender, RoutedEventArgs a_eventArgs) {
            // Resets validity on each load before the range checks below.
            hasValidValue = true;

            // Snaps Value to a multiple of realMinStepSize, then rounds to decimalPlaces digits to
            // trim binary fraction errors. Example: with step 0.5, decimalPlaces 1 and Value 2.3,
            // 2.3 × 2 = 4.6 rounds to 5, and 5 × 0.5 = 2.5. The assignment is then coerced into
            // range.
            this.Value = Math.Round(Math.Round(this.Value * (1 / this.realMinStepSize)) * this.realMinStepSize, this.decimalPlaces);

            string displayText = m_numberFormatConverter.Convert(this.Value, null, null, CultureInfo.CurrentCulture).ToString(); 

            // Assigning identical text raises no TextChanged, so a pending select-all flag is
            // cleared here instead of firing on some later edit.
            if (displayText == m_ctrlTextBox.Text) {
                m_bSelectAll = false;
            }

            m_ctrlTextBox.Text = displayText;

            if (this.Value > this.Maximum) {
                hasValidValue = false;
            }

            if (this.Value < this.Minimum) {
                hasValidValue = false;
            }

            // Listens for validation errors only while loaded. Unloaded removes the handler again;
            // the new delegate matches because delegates compare by target and method.
            AddHandler(Validation.ErrorEvent, new RoutedEventHandler(onErrorEvent));
        }
        
        private void UserControl_Unloaded(object a_sender, RoutedEventArgs a_eventArgs) {
            RemoveHandler(Validation.ErrorEvent, new RoutedEventHandler(onErrorEvent));
        }

        /// <summary>
        /// Accepts Unicode decimal digits and the two sign characters. A decimal separator,
        /// exponent letter or space is rejected.
        /// </summary>
        private bool isAllowedChar(char a_char) {
            if (Char.IsDigit(a_char)) {
                return true;
            }
            if (a_char == '+') {
                return true;
            }
            if (a_char == '-') {
                return true;
            }

            return false;
        }

        private void onHasValidValueChanged() {
            this.hasValidValueChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Focuses and selects now, and flags the next TextChanged so the selection survives a text
        /// update that follows.
        /// </summary>
        public void selectAll() {
            this.m_ctrlTextBox.Focus();
            this.m_ctrlTextBox.SelectAll();
            m_bSelectAll = true;
        }

        private void updateLargeStep() {
            double largeChange = this.Maximum - this.Minimum;
            if (largeChange < 0) {
                largeChange = -largeChange;
            }
            // A range of 0 to 100 gives a LargeChange of 20. Taking the absolute value keeps it
            // positive when Minimum exceeds Maximum.
            this.m_ctrlSlider.LargeChange = largeChange / 5;
        }
        
        private void updateRealMinStepSize() {
            double minStepSize = (double)GetValue(minStepSizePropoperty);
            // When minStepSize is unset (NaN), the step falls back to 10 to the power of minus
            // decimalPlaces; for example, decimalPlaces 2 gives 0.01.
            if (Double.IsNaN(minStepSize)) {
                minStepSize = Math.Pow(10, -decimalPlaces);
            }

            realMinStepSize = minStepSize;
        }
    }
}
