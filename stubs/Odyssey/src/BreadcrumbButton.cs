// Stand-in for the Odyssey.Controls breadcrumb bar (not available): one item of the bar. The left
// part selects the item, the arrow part drops down the item's children.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Odyssey.Controls {
  public class BreadcrumbButton : ContentControl {
    public static readonly RoutedEvent DropDownOpenChangedEvent = EventManager.RegisterRoutedEvent("DropDownOpenChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BreadcrumbButton));
    public static readonly DependencyProperty IsDropDownPressedProperty = DependencyProperty.Register("IsDropDownPressed", typeof(bool), typeof(BreadcrumbButton), new FrameworkPropertyMetadata(false, onIsDropDownPressedChanged));

    private readonly BreadcrumbBar m_bar;
    private readonly ToggleButton m_dropDownButton;
    private readonly ContextMenu m_dropDown;

    internal BreadcrumbButton(BreadcrumbBar a_bar, object a_item) {
      m_bar = a_bar;
      Data = a_item;

      Button main = new Button() { Content = a_bar.createHeader(a_item), Padding = new Thickness(3, 1, 3, 1), BorderThickness = new Thickness(0), Background = null };
      main.Click += (s, e) => m_bar.selectButton(this);

      m_dropDownButton = new ToggleButton() { Content = ">", Padding = new Thickness(2, 1, 2, 1), BorderThickness = new Thickness(0), Background = null };
      m_dropDown = new ContextMenu() { PlacementTarget = m_dropDownButton, Placement = PlacementMode.Bottom };
      m_dropDown.Closed += (s, e) => IsDropDownPressed = false;
      m_dropDownButton.Checked += (s, e) => openDropDown();
      m_dropDownButton.Unchecked += (s, e) => IsDropDownPressed = false;

      StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
      panel.Children.Add(main);
      panel.Children.Add(m_dropDownButton);
      Content = panel;
    }

    public static void AddDropDownOpenChangedHandler(DependencyObject a_element, RoutedEventHandler a_handler) {
      ((UIElement)a_element).AddHandler(DropDownOpenChangedEvent, a_handler);
    }

    public static void RemoveDropDownOpenChangedHandler(DependencyObject a_element, RoutedEventHandler a_handler) {
      ((UIElement)a_element).RemoveHandler(DropDownOpenChangedEvent, a_handler);
    }

    public object Data { get; private set; }

    public bool IsDropDownPressed {
      get { return (bool)GetValue(IsDropDownPressedProperty); }
      set { SetValue(IsDropDownPressedProperty, value); }
    }

    private void openDropDown() {
      m_dropDown.Items.Clear();
      IEnumerable children = m_bar.getChildren(Data);
      if (children != null) {
        foreach (object child in children) {
          MenuItem mi = new MenuItem() { Header = m_bar.createHeader(child) };
          object target = child;
          mi.Click += (s, e) => m_bar.selectChild(this, target);
          m_dropDown.Items.Add(mi);
        }
      }
      if (m_dropDown.Items.Count == 0) {
        m_dropDownButton.IsChecked = false;
        return;
      }
      IsDropDownPressed = true;
      m_dropDown.IsOpen = true;
    }

    private static void onIsDropDownPressedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      BreadcrumbButton b = (BreadcrumbButton)d;
      if (!(bool)e.NewValue) {
        b.m_dropDownButton.IsChecked = false;
      }
      b.RaiseEvent(new RoutedEventArgs(DropDownOpenChangedEvent, b));
    }
  }
}
