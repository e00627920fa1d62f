// Stand-in for the Divelements SandDock docking library (not available): the docking site. Its
// SplitContainer children are docked at the sides (attached Dock) with a ContentSize; the last
// one fills the middle and holds the documents. Layouts are saved and restored as XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Divelements.SandDock {
  public class DockSite : DockPanel {
    public static new readonly DependencyProperty DockProperty = DependencyProperty.RegisterAttached("Dock", typeof(Dock), typeof(DockSite), new FrameworkPropertyMetadata(Dock.Left, onDockChanged));
    public static readonly DependencyProperty ContentSizeProperty = DependencyProperty.RegisterAttached("ContentSize", typeof(double), typeof(DockSite), new FrameworkPropertyMetadata(200.0, onContentSizeChanged));

    private static string s_strProductKey;

    private readonly List<WindowGroup> m_floatingGroups = new List<WindowGroup>();
    private readonly List<DockableWindow> m_closedWindows = new List<DockableWindow>();

    public event EventHandler<ShowWindowControlsEventArgs> ShowWindowControls;

    public DockSite() {
      LastChildFill = true;
    }

    /// <summary>
    /// Each side container gets a bar at its inner edge to resize it.
    /// </summary>
    protected override void OnInitialized(EventArgs e) {
      base.OnInitialized(e);
      for (int i = Children.Count - 1; i >= 0; i--) {
        SplitContainer sc = Children[i] as SplitContainer;
        if (sc != null && sc.isDocked) {
          Children.Insert(i + 1, new ResizeThumb(sc));
        }
      }
    }

    /// <summary>
    /// Takes the product key of the docking library; the stand-in only keeps it.
    /// </summary>
    public static void ActivateProduct(string a_strKey) {
      s_strProductKey = a_strKey;
    }

    public static new Dock GetDock(UIElement a_element) {
      return (Dock)a_element.GetValue(DockProperty);
    }

    public static new void SetDock(UIElement a_element, Dock a_dock) {
      a_element.SetValue(DockProperty, a_dock);
    }

    public static double GetContentSize(DependencyObject a_element) {
      return (double)a_element.GetValue(ContentSizeProperty);
    }

    public static void SetContentSize(DependencyObject a_element, double a_size) {
      a_element.SetValue(ContentSizeProperty, a_size);
    }

    /// <summary>
    /// The container that takes windows without a known place: the first side container, else
    /// the middle one.
    /// </summary>
    internal SplitContainer defaultContainer {
      get {
        SplitContainer middle = null;
        foreach (UIElement child in Children) {
          SplitContainer sc = child as SplitContainer;
          if (sc != null) {
            if (sc.isDocked) {
              return sc;
            }
            middle = middle ?? sc;
          }
        }
        return middle;
      }
    }

    public DockableWindow[] GetAllWindows() {
      List<DockableWindow> windows = new List<DockableWindow>();
      foreach (WindowGroup g in allGroups()) {
        windows.AddRange(g.Windows);
      }
      foreach (DockableWindow w in m_closedWindows) {
        if (!windows.Contains(w)) {
          windows.Add(w);
        }
      }
      return windows.ToArray();
    }

    /// <summary>
    /// Writes the sizes of the side containers and, per window, its place (container, group,
    /// floating bounds), pin state and whether it is the selected one of its group.
    /// </summary>
    public string GetLayout(bool a_bIncludeDocuments) {
      XmlDocument doc = new XmlDocument();
      XmlElement root = doc.CreateElement("Layout");
      doc.AppendChild(root);
      foreach (UIElement child in Children) {
        SplitContainer sc = child as SplitContainer;
        if (sc != null && sc.isDocked) {
          XmlElement c = doc.CreateElement("Container");
          c.SetAttribute("Dock", GetDock(sc).ToString());
          c.SetAttribute("Size", GetContentSize(sc).ToString(CultureInfo.InvariantCulture));
          root.AppendChild(c);
        }
      }
      int nGroup = 0;
      foreach (WindowGroup g in allGroups()) {
        nGroup++;
        foreach (DockableWindow w in g.Windows) {
          if (w.DockSituation == DockSituation.Document && !a_bIncludeDocuments) {
            continue;
          }
          XmlElement e = windowElement(doc, w);
          e.SetAttribute("Group", nGroup.ToString(CultureInfo.InvariantCulture));
          e.SetAttribute("Container", containerName(g.situation == DockSituation.Floating ? g.dockedContainer : g.Parent as SplitContainer));
          e.SetAttribute("Selected", (g.SelectedWindow == w).ToString());
          root.AppendChild(e);
        }
      }
      foreach (DockableWindow w in m_closedWindows) {
        root.AppendChild(windowElement(doc, w));
      }
      using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture)) {
        doc.Save(sw);
        return sw.ToString();
      }
    }

    /// <summary>
    /// Puts the windows named in a layout from GetLayout back to their places. Windows the layout
    /// does not name stay where they are.
    /// </summary>
    public void SetLayout(string a_strLayout) {
      XmlDocument doc = new XmlDocument();
      doc.LoadXml(a_strLayout);
      foreach (XmlElement c in doc.DocumentElement.SelectNodes("Container")) {
        SplitContainer sc = containerByName(c.GetAttribute("Dock"));
        double size;
        if (sc != null && double.TryParse(c.GetAttribute("Size"), NumberStyles.Float, CultureInfo.InvariantCulture, out size)) {
          SetContentSize(sc, size);
        }
      }
      Dictionary<Guid, DockableWindow> windows = new Dictionary<Guid, DockableWindow>();
      foreach (DockableWindow w in GetAllWindows()) {
        windows[w.Guid] = w;
      }
      Dictionary<string, WindowGroup> groups = new Dictionary<string, WindowGroup>();
      foreach (XmlElement e in doc.DocumentElement.SelectNodes("Window")) {
        Guid guid;
        DockableWindow w;
        if (!Guid.TryParse(e.GetAttribute("Guid"), out guid) || !windows.TryGetValue(guid, out w)) {
          continue;
        }
        double x, y, width, height;
        if (double.TryParse(e.GetAttribute("X"), NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(e.GetAttribute("Y"), NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
          w.FloatingLocation = new Point(x, y);
        }
        if (double.TryParse(e.GetAttribute("Width"), NumberStyles.Float, CultureInfo.InvariantCulture, out width) && double.TryParse(e.GetAttribute("Height"), NumberStyles.Float, CultureInfo.InvariantCulture, out height)) {
          w.FloatingSize = new Size(width, height);
        }
        DockSituation situation;
        if (!Enum.TryParse(e.GetAttribute("Situation"), out situation)) {
          continue;
        }
        if (situation == DockSituation.None) {
          w.Close();
          continue;
        }
        SplitContainer container = containerByName(e.GetAttribute("Container"));
        if (container == null) {
          continue;
        }
        WindowGroup old = w.Parent as WindowGroup;
        if (old != null) {
          old.Windows.Remove(w);
        }
        m_closedWindows.Remove(w);
        WindowGroup g;
        string strGroup = e.GetAttribute("Group");
        if (!groups.TryGetValue(strGroup, out g)) {
          g = new WindowGroup();
          groups[strGroup] = g;
          g.Windows.Add(w);
          if (situation == DockSituation.Floating) {
            g.dockedContainer = container;
            g.floatAt(w.floatingRect(), this);
          }
          else {
            container.Children.Add(g);
          }
        }
        else {
          g.Windows.Add(w);
        }
        w.Pinned = e.GetAttribute("Pinned") != bool.FalseString;
        if (e.GetAttribute("Selected") == bool.TrueString) {
          g.SelectedWindow = w;
        }
      }
    }

    internal void raiseShowWindowControls(ShowWindowControlsEventArgs a_args) {
      if (ShowWindowControls != null) {
        ShowWindowControls(this, a_args);
      }
    }

    internal void rememberClosed(DockableWindow a_window) {
      if (!m_closedWindows.Contains(a_window)) {
        m_closedWindows.Add(a_window);
      }
    }

    internal void forgetClosed(DockableWindow a_window) {
      m_closedWindows.Remove(a_window);
    }

    internal void addFloatingGroup(WindowGroup a_group) {
      if (!m_floatingGroups.Contains(a_group)) {
        m_floatingGroups.Add(a_group);
      }
    }

    internal void removeFloatingGroup(WindowGroup a_group) {
      m_floatingGroups.Remove(a_group);
    }

    private List<WindowGroup> allGroups() {
      List<WindowGroup> groups = new List<WindowGroup>();
      foreach (UIElement child in Children) {
        SplitContainer sc = child as SplitContainer;
        if (sc != null) {
          foreach (UIElement g in sc.Children) {
            if (g is WindowGroup) {
              groups.Add((WindowGroup)g);
            }
          }
        }
      }
      groups.AddRange(m_floatingGroups);
      return groups;
    }

    private static XmlElement windowElement(XmlDocument a_doc, DockableWindow a_window) {
      XmlElement e = a_doc.CreateElement("Window");
      e.SetAttribute("Guid", a_window.Guid.ToString());
      e.SetAttribute("Situation", a_window.DockSituation.ToString());
      e.SetAttribute("Pinned", a_window.Pinned.ToString());
      if (!double.IsNaN(a_window.FloatingLocation.X) && !double.IsNaN(a_window.FloatingLocation.Y)) {
        e.SetAttribute("X", a_window.FloatingLocation.X.ToString(CultureInfo.InvariantCulture));
        e.SetAttribute("Y", a_window.FloatingLocation.Y.ToString(CultureInfo.InvariantCulture));
      }
      e.SetAttribute("Width", a_window.FloatingSize.Width.ToString(CultureInfo.InvariantCulture));
      e.SetAttribute("Height", a_window.FloatingSize.Height.ToString(CultureInfo.InvariantCulture));
      return e;
    }

    private static string containerName(SplitContainer a_container) {
      if (a_container == null) {
        return "";
      }
      return a_container.isDocked ? GetDock(a_container).ToString() : "Fill";
    }

    private SplitContainer containerByName(string a_strName) {
      foreach (UIElement child in Children) {
        SplitContainer sc = child as SplitContainer;
        if (sc != null && containerName(sc) == a_strName) {
          return sc;
        }
      }
      return null;
    }

    private static void onDockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      UIElement element = d as UIElement;
      if (element != null) {
        DockPanel.SetDock(element, (Dock)e.NewValue);
      }
      SplitContainer sc = d as SplitContainer;
      if (sc != null) {
        sc.updateSize();
      }
    }

    private static void onContentSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      SplitContainer sc = d as SplitContainer;
      if (sc != null) {
        sc.updateSize();
      }
    }
  }
}
