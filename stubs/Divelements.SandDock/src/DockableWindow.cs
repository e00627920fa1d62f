// Stand-in for the Divelements SandDock docking library (not available): a window that lives as a
// tab in a WindowGroup, docked in a SplitContainer of a DockSite or floating in its own window.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Divelements.SandDock {
  public class DockableWindow : TabItem {
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DockableWindow), new FrameworkPropertyMetadata("", onTitleChanged));
    private static readonly DependencyPropertyKey DockSituationPropertyKey = DependencyProperty.RegisterReadOnly("DockSituation", typeof(DockSituation), typeof(DockableWindow), new FrameworkPropertyMetadata(DockSituation.None, onDockSituationChanged));
    public static readonly DependencyProperty DockSituationProperty = DockSituationPropertyKey.DependencyProperty;
    public static readonly DependencyProperty PinnedProperty = DependencyProperty.Register("Pinned", typeof(bool), typeof(DockableWindow), new FrameworkPropertyMetadata(true, onPinnedChanged));

    private Guid m_guid = Guid.Empty;
    private DockSite m_site;
    private WindowGroup m_lastGroup;
    private SplitContainer m_lastContainer;
    private bool m_bLastFloating;

    public event EventHandler DockSituationChanged;
    public event EventHandler Closed;

    public DockableWindow() {
      FloatingSize = new Size(300, 300);
      FloatingLocation = new Point(double.NaN, double.NaN);
    }

    public string Title {
      get { return (string)GetValue(TitleProperty); }
      set { SetValue(TitleProperty, value); }
    }

    public DockSituation DockSituation {
      get { return (DockSituation)GetValue(DockSituationProperty); }
    }

    public bool Pinned {
      get { return (bool)GetValue(PinnedProperty); }
      set { SetValue(PinnedProperty, value); }
    }

    public FrameworkElement Child {
      get { return Content as FrameworkElement; }
      set { Content = value; }
    }

    /// <summary>
    /// Identifies the window in saved layouts. A window that gets none is identified by its name
    /// when it has one, otherwise by a new Guid.
    /// </summary>
    public Guid Guid {
      get {
        if (m_guid == Guid.Empty) {
          m_guid = string.IsNullOrEmpty(Name) ? Guid.NewGuid() : guidFromName(Name);
        }
        return m_guid;
      }
      set { m_guid = value; }
    }

    public Size FloatingSize { get; set; }
    public Point FloatingLocation { get; set; }
    public DockingRules DockingRules { get; set; }

    internal WindowGroup group {
      get { return Parent as WindowGroup; }
    }

    internal DockSite dockSite {
      get { return m_site; }
      set { m_site = value; }
    }

    public void Open() {
      Open(WindowOpenMethod.OnScreenSelect);
    }

    public void Open(WindowOpenMethod a_method) {
      WindowGroup g = group;
      if (g == null) {
        if (m_site != null) {
          m_site.forgetClosed(this);
        }
        if (m_lastGroup != null && m_lastGroup.Windows.Count > 0 && m_lastGroup.Parent != null) {
          g = m_lastGroup;
          g.Windows.Add(this);
        }
        else {
          g = new WindowGroup();
          g.Windows.Add(this);
          if (m_bLastFloating) {
            g.dockedContainer = m_lastContainer;
            g.floatAt(floatingRect(), m_site);
          }
          else {
            SplitContainer c = m_lastContainer;
            if (c == null && m_site != null) {
              c = m_site.defaultContainer;
            }
            if (c == null) {
              g.Windows.Remove(this);
              return;
            }
            c.Children.Add(g);
          }
        }
      }
      g.SelectedWindow = this;
      if (a_method == WindowOpenMethod.OnScreenActivate) {
        g.activate();
        Focus();
      }
    }

    public void Close() {
      WindowGroup g = group;
      if (g == null) {
        return;
      }
      m_lastGroup = g;
      m_bLastFloating = DockSituation == DockSituation.Floating;
      m_lastContainer = m_bLastFloating ? g.dockedContainer : g.Parent as SplitContainer;
      DockSite site = m_site;
      g.Windows.Remove(this);
      if (site != null) {
        site.rememberClosed(this);
      }
      if (Closed != null) {
        Closed(this, EventArgs.Empty);
      }
    }

    public void Float(WindowOpenMethod a_method) {
      if (DockingRules != null && !DockingRules.AllowFloat) {
        return;
      }
      WindowGroup g = group;
      if (g == null) {
        m_bLastFloating = true;
        Open(a_method);
        return;
      }
      if (DockSituation == DockSituation.Floating && g.Windows.Count == 1) {
        g.floatAt(floatingRect(), m_site);
        return;
      }
      if (g.Windows.Count > 1) {
        SplitContainer container = g.Parent as SplitContainer ?? g.dockedContainer;
        DockSite site = m_site;
        g.Windows.Remove(this);
        g = new WindowGroup();
        g.dockedContainer = container;
        g.Windows.Add(this);
        g.floatAt(floatingRect(), site);
      }
      else {
        g.floatAt(floatingRect(), m_site);
      }
      if (a_method == WindowOpenMethod.OnScreenActivate) {
        g.activate();
      }
    }

    public void Dock(WindowOpenMethod a_method) {
      WindowGroup g = group;
      if (g == null) {
        m_bLastFloating = false;
        Open(a_method);
        return;
      }
      if (DockSituation == DockSituation.Floating) {
        g.dockBack();
      }
      g.SelectedWindow = this;
    }

    internal void setDockSituation(DockSituation a_situation) {
      if (DockSituation != a_situation) {
        SetValue(DockSituationPropertyKey, a_situation);
      }
    }

    internal Rect floatingRect() {
      return new Rect(FloatingLocation, FloatingSize);
    }

    private static Guid guidFromName(string a_strName) {
      using (MD5 md5 = MD5.Create()) {
        return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(a_strName)));
      }
    }

    private static void onTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      ((DockableWindow)d).Header = e.NewValue;
    }

    private static void onDockSituationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DockableWindow w = (DockableWindow)d;
      if (w.DockSituationChanged != null) {
        w.DockSituationChanged(w, EventArgs.Empty);
      }
    }

    private static void onPinnedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      WindowGroup g = ((DockableWindow)d).group;
      if (g != null) {
        g.updateAutoHidden();
      }
    }
  }
}
