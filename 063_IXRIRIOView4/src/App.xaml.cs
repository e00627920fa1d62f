using System;
using System.Runtime;
using System.Windows;

using IXRIRIO;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4;

public partial class App : Application {
  /// <summary>
  /// Registers the docking library before any window is created, since the main window comes from
  /// the startup URI after this constructor runs.
  /// </summary>
  public App() {
    Divelements.SandDock.DockSite.ActivateProduct("YOUR-SANDDOCK-LICENSE-KEY");
  }

  /// <summary>
  /// Creates the program's objects before the startup URI opens the main window. Dialogs of the
  /// start (module chooser, user level) must not end the application when they close, so the
  /// application ends only explicitly until the main window exists; the first of these dialogs
  /// also must not stay the application's main window.
  /// </summary>
  protected override void OnStartup(StartupEventArgs e) {
    ShutdownMode shutdownMode = ShutdownMode;
    ShutdownMode = ShutdownMode.OnExplicitShutdown;
    base.OnStartup(e);
    try {
      if (!CProgramm.start(e.Args)) {
        Shutdown(0);
        return;
      }
    }
    catch (Exception x) {
      // a module that cannot be loaded ends the program with the reason
      CHandledExceptionDlg.show(x);
      Shutdown(1);
      return;
    }
    MainWindow = null;
    ShutdownMode = shutdownMode;
  }
}  // of class App
