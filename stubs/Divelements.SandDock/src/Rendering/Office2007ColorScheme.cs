// Stand-in for the Divelements SandDock docking library (not available): colour schemes.
namespace Divelements.SandDock.Rendering.Office2007 {
  public enum Office2007ColorScheme {
    Blue,
    Silver,
    Black
  }
}
