using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Language resource manager for WPF controls. Besides the texts by id it translates a whole
  /// control tree: each text property gets the text whose id is "&lt;path&gt;.&lt;Property&gt;".
  /// The path starts with the class name of the translated control ("CAboutDlg.Title"); an element
  /// that the control's name scope knows starts a new path with its name
  /// ("m_ctrlOKButton.Content"); other elements are reached by their place below the last named
  /// one ("MenuItem.Items[0].Header", "m_ctrlColumnHeader.Content.Text"). Texts the language file
  /// lacks stay as they are; empty ones are filled too.
  /// </summary>
  public class CWPFLanguageResourceManager : CBaseLanguageResourceManager {
    public CWPFLanguageResourceManager() {
    }

    /// <summary>
    /// A language file that does not exist leaves the manager empty, so ids come back as they are.
    /// </summary>
    public CWPFLanguageResourceManager(string a_strFileName) {
      try {
        loadFromXMLFile(a_strFileName);
      }
      catch (FileNotFoundException) {
      }
    }

    /// <summary>
    /// The texts of a table laid out as the table "Strings" of a language file.
    /// </summary>
    public CWPFLanguageResourceManager(CTurboDataTable a_table)
      : base(a_table) {
    }

    /// <summary>
    /// Translates an object that is a control (see translateControl); other objects stay as they are.
    /// </summary>
    public void translateObject(object a_object) {
      translateControl(a_object as DependencyObject);
    }

    public void translateControl(DependencyObject a_control) {
      if (a_control == null) {
        return;
      }
      translate(a_control, a_control, a_control.GetType().Name, new HashSet<object>());
    }

    private void translate(DependencyObject a_root, object a_object, string a_strPath, HashSet<object> a_visited) {
      if (a_object == null || !a_visited.Add(a_object)) {
        return;
      }
      DependencyObject d = a_object as DependencyObject;
      if (d == null) {
        return;
      }
      string strName = getName(d);
      if (d != a_root && !string.IsNullOrEmpty(strName) && isNamedInScope(a_root, strName, d)) {
        a_strPath = strName;
      }

      Window window = d as Window;
      if (window != null) {
        translateText(a_strPath + ".Title", s => window.Title = s);
      }
      HeaderedContentControl hcc = d as HeaderedContentControl;
      if (hcc != null) {
        translateValue(a_root, hcc.Header, a_strPath + ".Header", s => hcc.Header = s, a_visited);
      }
      HeaderedItemsControl hic = d as HeaderedItemsControl;
      if (hic != null) {
        translateValue(a_root, hic.Header, a_strPath + ".Header", s => hic.Header = s, a_visited);
      }
      ContentControl cc = d as ContentControl;
      if (cc != null) {
        translateValue(a_root, cc.Content, a_strPath + ".Content", s => cc.Content = s, a_visited);
      }
      TextBlock tb = d as TextBlock;
      if (tb != null) {
        translateText(a_strPath + ".Text", s => tb.Text = s);
      }
      FrameworkElement fe = d as FrameworkElement;
      if (fe != null) {
        translateValue(a_root, fe.ToolTip, a_strPath + ".ToolTip", s => fe.ToolTip = s, a_visited);
        translate(a_root, fe.ContextMenu, a_strPath + ".ContextMenu", a_visited);
      }
      GridViewColumn column = d as GridViewColumn;
      if (column != null) {
        translateValue(a_root, column.Header, a_strPath + ".Header", s => column.Header = s, a_visited);
      }
      ListView lv = d as ListView;
      if (lv != null && lv.View is GridView) {
        GridView gv = (GridView)lv.View;
        for (int i = 0; i < gv.Columns.Count; i++) {
          translate(a_root, gv.Columns[i], a_strPath + ".View.Columns[" + i + "]", a_visited);
        }
      }

      ItemsControl ic = d as ItemsControl;
      Panel panel = d as Panel;
      Decorator decorator = d as Decorator;
      if (ic != null) {
        if (ic.ItemsSource == null) {
          for (int i = 0; i < ic.Items.Count; i++) {
            translate(a_root, ic.Items[i], a_strPath + ".Items[" + i + "]", a_visited);
          }
        }
      }
      else if (panel != null) {
        for (int i = 0; i < panel.Children.Count; i++) {
          translate(a_root, panel.Children[i], a_strPath + ".Children[" + i + "]", a_visited);
        }
      }
      else if (decorator != null) {
        translate(a_root, decorator.Child, a_strPath + ".Child", a_visited);
      }
      else if (cc == null && (fe != null || d is FrameworkContentElement)) {
        // Other containers (tool bar trays, text elements, ...): named elements below them are
        // still found.
        int i = 0;
        foreach (object child in LogicalTreeHelper.GetChildren(d)) {
          translate(a_root, child, a_strPath + ".LogicalChildren[" + i + "]", a_visited);
          i++;
        }
      }
    }

    private void translateValue(DependencyObject a_root, object a_value, string a_strId, Action<string> a_setter, HashSet<object> a_visited) {
      // An empty property gets its text as well, so XAML may leave the texts to the language
      // file.
      if (a_value == null || a_value is string) {
        translateText(a_strId, a_setter);
      }
      else if (a_value is DependencyObject) {
        translate(a_root, a_value, a_strId, a_visited);
      }
    }

    private void translateText(string a_strId, Action<string> a_setter) {
      string strText = getString(a_strId);
      if (strText != a_strId) {
        a_setter(strText);
      }
    }

    private static string getName(DependencyObject a_object) {
      FrameworkElement fe = a_object as FrameworkElement;
      if (fe != null) {
        return fe.Name;
      }
      FrameworkContentElement fce = a_object as FrameworkContentElement;
      return fce != null ? fce.Name : null;
    }

    private static bool isNamedInScope(DependencyObject a_root, string a_strName, DependencyObject a_object) {
      FrameworkElement root = a_root as FrameworkElement;
      return root != null && root.FindName(a_strName) == a_object;
    }
  }
}
