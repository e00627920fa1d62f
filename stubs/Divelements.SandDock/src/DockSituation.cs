// Stand-in for the Divelements SandDock docking library (not available): where a window is shown.
namespace Divelements.SandDock {
  public enum DockSituation {
    None,
    Docked,
    Document,
    Floating
  }
}
