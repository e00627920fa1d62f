// Stand-in for the Divelements SandDock docking library (not available): where a window may go.
namespace Divelements.SandDock {
  public class DockingRules {
    public DockingRules(bool a_bAllowTabbedDocument, bool a_bAllowFloat, bool a_bAllowTab) {
      AllowTabbedDocument = a_bAllowTabbedDocument;
      AllowFloat = a_bAllowFloat;
      AllowTab = a_bAllowTab;
      AllowDockLeft = true;
      AllowDockRight = true;
      AllowDockTop = true;
      AllowDockBottom = true;
    }

    public bool AllowTabbedDocument { get; set; }
    public bool AllowFloat { get; set; }
    public bool AllowTab { get; set; }
    public bool AllowDockLeft { get; set; }
    public bool AllowDockRight { get; set; }
    public bool AllowDockTop { get; set; }
    public bool AllowDockBottom { get; set; }
  }
}
