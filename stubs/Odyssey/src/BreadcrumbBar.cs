// Stand-in for the Odyssey.Controls breadcrumb bar (not available): shows the path from Root to
// the selected item as buttons. Items are found by their trace (TraceBinding, else ToString()),
// their children come from the ItemsSource binding of a HierarchicalDataTemplate ItemTemplate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Odyssey.Controls {
  public class BreadcrumbBar : ContentControl {
    public static readonly DependencyProperty RootProperty = DependencyProperty.Register("Root", typeof(object), typeof(BreadcrumbBar), new FrameworkPropertyMetadata(null, onRootChanged));
    public static readonly DependencyProperty PathProperty = DependencyProperty.Register("Path", typeof(string), typeof(BreadcrumbBar), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onPathChanged));
    public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(BreadcrumbBar), new FrameworkPropertyMetadata(null));
    public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(double), typeof(BreadcrumbBar), new FrameworkPropertyMetadata(0.0, onProgressValueChanged));
    public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(BreadcrumbBar), new FrameworkPropertyMetadata(null, onRootChanged));
    public static readonly DependencyProperty SeparatorStringProperty = DependencyProperty.Register("SeparatorString", typeof(string), typeof(BreadcrumbBar), new FrameworkPropertyMetadata("\\"));
    public static readonly RoutedEvent PathChangedEvent = EventManager.RegisterRoutedEvent("PathChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(BreadcrumbBar));

    private static readonly DependencyProperty EvaluatedProperty = DependencyProperty.RegisterAttached("Evaluated", typeof(object), typeof(BreadcrumbBar));

    private readonly StackPanel m_buttonPanel = new StackPanel() { Orientation = Orientation.Horizontal };
    private readonly Rectangle m_progress = new Rectangle() { HorizontalAlignment = HorizontalAlignment.Left, Width = 0, Fill = new SolidColorBrush(Color.FromArgb(0x60, 0x7F, 0xD0, 0x7F)) };
    private readonly FrameworkElement m_evaluator = new FrameworkElement();
    private readonly List<object> m_items = new List<object>();

    public BreadcrumbBar() {
      Grid grid = new Grid();
      grid.Children.Add(m_progress);
      grid.Children.Add(m_buttonPanel);
      Content = grid;
      SizeChanged += (s, e) => updateProgress();
    }

    public event RoutedPropertyChangedEventHandler<string> PathChanged {
      add { AddHandler(PathChangedEvent, value); }
      remove { RemoveHandler(PathChangedEvent, value); }
    }

    public object Root {
      get { return GetValue(RootProperty); }
      set { SetValue(RootProperty, value); }
    }

    public string Path {
      get { return (string)GetValue(PathProperty); }
      set { SetValue(PathProperty, value); }
    }

    public object SelectedItem {
      get { return GetValue(SelectedItemProperty); }
      private set { SetValue(SelectedItemProperty, value); }
    }

    public double ProgressValue {
      get { return (double)GetValue(ProgressValueProperty); }
      set { SetValue(ProgressValueProperty, value); }
    }

    public DataTemplate ItemTemplate {
      get { return (DataTemplate)GetValue(ItemTemplateProperty); }
      set { SetValue(ItemTemplateProperty, value); }
    }

    public string SeparatorString {
      get { return (string)GetValue(SeparatorStringProperty); }
      set { SetValue(SeparatorStringProperty, value); }
    }

    /// <summary>
    /// Gives the trace of an item, the text that stands for it in Path.
    /// </summary>
    public BindingBase TraceBinding { get; set; }

    /// <summary>
    /// Gives the image shown before an item.
    /// </summary>
    public BindingBase ImageBinding { get; set; }

    internal string getTrace(object a_item) {
      if (a_item == null) {
        return "";
      }
      if (TraceBinding == null) {
        return a_item.ToString();
      }
      object value = evaluate(a_item, TraceBinding);
      return value == null ? "" : value.ToString();
    }

    internal IEnumerable getChildren(object a_item) {
      HierarchicalDataTemplate template = ItemTemplate as HierarchicalDataTemplate;
      if (template == null || template.ItemsSource == null) {
        return null;
      }
      return evaluate(a_item, template.ItemsSource) as IEnumerable;
    }

    internal object createHeader(object a_item) {
      StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
      if (ImageBinding != null) {
        ImageSource image = evaluate(a_item, ImageBinding) as ImageSource;
        if (image != null) {
          panel.Children.Add(new Image() { Source = image, Width = 16, Height = 16, Margin = new Thickness(0, 0, 3, 0) });
        }
      }
      if (ItemTemplate != null) {
        panel.Children.Add(new ContentPresenter() { Content = a_item, ContentTemplate = ItemTemplate, VerticalAlignment = VerticalAlignment.Center });
      }
      else {
        panel.Children.Add(new TextBlock() { Text = getTrace(a_item), VerticalAlignment = VerticalAlignment.Center });
      }
      return panel;
    }

    internal void selectButton(BreadcrumbButton a_button) {
      int index = m_buttonPanel.Children.IndexOf(a_button);
      if (index >= 0) {
        Path = buildPath(m_items.GetRange(0, index + 1));
      }
    }

    internal void selectChild(BreadcrumbButton a_button, object a_child) {
      int index = m_buttonPanel.Children.IndexOf(a_button);
      if (index >= 0) {
        List<object> items = m_items.GetRange(0, index + 1);
        items.Add(a_child);
        Path = buildPath(items);
      }
    }

    private string buildPath(List<object> a_items) {
      List<string> traces = new List<string>();
      foreach (object item in a_items) {
        traces.Add(getTrace(item));
      }
      return string.Join(SeparatorString, traces);
    }

    /// <summary>
    /// Follows the path from Root as far as the traces match; the last item reached is selected.
    /// </summary>
    private void resolvePath(string a_strPath) {
      m_items.Clear();
      object item = Root;
      if (item != null) {
        m_items.Add(item);
        string[] segments = string.IsNullOrEmpty(a_strPath) ? new string[0] : a_strPath.Split(new string[] { SeparatorString }, StringSplitOptions.None);
        for (int i = 1; i < segments.Length; i++) {
          object next = null;
          IEnumerable children = getChildren(item);
          if (children != null) {
            foreach (object child in children) {
              if (getTrace(child) == segments[i]) {
                next = child;
                break;
              }
            }
          }
          if (next == null) {
            break;
          }
          m_items.Add(next);
          item = next;
        }
      }
      SelectedItem = item;
      m_buttonPanel.Children.Clear();
      foreach (object o in m_items) {
        m_buttonPanel.Children.Add(new BreadcrumbButton(this, o));
      }
    }

    private object evaluate(object a_item, BindingBase a_binding) {
      m_evaluator.DataContext = a_item;
      BindingOperations.SetBinding(m_evaluator, EvaluatedProperty, a_binding);
      object value = m_evaluator.GetValue(EvaluatedProperty);
      BindingOperations.ClearBinding(m_evaluator, EvaluatedProperty);
      return value;
    }

    private void updateProgress() {
      double value = Math.Max(0, Math.Min(100, ProgressValue));
      m_progress.Width = ActualWidth * value / 100.0;
    }

    private static void onRootChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      BreadcrumbBar bar = (BreadcrumbBar)d;
      bar.resolvePath(bar.Path);
    }

    private static void onPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      BreadcrumbBar bar = (BreadcrumbBar)d;
      bar.resolvePath((string)e.NewValue);
      bar.RaiseEvent(new RoutedPropertyChangedEventArgs<string>((string)e.OldValue, (string)e.NewValue, PathChangedEvent));
    }

    private static void onProgressValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      ((BreadcrumbBar)d).updateProgress();
    }
  }
}
