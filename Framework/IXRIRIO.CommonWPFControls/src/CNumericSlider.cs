using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// A number entered in a text box or chosen with a slider, kept within Minimum and Maximum and
  /// shown with decimalPlaces decimals. The slider moves in steps of minStepSize and is hidden
  /// when the range is unbounded. hasValidValue tells whether the text box holds a number within
  /// the range.
  /// </summary>
  public class CNumericSlider : UserControl {
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(CNumericSlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onValueChanged, coerceValue));
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(CNumericSlider), new FrameworkPropertyMetadata(0.0, onRangeChanged));
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(CNumericSlider), new FrameworkPropertyMetadata(100.0, onRangeChanged));

    private const double MAX_SLIDER_RANGE = 1e9;

    private readonly TextBox m_ctrlTextBox;
    private readonly Slider m_ctrlSlider;
    private int m_nDecimalPlaces;
    private double m_fMinStepSize;
    private bool m_bUpdating;

    public CNumericSlider() {
      DockPanel panel = new DockPanel();
      m_ctrlTextBox = new TextBox() { MinWidth = 80, VerticalContentAlignment = VerticalAlignment.Center };
      DockPanel.SetDock(m_ctrlTextBox, Dock.Left);
      m_ctrlTextBox.LostKeyboardFocus += (s, e) => takeText();
      m_ctrlTextBox.KeyDown += textBox_KeyDown;
      m_ctrlTextBox.TextChanged += (s, e) => checkText();
      m_ctrlSlider = new Slider() { Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
      m_ctrlSlider.ValueChanged += slider_ValueChanged;
      panel.Children.Add(m_ctrlTextBox);
      panel.Children.Add(m_ctrlSlider);
      Content = panel;
      updateSlider();
      updateText();
    }

    public event EventHandler valueChangedEvent;

    public event EventHandler hasValidValueChangedEvent;

    public bool hasValidValue { get; private set; } = true;

    public double Value {
      get { return (double)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    public double Minimum {
      get { return (double)GetValue(MinimumProperty); }
      set { SetValue(MinimumProperty, value); }
    }

    public double Maximum {
      get { return (double)GetValue(MaximumProperty); }
      set { SetValue(MaximumProperty, value); }
    }

    public int decimalPlaces {
      get { return m_nDecimalPlaces; }
      set {
        m_nDecimalPlaces = Math.Max(0, Math.Min(15, value));
        updateText();
      }
    }

    public double minStepSize {
      get { return m_fMinStepSize; }
      set {
        m_fMinStepSize = Math.Max(0, value);
        updateSlider();
      }
    }

    public void selectAll() {
      m_ctrlTextBox.Focus();
      m_ctrlTextBox.SelectAll();
    }

    private void textBox_KeyDown(object sender, KeyEventArgs e) {
      if (e.Key == Key.Enter) {
        takeText();
      }
    }

    /// <summary>
    /// A text that is no number leaves the value unchanged and shows it again.
    /// </summary>
    private void takeText() {
      double f;
      if (double.TryParse(m_ctrlTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out f) || double.TryParse(m_ctrlTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) {
        Value = f;
      }
      updateText();
    }

    private void checkText() {
      double f;
      bool bValid = (double.TryParse(m_ctrlTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out f) || double.TryParse(m_ctrlTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
        && f >= Minimum && f <= Maximum;
      if (bValid != hasValidValue) {
        hasValidValue = bValid;
        hasValidValueChangedEvent?.Invoke(this, EventArgs.Empty);
      }
    }

    private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
      if (m_bUpdating) {
        return;
      }
      Value = e.NewValue;
    }

    private void updateText() {
      m_ctrlTextBox.Text = Value.ToString("F" + m_nDecimalPlaces, CultureInfo.CurrentCulture);
    }

    private void updateSlider() {
      m_bUpdating = true;
      try {
        bool bBounded = !double.IsInfinity(Maximum - Minimum) && Maximum - Minimum <= MAX_SLIDER_RANGE && Maximum > Minimum;
        m_ctrlSlider.Visibility = bBounded ? Visibility.Visible : Visibility.Collapsed;
        if (bBounded) {
          m_ctrlSlider.Minimum = Minimum;
          m_ctrlSlider.Maximum = Maximum;
          m_ctrlSlider.SmallChange = m_fMinStepSize > 0 ? m_fMinStepSize : (Maximum - Minimum) / 100;
          m_ctrlSlider.LargeChange = Math.Max(m_ctrlSlider.SmallChange, (Maximum - Minimum) / 10);
          m_ctrlSlider.TickFrequency = m_ctrlSlider.SmallChange;
          m_ctrlSlider.IsSnapToTickEnabled = m_fMinStepSize > 0 && (Maximum - Minimum) / m_fMinStepSize <= 10000;
          m_ctrlSlider.Value = Value;
        }
      }
      finally {
        m_bUpdating = false;
      }
    }

    private static object coerceValue(DependencyObject d, object a_value) {
      CNumericSlider s = (CNumericSlider)d;
      double f = (double)a_value;
      if (double.IsNaN(f)) {
        return s.Minimum;
      }
      return Math.Max(s.Minimum, Math.Min(s.Maximum, f));
    }

    private static void onValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      CNumericSlider s = (CNumericSlider)d;
      s.updateText();
      s.valueChangedEvent?.Invoke(s, EventArgs.Empty);
      s.m_bUpdating = true;
      try {
        if (s.m_ctrlSlider.Visibility == Visibility.Visible) {
          s.m_ctrlSlider.Value = (double)e.NewValue;
        }
      }
      finally {
        s.m_bUpdating = false;
      }
    }

    private static void onRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      CNumericSlider s = (CNumericSlider)d;
      s.CoerceValue(ValueProperty);
      s.updateSlider();
    }
  }
}
