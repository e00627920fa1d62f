// Stand-in for the Divelements SandDock docking library (not available): how a window is opened.
namespace Divelements.SandDock {
  public enum WindowOpenMethod {
    OnScreen,
    OnScreenSelect,
    OnScreenActivate
  }
}
