// Stand-in for the Divelements SandDock docking library (not available): the options button of a
// window group asks for the menu to show.
using System;
using System.Windows.Controls;

namespace Divelements.SandDock {
  public class ShowWindowControlsEventArgs : EventArgs {
    public ShowWindowControlsEventArgs(DockableWindow a_window) {
      Window = a_window;
    }

    public DockableWindow Window { get; private set; }
    public ContextMenu ContextMenu { get; set; }
  }
}
