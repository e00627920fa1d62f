// Stand-in for the Divelements SandDock docking library (not available): a window shown in the
// document area of a DockSite.
namespace Divelements.SandDock {
  public class DocumentWindow : DockableWindow {
  }
}
