using System.Runtime;
using System.Windows;

using IXRIRIO;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.Globals;
using IXRIRIO.GUIBaseFramework;
using IXRIRIO.LanguageResourceManager;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;

using TrovisView4Logic;

namespace IXRIRIO.View4;

public partial class App : Application {
  /// <summary>
  /// Registers the docking library before any window is created, since the main window comes from
  /// the startup URI after this constructor runs.
  /// </summary>
  public App() {
    Divelements.SandDock.DockSite.ActivateProduct("YOUR-SANDDOCK-LICENSE-KEY");
  }
}  // of class App
