// Stand-in for the Divelements SandDock docking library (not available): a group of windows shown
// as tabs, with a header holding the options, pin and close buttons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace Divelements.SandDock {
  [ContentProperty("Windows")]
  public class WindowGroup : Control {
    public static readonly RoutedCommand CloseCommand = new RoutedCommand("Close", typeof(WindowGroup));
    public static readonly RoutedCommand PinCommand = new RoutedCommand("Pin", typeof(WindowGroup));
    public static readonly RoutedCommand OptionsCommand = new RoutedCommand("Options", typeof(WindowGroup));

    public static readonly DependencyProperty SelectedWindowProperty = DependencyProperty.Register("SelectedWindow", typeof(DockableWindow), typeof(WindowGroup), new FrameworkPropertyMetadata(null));
    private static readonly DependencyPropertyKey IsAutoHiddenPropertyKey = DependencyProperty.RegisterReadOnly("IsAutoHidden", typeof(bool), typeof(WindowGroup), new FrameworkPropertyMetadata(false, onIsAutoHiddenChanged));
    public static readonly DependencyProperty IsAutoHiddenProperty = IsAutoHiddenPropertyKey.DependencyProperty;
    private static readonly DependencyPropertyKey HasSeveralWindowsPropertyKey = DependencyProperty.RegisterReadOnly("HasSeveralWindows", typeof(bool), typeof(WindowGroup), new FrameworkPropertyMetadata(false));
    public static readonly DependencyProperty HasSeveralWindowsProperty = HasSeveralWindowsPropertyKey.DependencyProperty;

    private readonly ObservableCollection<DockableWindow> m_windows = new ObservableCollection<DockableWindow>();
    private readonly List<DockableWindow> m_logicalWindows = new List<DockableWindow>();
    private DockSituation m_situation = DockSituation.None;
    private DockSite m_site;
    private FloatingWindow m_floatingHost;

    static WindowGroup() {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowGroup), new FrameworkPropertyMetadata(typeof(WindowGroup)));
    }

    public WindowGroup() {
      m_windows.CollectionChanged += windows_CollectionChanged;
      CommandBindings.Add(new CommandBinding(CloseCommand, closeExecuted));
      CommandBindings.Add(new CommandBinding(PinCommand, pinExecuted));
      CommandBindings.Add(new CommandBinding(OptionsCommand, optionsExecuted));
    }

    public ObservableCollection<DockableWindow> Windows {
      get { return m_windows; }
    }

    public DockableWindow SelectedWindow {
      get { return (DockableWindow)GetValue(SelectedWindowProperty); }
      set { SetValue(SelectedWindowProperty, value); }
    }

    public bool IsAutoHidden {
      get { return (bool)GetValue(IsAutoHiddenProperty); }
    }

    public bool HasSeveralWindows {
      get { return (bool)GetValue(HasSeveralWindowsProperty); }
    }

    /// <summary>
    /// The container the group was docked in before it floated; docking puts it back there.
    /// </summary>
    internal SplitContainer dockedContainer { get; set; }

    internal DockSite dockSite {
      get { return m_site; }
    }

    internal DockSituation situation {
      get { return m_situation; }
    }

    protected override IEnumerator LogicalChildren {
      get { return m_logicalWindows.ToArray().GetEnumerator(); }
    }

    public void Float(Rect a_bounds, WindowOpenMethod a_method) {
      floatAt(a_bounds, m_site);
      if (a_method == WindowOpenMethod.OnScreenActivate) {
        activate();
      }
    }

    internal void floatAt(Rect a_bounds, DockSite a_site) {
      if (a_site != null) {
        m_site = a_site;
      }
      DockableWindow selected = SelectedWindow;
      double width = a_bounds.Width;
      double height = a_bounds.Height;
      if (double.IsNaN(width) || double.IsNaN(height)) {
        Size s = selected != null ? selected.FloatingSize : new Size(300, 300);
        width = double.IsNaN(width) ? s.Width : width;
        height = double.IsNaN(height) ? s.Height : height;
      }
      if (m_floatingHost == null) {
        SplitContainer container = VisualTreeHelper.GetParent(this) as SplitContainer;
        if (container != null) {
          dockedContainer = container;
        }
        m_floatingHost = new FloatingWindow(this);
        if (container != null) {
          container.Children.Remove(this);
        }
        m_floatingHost.Content = this;
        if (m_site != null) {
          m_site.addFloatingGroup(this);
        }
      }
      m_floatingHost.place(a_bounds.Left, a_bounds.Top, width, height);
      applySituation(DockSituation.Floating);
    }

    internal void dockBack() {
      if (m_floatingHost == null) {
        return;
      }
      FloatingWindow host = m_floatingHost;
      m_floatingHost = null;
      host.Content = null;
      host.closeByCode();
      if (m_site != null) {
        m_site.removeFloatingGroup(this);
      }
      SplitContainer c = dockedContainer;
      if (c == null && m_site != null) {
        c = m_site.defaultContainer;
      }
      if (c != null) {
        c.Children.Add(this);
      }
      else {
        applySituation(DockSituation.None);
      }
    }

    internal void activate() {
      if (m_floatingHost != null) {
        m_floatingHost.Activate();
      }
    }

    internal void floatingBoundsChanged(Rect a_bounds) {
      foreach (DockableWindow w in m_windows) {
        w.FloatingLocation = a_bounds.Location;
        w.FloatingSize = a_bounds.Size;
      }
    }

    public override void OnApplyTemplate() {
      base.OnApplyTemplate();
      fillAutoHideStrip();
    }

    /// <summary>
    /// The strip shown while all windows are unpinned has a button per window that pins it again.
    /// </summary>
    private void fillAutoHideStrip() {
      StackPanel strip = GetTemplateChild("PART_AutoHideStrip") as StackPanel;
      if (strip == null) {
        return;
      }
      strip.Children.Clear();
      if (!IsAutoHidden) {
        return;
      }
      SplitContainer container = VisualTreeHelper.GetParent(this) as SplitContainer;
      strip.Orientation = container != null && !container.isVertical ? Orientation.Horizontal : Orientation.Vertical;
      foreach (DockableWindow w in m_windows) {
        TextBlock t = new TextBlock() { Text = w.Title };
        if (strip.Orientation == Orientation.Vertical) {
          t.LayoutTransform = new RotateTransform(90);
        }
        strip.Children.Add(new Button() { Content = t, Command = PinCommand, CommandParameter = w, Margin = new Thickness(1), ToolTip = w.Title });
      }
    }

    internal void updateAutoHidden() {
      bool bHidden = m_situation == DockSituation.Docked && m_windows.Count > 0;
      foreach (DockableWindow w in m_windows) {
        if (w.Pinned) {
          bHidden = false;
        }
      }
      if (IsAutoHidden != bHidden) {
        SetValue(IsAutoHiddenPropertyKey, bHidden);
        fillAutoHideStrip();
      }
    }

    protected override void OnVisualParentChanged(DependencyObject a_oldParent) {
      base.OnVisualParentChanged(a_oldParent);
      if (m_floatingHost != null) {
        return;
      }
      SplitContainer container = VisualTreeHelper.GetParent(this) as SplitContainer;
      if (container != null) {
        DockSite site = container.Parent as DockSite;
        if (site != null) {
          m_site = site;
        }
        applySituation(container.isDocked ? DockSituation.Docked : DockSituation.Document);
      }
      else {
        applySituation(DockSituation.None);
      }
    }

    private void applySituation(DockSituation a_situation) {
      m_situation = a_situation;
      foreach (DockableWindow w in m_windows) {
        if (m_site != null) {
          w.dockSite = m_site;
        }
        w.setDockSituation(a_situation);
      }
      updateAutoHidden();
    }

    private void windows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
      foreach (DockableWindow w in m_logicalWindows.ToArray()) {
        if (!m_windows.Contains(w)) {
          m_logicalWindows.Remove(w);
          RemoveLogicalChild(w);
          w.setDockSituation(DockSituation.None);
        }
      }
      foreach (DockableWindow w in m_windows) {
        if (!m_logicalWindows.Contains(w)) {
          WindowGroup other = w.Parent as WindowGroup;
          if (other != null && other != this) {
            other.Windows.Remove(w);
          }
          m_logicalWindows.Add(w);
          AddLogicalChild(w);
          if (m_site != null) {
            w.dockSite = m_site;
          }
          w.setDockSituation(m_situation);
        }
      }
      if (SelectedWindow == null || !m_windows.Contains(SelectedWindow)) {
        SelectedWindow = m_windows.Count > 0 ? m_windows[0] : null;
      }
      SetValue(HasSeveralWindowsPropertyKey, m_windows.Count > 1);
      updateAutoHidden();

      // A group without windows leaves its container or closes its floating window.
      if (m_windows.Count == 0) {
        if (m_floatingHost != null) {
          FloatingWindow host = m_floatingHost;
          m_floatingHost = null;
          host.Content = null;
          host.closeByCode();
          if (m_site != null) {
            m_site.removeFloatingGroup(this);
          }
          applySituation(DockSituation.None);
        }
        else {
          SplitContainer container = VisualTreeHelper.GetParent(this) as SplitContainer;
          if (container != null) {
            container.Children.Remove(this);
          }
        }
      }
    }

    private void closeExecuted(object sender, ExecutedRoutedEventArgs e) {
      DockableWindow w = e.Parameter as DockableWindow ?? SelectedWindow;
      if (w != null) {
        w.Close();
      }
    }

    private void pinExecuted(object sender, ExecutedRoutedEventArgs e) {
      DockableWindow w = e.Parameter as DockableWindow ?? SelectedWindow;
      if (w != null) {
        w.Pinned = !w.Pinned;
        if (w.Pinned) {
          SelectedWindow = w;
        }
      }
    }

    private void optionsExecuted(object sender, ExecutedRoutedEventArgs e) {
      DockableWindow w = SelectedWindow;
      if (w == null || m_site == null) {
        return;
      }
      ShowWindowControlsEventArgs args = new ShowWindowControlsEventArgs(w);
      m_site.raiseShowWindowControls(args);
      if (args.ContextMenu != null) {
        args.ContextMenu.PlacementTarget = e.OriginalSource as UIElement ?? this;
        args.ContextMenu.IsOpen = true;
      }
    }

    private static void onIsAutoHiddenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      SplitContainer container = VisualTreeHelper.GetParent(d) as SplitContainer;
      if (container != null) {
        container.updateSize();
      }
    }
  }
}
