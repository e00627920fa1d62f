using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace IXRIRIO.Trovis55xxCtls {
  /// <summary>
  /// Interaction logic for IPControl.xaml
  /// </summary>
  public partial class IPControl : UserControl {

    /// <summary>
    /// This default is shown until a value is set. Loaded splits whatever value is present into the
    /// four boxes.
    /// </summary>
    public static readonly DependencyProperty IPAddressProperty = 
        DependencyProperty.RegisterAttached(
            "IPAddress", 
            typeof(string), 
            typeof(IPControl), 
            new PropertyMetadata("255.255.255.255", 
            new PropertyChangedCallback(onIPAddressChanged)));

    /// <summary>
    /// Only a value with exactly four dot-separated parts updates the boxes. "10.0.1" is stored but
    /// leaves the parts as they were. Parts are trimmed, so " 10 .0.0.1" gives "10".
    /// </summary>
    public static void SetIPAddress(UIElement element, string value) {
      element.SetValue(IPAddressProperty, value);
      string[] parts = value.Split('.');
      IPControl ctrl = element as IPControl;
      if(parts.Length==4 && ctrl != null) {
        ctrl.Part1 = ctrl.part1 = parts[0].Trim();
        ctrl.Part2 = ctrl._part2 = parts[1].Trim();
        ctrl.Part3 = ctrl._part3 = parts[2].Trim();
        ctrl.Part4 = ctrl._part4 = parts[3].Trim();
      }
    }

    public static string GetIPAddresse(UIElement element) {
      return (string)element.GetValue(IPAddressProperty);
    }

    /// <summary>
    /// Each IPControl keeps its own four parts.
    /// </summary>
    private string part1;
    public string Part1 { get { return part1; } set { part1 = value; } }

    private string _part2;
    public string Part2 { get { return _part2; } set { _part2 = value; } }
    private string _part3;
    public string Part3 { get { return _part3; } set { _part3 = value; } }
    private string _part4;
    public string Part4 { get { return _part4; } set { _part4 = value; } }

    private string _ipAddress;


    public event RoutedPropertyChangedEventHandler<string> IPChanged {
      add {
        AddHandler(IPChangedEvent, value);
      }
      remove {
        RemoveHandler(IPChangedEvent, value);
      }
    }

    public static readonly RoutedEvent IPChangedEvent =
        EventManager.RegisterRoutedEvent("IPAddress",
        RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(IPControl));

    private static void onIPAddressChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
      IPControl ctrl = (IPControl)obj;
      RoutedPropertyChangedEventArgs<string> routed = new RoutedPropertyChangedEventArgs<string>((string)args.OldValue, (string)args.NewValue, IPControl.IPChangedEvent);
      ctrl.OnIPAddressChanged(routed);
    }

    protected virtual void OnIPAddressChanged(RoutedPropertyChangedEventArgs<string> args) {
      RaiseEvent(args);
    }



    public IPControl() {
      InitializeComponent();
    }
    private void UserControl_Loaded(object sender, RoutedEventArgs e) {
      string s = this.GetValue(IPAddressProperty).ToString();
      string[] parts = s.Split('.');
      if(parts.Length==4) {
        Part1 = part1 = parts[0].Trim();
        Part2 = _part2 = parts[1].Trim();
        Part3 = _part3 = parts[2].Trim();
        Part4 = _part4 = parts[3].Trim();
      }
      // The boxes' bindings resolve against DataContext, so the content's DataContext is set to this control.
      // The parts raise no change notification, so they are set first and the boxes read them when it is set.
      FrameworkElement root = Content as FrameworkElement;
      if(root != null) root.DataContext = this;
    }
    private bool IsValid(DependencyObject node) {
      // Check if dependency object was passed
      if (node != null) {
        // Check if dependency object is valid.
        // NOTE: Validation.GetHasError works for controls that have validation rules attached
        bool isValid = !Validation.GetHasError(node);
        if (!isValid) {
          // If the dependency object is invalid, and it can receive the focus,
          // set the focus
          if (node is IInputElement) Keyboard.Focus((IInputElement)node);
          return false;
        }
      }

      // If this dependency object is valid, check all child dependency objects
      foreach (object subnode in LogicalTreeHelper.GetChildren(node)) {
        if (subnode is DependencyObject) {
          // If a child dependency object is invalid, return false immediately,
          // otherwise keep checking
          if (IsValid((DependencyObject)subnode) == false) {
            return false;
          }
        }
      }

      // All dependency objects are valid
      return true;
    }

    private void textBox1_TextChanged(object sender, TextChangedEventArgs e) {
      Binding b = BindingOperations.GetBinding(textBox1, TextBox.TextProperty);

      _ipAddress = Part1 + "." + Part2 + "." + Part3 + "." + Part4;
      SetValue(IPAddressProperty, _ipAddress);
    }

    private void textBox2_TextChanged(object sender, TextChangedEventArgs e) {
      _ipAddress = Part1 + "." + Part2 + "." + Part3 + "." + Part4;
      SetValue(IPAddressProperty, _ipAddress);

    }

    private void textBox3_TextChanged(object sender, TextChangedEventArgs e) {
      _ipAddress = Part1 + "." + Part2 + "." + Part3 + "." + Part4;
      SetValue(IPAddressProperty, _ipAddress);
    }

    private void textBox4_TextChanged(object sender, TextChangedEventArgs e) {
      _ipAddress = Part1 + "." + Part2 + "." + Part3 + "." + Part4;
      SetValue(IPAddressProperty, _ipAddress);
    }
  }
}
