// Stand-in for the Divelements SandDock docking library (not available): the top-level window
// that holds a floating WindowGroup.
using System;
using System.ComponentModel;
using System.Windows;

namespace Divelements.SandDock {
  internal class FloatingWindow : Window {
    private readonly WindowGroup m_group;
    private bool m_bClosingByCode;

    public FloatingWindow(WindowGroup a_group) {
      m_group = a_group;
      WindowStyle = WindowStyle.ToolWindow;
      ShowInTaskbar = false;
      Title = "";
      if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow != this) {
        Owner = Application.Current.MainWindow;
      }
      LocationChanged += boundsChanged;
      SizeChanged += boundsChanged;
    }

    internal void place(double a_left, double a_top, double a_width, double a_height) {
      Width = a_width;
      Height = a_height;
      if (double.IsNaN(a_left) || double.IsNaN(a_top)) {
        WindowStartupLocation = Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
      }
      else {
        Left = a_left;
        Top = a_top;
      }
      if (!IsVisible) {
        Show();
      }
    }

    internal void closeByCode() {
      if (m_bClosingByCode) {
        return;
      }
      m_bClosingByCode = true;
      Close();
    }

    protected override void OnClosing(CancelEventArgs e) {
      base.OnClosing(e);
      if (m_bClosingByCode) {
        return;
      }
      // Closing the floating window closes the windows in it.
      m_bClosingByCode = true;
      foreach (DockableWindow w in new System.Collections.Generic.List<DockableWindow>(m_group.Windows)) {
        w.Close();
      }
    }

    private void boundsChanged(object sender, EventArgs e) {
      if (IsVisible) {
        m_group.floatingBoundsChanged(new Rect(Left, Top, ActualWidth, ActualHeight));
      }
    }
  }
}
