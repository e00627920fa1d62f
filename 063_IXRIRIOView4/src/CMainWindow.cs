/*
 * Runs the main application window and ties its WPF controls to the shared objects in CProgramm.
 * The constructor does only early setup; Window_Loaded then calls init, which subscribes to
 * database and control-manager events, registers callbacks that let other code print, drag, flash
 * or locate elements, and builds add-on windows, menu entries, toolbar items and list columns.
 * Add-on items are gathered into order-sorted lists before insertion, and filterAddOns later shows
 * or hides them by user level and version. Layout is read from settings on load and written back
 * on closing. Language, user-level, version and online-mode events refresh the matching parts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using IXRIRIO.View4.Commands;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Divelements.SandDock;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4DatabasePrinter;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4SettingsManager;
using Divelements.SandDock.Rendering;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Windows.Data;

namespace IXRIRIO.View4 {

  public partial class CMainWindow : Window {
    // custom commands
    public static readonly DependencyProperty isViewContentMaximizedProperty = 
      DependencyProperty.Register(
      "isViewContentMaximized",
      typeof(bool),
      typeof(CMainWindow),
      new FrameworkPropertyMetadata(
        false,
        new PropertyChangedCallback(isViewContentMaximizedChanged)
      )
    );
    /// <summary>
    /// Static change callback of the dependency property. It forwards to the instance handler,
    /// which collapses the parameter list and unpins docked windows when the value becomes true,
    /// and restores both when it becomes false.
    /// </summary>
    private static void isViewContentMaximizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      ((CMainWindow)d).onIsViewContentMaximiedChanged();
    }
    /// <summary>
    /// Reset to false on every current-directory change. While it is true, setMainGridRowHeights
    /// and viewAreaGridRow_SizeChanged return early, so the maximized split is neither overwritten
    /// nor remembered.
    /// </summary>
    public bool isViewContentMaximized {
      get {
        return (bool)GetValue(isViewContentMaximizedProperty);
      }
      set {
        SetValue(isViewContentMaximizedProperty, value);
      }
    }

    /// <summary>
    /// Command instances shared by the whole class. Being static readonly, each is created once per
    /// process and is never replaced afterwards.
    /// </summary>
    public static readonly CDummyCommand dummyCommand = new CDummyCommand();
    public static readonly CZoomDialogCommand zoomDialogCommand = new CZoomDialogCommand();
    public static readonly CAboutInfoDialogCommand aboutInfoCommand = new CAboutInfoDialogCommand();

    public static readonly CSaveFileAsCommand saveFileAsCommand = new CSaveFileAsCommand();
    public static readonly CSaveFileCommand saveFileCommand = new CSaveFileCommand();
    public static readonly CLoadFileCommand loadFileCommand = new CLoadFileCommand();
    public static readonly CConvertVersionCommand convertVersionCommand = new CConvertVersionCommand();
    public static readonly CFolderUpCommand folderUpCommand = new CFolderUpCommand();
    public static readonly CCustomerDataCommand customerDataCommand = new CCustomerDataCommand();

    public static readonly CFilenameDialogCommand filenameDialogCommand = new CFilenameDialogCommand();

    public static readonly CNewFileCommand newFileCommand = new CNewFileCommand();
    public static readonly CCommunicationOptionsDialogCommand communicationOptionsDialogCommand = new CCommunicationOptionsDialogCommand();

    public static readonly CReadCompleteDeviceCommand readCompleteDeviceCommand = new CReadCompleteDeviceCommand();
    public static readonly CWriteCompleteDeviceCommand writeCompleteDeviceCommand = new CWriteCompleteDeviceCommand();
    public static readonly CLoadDefaultsCommand loadDefaultsCommand = new CLoadDefaultsCommand();
    public static readonly CUserLevelDialogCommand userLevelDialogCommand = new CUserLevelDialogCommand();
    public static readonly CSwitchOnlineModeCommand switchOnlineModeCommand = new CSwitchOnlineModeCommand();
    public static readonly CAnswerMessageBoxDialogCommand answerMessageBoxDialogCommand = new CAnswerMessageBoxDialogCommand();

    public static readonly CPrintCommand printCommand = new CPrintCommand();
    public static readonly CPrintViewContentCommand printViewContentCommand = new CPrintViewContentCommand();
    public static readonly CExportDialogCommand exportDialogCommand = new CExportDialogCommand();
    public static readonly CSendEMailCommand sendEMailCommand = new CSendEMailCommand();
    public static readonly CResetLayoutCommand resetLayoutCommand = new CResetLayoutCommand();

    public static readonly CAddressingCommand addressingCommand = new CAddressingCommand();

    /// <summary>
    /// The three help commands differ only by the integer passed to the constructor; what that
    /// value selects is decided inside CHelpCommand.
    /// </summary>
    public static readonly CHelpCommand helpCommand = new CHelpCommand(0);
    public static readonly CHelpCommand helpCommand2 = new CHelpCommand(1);
    public static readonly CHelpCommand helpCommand3 = new CHelpCommand(2);

    public static readonly CGoBackCommand goBackCommand = new CGoBackCommand();
    public static readonly CGoForwardCommand goForwardCommand = new CGoForwardCommand();

    /// <summary>
    /// True from the start of the going-online animation until the going-offline animation starts.
    /// It makes repeated notifications of the same mode return early. It also keeps the endless
    /// rotation, which is started when the fade-in completes, from starting after the window has
    /// already gone offline.
    /// </summary>
    private bool m_bOnlineAnimationRunning = false;
    /// <summary>
    /// Resource manager for the texts of the database menu. It is created lazily for the first
    /// visible menu row, from a file named after the module, and is switched to the current
    /// language on every rebuild.
    /// </summary>
    private CWPFLanguageResourceManager m_MENU_rm;
    private CDragAndDropAdorner m_dragAndDropAdorner;

    internal CDragAndDropAdorner dragAndDropAdorner {
      get {
        return m_dragAndDropAdorner;
      }
      set {
        m_dragAndDropAdorner = value;
      }
    }

    /// <summary>
    /// Dock windows keyed by add-on window guid. The main document window is entered as well, so an
    /// add-on can name its guid as mergeWithWindow.
    /// </summary>
    private Dictionary<Guid, DockableWindow> m_AddOnWindowsDict = new Dictionary<Guid, DockableWindow>();
    /// <summary>
    /// View-menu check items keyed by add-on window guid. They keep the check state in step when a
    /// window closes, and they are hidden for filtered add-ons.
    /// </summary>
    private Dictionary<Guid, MenuItem> m_AddOnWindowsViewMenuItemsDict = new Dictionary<Guid,MenuItem>();
    /// <summary>
    /// Add-on menu and toolbar elements keyed by element Name. Dictionary.Add throws on a duplicate
    /// Name; the per-item catch reports it, and the element is then not inserted.
    /// </summary>
    private Dictionary<string, FrameworkElement> m_AddOnMenuItemsDict = new Dictionary<string, FrameworkElement>();
    private Dictionary<string, FrameworkElement> m_AddOnToolBarItemsDict = new Dictionary<string, FrameworkElement>();
    /// <summary>
    /// View-menu check items keyed by toolbar name. Only toolbars created for add-ons get an entry;
    /// toolbars declared with the window have none.
    /// </summary>
    private Dictionary<string, MenuItem> m_AddOnToolbarsViewMenuItemsDict = new Dictionary<string, MenuItem>();

    /// <summary>
    /// Row heights of the view area and parameter list, remembered per directory after the user
    /// resizes the split. resetMainGridRowHeights clears both dictionaries, for example on a window
    /// resize or a layout reset.
    /// </summary>
    private Dictionary<IBaseDirectoryTreeNode, GridLength> m_viewAreaSizesDict = new Dictionary<IBaseDirectoryTreeNode, GridLength>();
    private Dictionary<IBaseDirectoryTreeNode, GridLength> m_parameterAreaSizesDict = new Dictionary<IBaseDirectoryTreeNode, GridLength>();
    /// <summary>
    /// Pinned state of each docked window, saved when view content is maximized and restored when
    /// it is un-maximized.
    /// </summary>
    private Dictionary<DockableWindow, bool> m_maximizePinDict = new Dictionary<DockableWindow, bool>();

    /// <summary>
    /// One-shot timer for the update check. init creates it with a 30000 ms due time and an
    /// infinite period, and its own callback disposes it.
    /// </summary>
    private Timer m_updatecheckTimer;

    /// <summary>
    /// Set by the first system preference change, so the theme is forced only once per run.
    /// </summary>
    private bool m_bThemeChanging = false;
    /// <summary>
    /// Window group that currently holds the main document window. Its template switches between a
    /// tabless one and the default, depending on how many windows the group contains.
    /// </summary>
    private WindowGroup m_ctrlMainWindowGroup;

    /// <summary>
    /// Elements generated from the database menu table. Keeping them lets the next rebuild remove
    /// exactly these from the device menu and the toolbar, leaving the fixed items in place.
    /// </summary>
    private List<FrameworkElement> m_DatabaseMenuItems = new List<FrameworkElement>();
    private List<Button> m_DatabaseMenuToolBarButtons = new List<Button>();

    /// <summary>
    /// Snapshot of the layout taken in Window_Loaded before the saved settings are applied.
    /// resetLayout re-applies this snapshot.
    /// </summary>
    private CUserLayoutSettings m_defaultLayoutSettings = new CUserLayoutSettings();
    /// <summary>
    /// Band index for the next toolbar created for an add-on. Each new toolbar takes the current
    /// value, which is then incremented, so the toolbars take indexes 1, 2, 3 and so on in order of
    /// creation.
    /// </summary>
    private int m_nMaxToolBarBandIndex = 1;
    /// <summary>
    /// Set once closing has been accepted. After that, every further Closing event is cancelled by
    /// Window_Closing.
    /// </summary>
    private bool m_bInClosing;
    /// <summary>
    /// Dispatcher timer at background priority that calls the control manager's fireEventsTick
    /// every 200 ms. Window_Closing stops it and drops it.
    /// </summary>
    private DispatcherTimer m_fireEventsTimer;
    /// <summary>
    /// Makes Window_Loaded run init and the layout loading only once, even if Loaded fires again.
    /// </summary>
    private bool m_bLoaded;
    /// <summary>
    /// Reentrancy guard for xmlFileChanged. Further change notifications that arrive while the
    /// reload prompt is open are ignored.
    /// </summary>
    private bool m_bInXMLFileChangedHandler;

    /// <summary>
    /// Does only what must happen before the window is shown: it hooks the user-level combo, hands
    /// the database an invoke wrapper for this window, adjusts the size, and sets the folder images
    /// of the directory type singleton. Everything else waits for init, which Window_Loaded calls.
    /// </summary>
    public CMainWindow() {
      InitializeComponent();

      // Subscribed here. updateUserLevelToolbarEntries detaches it while refilling the combo, so
      // that programmatic selection changes do not reach setUserLevel.
      m_ctrlUserLevelComboBox.SelectionChanged += m_ctrlUserLevelComboBox_SelectionChanged;

      CProgramm.database.invokeObject = (CWPFInvokeWrapper)this;

      pseudoMaximize();

      CNormalDirectoryType.singelton.closedFolderImage = FindResource("closedFolderImage") as ImageSource;
      CNormalDirectoryType.singelton.openFolderImage = FindResource("openFolderImage") as ImageSource;

      // SystemEvents is static, so this handler is called for preference changes anywhere in the
      // user session.
      SystemEvents.UserPreferenceChanging += SystemEvents_UserPreferenceChanging;
    }

    /// <summary>
    /// Forces the Office 2007 black scheme on the first notification only; later notifications find
    /// m_bThemeChanging set and do nothing.
    /// </summary>
    private void SystemEvents_UserPreferenceChanging(object sender, UserPreferenceChangingEventArgs e) {
      if (!m_bThemeChanging) {
        Themes.SetOffice2007Theme(Divelements.SandDock.Rendering.Office2007.Office2007ColorScheme.Black);
        m_bThemeChanging = true;
      }
    }

    /// <summary>
    /// When the configuration disables real maximizing, the window is set to Normal state and sized
    /// to the client rectangle from CScreenSizeHelper. Window_StateChanged calls this again
    /// whenever the user maximizes, so in that mode the window does not stay in the Maximized
    /// state.
    /// </summary>
    private void pseudoMaximize() {
      if (CApplicationConfig.noMaximize) {
        WindowState = WindowState.Normal;

        Rect clientRect = CScreenSizeHelper.getClientRect(this);
        Left = clientRect.Left;
        Top = clientRect.Top;
        Width = clientRect.Width;
        Height = clientRect.Height;
      }
    }

    /// <summary>
    /// Second-phase setup, run once from Window_Loaded. It connects the window to control-manager
    /// and database events and installs the edit delegates for string, value and combo parameters.
    /// It builds the language, user-level and add-on UI and starts the delayed update check. The
    /// root directory is set before the online-mode handlers are attached, and fireEvents runs
    /// before the add-ons are initialized.
    /// </summary>
    private void init() {
      CProgramm.applicationControlManager.invokeObject = (CWPFInvokeWrapper)this;
      CProgramm.applicationControlManager.currentDirectoryChangedEvent += applicationRemoteControlManager_currentDirectoryChangedEvent;
      CProgramm.applicationControlManager.fileNameChangedEvent += new EventHandler(applicationControlManager_fileNameChanged);
      CProgramm.applicationControlManager.versionChangedEvent += new EventHandler(versionTable_versionChangedEvent);
      CProgramm.applicationControlManager.communicationChangedEvent += ApplicationControlManager_communicationChangedEvent;
      CProgramm.applicationControlManager.printFrameworkElementCallback = printFrameworkElement;
      // Directory printing requested through the control manager always uses the default print
      // options.
      CProgramm.applicationControlManager.printDirectoryCallback = d => CPrintCommand.print(d, TPrintOptions.DEFAULT);
      CProgramm.applicationControlManager.exportFileDialogCallback = CExportDialogCommand.exportDialog;
      // Lets other code reopen the main document window by command name; openMainWindow queues the
      // actual open on the dispatcher.
      CProgramm.applicationControlManager.registerCommand("View4.OpenMainWindow", new MethodInvoker(openMainWindow));
      CProgramm.applicationControlManager.appClosingEvent += applicationControlManager_appClosingEvent;
      CProgramm.applicationControlManager.compatibilityRangeUsedEvent += compatibilityRangeUsed;

      updateWindowTitle();

      CProgramm.database.xmlFileChangedEvent += database_xmlFileChangedEvent;

      loadLanguageImages();
      updateLanguage();
      updateLanguagesMenuItems();
      updateUserLevelToolbarEntries();
      m_ctrlInfoBar.updateInfoBar();

      // Navigation starts at the root node of the current tree table.
      CProgramm.applicationControlManager.setCurrentDirectory(((CBaseDatabase)CProgramm.database).currentTreeTable.rootNode as CTV4DirectoryTreeNode);
      CTV4StringParameter.editDelegate = editStringParameter;
      CTV4ValueParameter.editDelegate = editValueParameter;
      CTV4ComboParameter.editDelegate = editComboParameter;
      ((CBaseDatabase)CProgramm.database).userLevelChangedEvent += database_userLevelChangedEvent;
      CProgramm.applicationControlManager.isOnlineModeChangedEvent += applicationControlManager_isOnlineModeChangedEvent;
      CProgramm.applicationControlManager.onlineModeProblemEvent += communicationThread_onlineModeProblemEvent;
      // Called after every handler above is attached, so events it raises reach this window.
      CProgramm.applicationControlManager.fireEvents();

      // The drag-and-drop manager works on the visual child named m_ctrlMainDockPanel, found by
      // name in this window's visual tree.
      CDragNDropManager.dragNDropManager.init(CVisualExtention.getVisualChildByName(this, "m_ctrlMainDockPanel") as UIElement);
      CProgramm.applicationControlManager.doDragNDropCallback = doDragNDrop;
      CProgramm.applicationControlManager.flashGUIElementsEvent += applicationControlManager_flashGUIElementsEvent;
      CProgramm.applicationControlManager.getGUIElementRectCallback = getGUIElementRect;
      CProgramm.applicationControlManager.getTreeNodeRectCallback = getTreeNodeRect;
      CProgramm.applicationControlManager.focusTreeNodeCallback = focusTreeNode;

      // Add-ons are built before the database menu and help entries. initAddOns ends with
      // filterAddOns, which reads the user level and the version number from the database.
      initAddOns();
      updateDatabaseMenuAndToolbarEntries();
      updateDatabaseHelpMenuEntries();
      updateAddressingMenuItem();

      CRecentFileList.setUpdateMenu(m_ctrlRecentFileListFileMenuItem, recentFileMenu_Click);

      CProgramm.applicationControlManager.resetLayoutEvent += new EventHandler(applicationControlManager_resetLayoutEvent);
      // Due once after 30 seconds. A System.Threading.Timer calls checkForUpdates on a thread-pool
      // thread, not on the UI thread.
      m_updatecheckTimer = new Timer(checkForUpdates, null, 30000, Timeout.Infinite);
    }

    /// <summary>
    /// The addressing entry depends on the communication setup, so it is re-evaluated whenever the
    /// communication changes.
    /// </summary>
    private void ApplicationControlManager_communicationChangedEvent(object sender, EventArgs e) {
      updateAddressingMenuItem();
    }

    /// <summary>
    /// Tells the user that a compatibility range was used, unless the version conversion mode is
    /// ignore. The message box is routed through the invoke wrapper of this window.
    /// </summary>
    private void compatibilityRangeUsed(object sender, EventArgs e) {
      if (CProgramm.applicationControlManager.versionConversionMode == VersionConversionMode.ignore) {
        return;
      }

      ((CWPFInvokeWrapper)this).invoke(new MethodInvoker(() => {
        CMessageBox.Show(
          CGUIResourceManager.resourceManager.getString("strCompatibleRangeUsed"),
          CGUIResourceManager.resourceManager.getString("strCompatibleRangeUsedDesc"),
          CProgramm.database.applicationTitle,
          MessageBoxButtons.OK,
          MessageBoxIcon.Information,
          MessageBoxDefaultButton.Button1,
          this
        );
      }));
    }

    /// <summary>
    /// Runs once on a thread-pool thread and first disposes its own timer. If an optional update
    /// assembly exists in the common program files folder, it loads the assembly by path. It then
    /// creates its update-manager type and calls checkForUpdates on it through reflection, passing
    /// a product label and the database language. Every exception is swallowed, so a missing
    /// assembly, type or method has no visible effect.
    /// </summary>
    private void checkForUpdates(object state) {
      m_updatecheckTimer.Dispose();
      m_updatecheckTimer = null;

      try {
        string fileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\SIT\SITEx.dll";
        // A 64-bit process on a 64-bit system uses the x86 common files folder instead, because
        // CommonProgramFiles would resolve to the 64-bit folder there.
        if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess) {
          fileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) + @"\SIT\SITEx.dll";
        }
        if (File.Exists(fileName)) {
          Assembly x = Assembly.LoadFrom(fileName);
          Type onlineUpdateManagerType = x.GetType("IXRIRIO.SIT.COnlineUpdateManager");
          object onlineUpdateManager = Activator.CreateInstance(onlineUpdateManagerType);
          // The label joins a fixed prefix with the part of moduleFullKey before the first
          // backslash; for example, a key "A\B" contributes "A". A key without a backslash is used
          // whole.
          onlineUpdateManagerType.InvokeMember("checkForUpdates", BindingFlags.InvokeMethod, null, onlineUpdateManager, new object[] { "TROVIS-VIEW 4 " + CProgramm.database.moduleFullKey.Split('\\')[0], CProgramm.database.language });
        }
      }
      catch {
        // ignore exceptions
      }
    }


    /// <summary>
    /// Each init step can remove add-ons whose properties throw. Later steps and filterAddOns
    /// therefore only see the add-ons that survived the earlier steps.
    /// </summary>
    private void initAddOns() {
      initAddOnWindows();
      initAddOnMenuEntries();
      initAddOnToolBarItems();
      initAddOnListViewColumns();
      // we need the new database to be fully initialized before we can filter them...
      filterAddOns();
    }

    /// <summary>
    /// Works in two passes. First the toolbar items of all add-ons are gathered into a SortedList
    /// keyed by order; then they are inserted in ascending order, so an item can be placed next to
    /// one with a lower order through nextName. Equal orders move up to the next free key: orders
    /// 5, 5, 6 become keys 5, 6, 7, and items keep their arrival order among ties.
    /// </summary>
    private void initAddOnToolBarItems() {
      m_AddOnToolBarItemsDict.Clear();
      SortedList<int, IAddOnToolBarItem> orderedToolBarItemsList = new SortedList<int, IAddOnToolBarItem>();
      // first collect and sort all the toolbar items to be added
      for (int i = 0; i < CProgramm.applicationControlManager.addOns.Count; i++) {
        ITV4AddOn addOn = CProgramm.applicationControlManager.addOns[i];
        try {
          if (addOn.addOnToolBarItems == null) {
            continue;
          }
          foreach (IAddOnToolBarItem toolbarItem in addOn.addOnToolBarItems) {
            int val = toolbarItem.order;

            if (orderedToolBarItemsList.ContainsKey(val)) {
              // find an unused value for the order
              while (orderedToolBarItemsList.ContainsKey(val)) {
                val++;
              }
            }
            orderedToolBarItemsList.Add(val, toolbarItem);
          }
        }
        catch (Exception x) {
          // An add-on whose items throw is reported and removed from the shared add-on list. i is
          // stepped back so that the next add-on, which now sits at the same index, is not
          // skipped. Items collected from that add-on before the exception stay in the sorted
          // list.
          CHandledExceptionDlg.show(x);
          CProgramm.applicationControlManager.addOns.RemoveAt(i);
          i--;
        }
      }
      // now do the actual adding to the GUI
      foreach (IAddOnToolBarItem toolbarItem in orderedToolBarItemsList.Values) {
        try {
          // Items are keyed by Name in m_AddOnToolBarItemsDict. A nameless item throws here, and a
          // duplicate Name throws in Add; the catch reports either case, and the item is not
          // inserted.
          if (string.IsNullOrEmpty(((FrameworkElement)toolbarItem.toolBarItem).Name)) {
            throw new Exception("AddOn Toolbars must have a Name!");
          }
          m_AddOnToolBarItemsDict.Add(((FrameworkElement)toolbarItem.toolBarItem).Name, (FrameworkElement)toolbarItem.toolBarItem);
          // Both toolbar trays are searched by name. If no toolbar has that name, a new one is
          // created in the main tray together with a checkable entry in the toolbar visibility
          // menu.
          ToolBar t = findToolbarByName(toolbarItem.toolBarName);
          if (t == null) {
            // create a new toolbar
            t = new ToolBar();
            t.BandIndex = m_nMaxToolBarBandIndex;
            m_nMaxToolBarBandIndex++;
            t.Name = toolbarItem.toolBarName;
            t.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Continue);
            m_ctrlMainToolBarTray.ToolBars.Add(t);

            // also add an entry in the main toolbar visiblity menu
            MenuItem m = new MenuItem();
            Binding b = new Binding();
            b.Source = toolbarItem;
            b.Path = new PropertyPath("toolBarTitle");
            // The header binds to toolBarTitle of the item that caused the toolbar to be created,
            // so the menu text follows that object.
            m.SetBinding(MenuItem.HeaderProperty, b);
            m.Tag = t;
            m.IsChecked = true;
            m.IsCheckable = true;
            m.Checked += new RoutedEventHandler(addOnToolBarViewMenuItem_Checked);
            m.Unchecked += new RoutedEventHandler(addOnToolBarViewMenuItem_Unchecked);
            // The menu item's Name is built from the toolbar name; getLayout and
            // applyViewMenuItemLayout store its check state under this Name.
            m.Name = toolbarItem.toolBarName + "VisiblityMenuItem";
            m_ctrlToolBarMenuItemsMenuItem.Items.Add(m);
            m_AddOnToolbarsViewMenuItemsDict.Add(t.Name, m);

          }
          // Placement relative to a named sibling: the sibling's index plus nextOffset, clamped to
          // 0..Count. For example, a sibling at index 3 with offset 1 inserts at 4, directly after
          // it; offset 0 inserts before it; offset -9 clamps to 0. Without such a sibling, the
          // item is appended.
          FrameworkElement e = findToolBarElementByName(t, toolbarItem.nextName);
          if (e != null) {
            int index = t.Items.IndexOf(e) + toolbarItem.nextOffset;
            if (index < 0) {
              index = 0;
            }
            if (index > t.Items.Count) {
              index = t.Items.Count;
            }
            t.Items.Insert(index, toolbarItem.toolBarItem);
          }
          else {
            t.Items.Add(toolbarItem.toolBarItem);
          }
          // Buttons without a style of their own get grayButtonStyle from the toolbar dock panel's
          // resources.
          if ((toolbarItem.toolBarItem is Button) && (((FrameworkElement)toolbarItem.toolBarItem).Style == null)) {
            ((FrameworkElement)toolbarItem.toolBarItem).Style = (Style)m_ctrlToolBarDockPanel.FindResource("grayButtonStyle");
          }
        }
        catch (Exception x) {
          CHandledExceptionDlg.show(x);
        }
      }
    }

    /// <summary>
    /// Uses the same two-pass, order-sorted scheme as the toolbar items. Here, though, the Name
    /// check runs while collecting, so a nameless menu item removes its whole add-on. Each item
    /// goes under the element whose Name equals parentMenuItemName, searched through the whole main
    /// menu. If no parent is found, the item is registered in m_AddOnMenuItemsDict but never shown.
    /// </summary>
    private void initAddOnMenuEntries() {
      m_AddOnMenuItemsDict.Clear();
      SortedList<int, IAddOnMenuItem> orderedMenuItemsList = new SortedList<int, IAddOnMenuItem>();
      // first collect and sort all the menu items to be added
      for (int i = 0; i < CProgramm.applicationControlManager.addOns.Count; i++) {
        ITV4AddOn addOn = CProgramm.applicationControlManager.addOns[i];
        try {
          if (addOn.addOnMenuItems == null) {
            continue;
          }
          foreach (IAddOnMenuItem menuItem in addOn.addOnMenuItems) {
            if (string.IsNullOrEmpty(((FrameworkElement)menuItem.menuItem).Name)) {
              throw new Exception("AddOn MenuItems must have a Name!");
            }
            int val = menuItem.order;

            if (orderedMenuItemsList.ContainsKey(val)) {
              // find an unused value for the order
              while (orderedMenuItemsList.ContainsKey(val)) {
                val++;
              }
            }
            orderedMenuItemsList.Add(val, menuItem);
          }
        }
        catch (Exception x) {
          CHandledExceptionDlg.show(x);
          CProgramm.applicationControlManager.addOns.RemoveAt(i);
          i--;
        }
      }
      // now do the actual adding to the GUI
      foreach (IAddOnMenuItem menuItem in orderedMenuItemsList.Values) {
        try {
          m_AddOnMenuItemsDict.Add(((FrameworkElement)menuItem.menuItem).Name, (FrameworkElement)menuItem.menuItem);
          ItemsControl p = findMenuItemByName(m_ctrlMainMenu, menuItem.parentMenuItemName);
          if (p != null) {
            // nextName is searched below the parent, and the parent itself matches too. If the
            // element found is not a direct child of the parent, IndexOf returns -1, so the index
            // becomes nextOffset - 1, clamped to the valid range.
            ItemsControl e = findMenuItemByName(p, menuItem.nextName);
            if (e != null) {
              int index = p.Items.IndexOf(e) + menuItem.nextOffset;
              if (index < 0) {
                index = 0;
              }
              if (index > p.Items.Count) {
                index = p.Items.Count;
              }
              p.Items.Insert(index, menuItem.menuItem);
            }
            else {
              p.Items.Add(menuItem.menuItem);
            }
          }
        }
        catch (Exception x) {
          CHandledExceptionDlg.show(x);
        }
      }
    }

    /// <summary>
    /// Uses the same collect-and-sort scheme for extra parameter-list columns; each column is
    /// handed to the list view in ascending order of its key.
    /// </summary>
    private void initAddOnListViewColumns() {
      SortedList<int, IAddOnListViewColumn> orderedListViewColumnsList = new SortedList<int, IAddOnListViewColumn>();
      // first collect and sort all the menu items to be added
      for (int i = 0; i < CProgramm.applicationControlManager.addOns.Count; i++) {
        ITV4AddOn addOn = CProgramm.applicationControlManager.addOns[i];
        try {
          if (addOn.addOnListViewColumns == null) {
            continue;
          }
          foreach (IAddOnListViewColumn listViewColumn in addOn.addOnListViewColumns) {
            int val = listViewColumn.order;

            if (orderedListViewColumnsList.ContainsKey(val)) {
              // find an unused value for the order
              while (orderedListViewColumnsList.ContainsKey(val)) {
                val++;
              }
            }
            orderedListViewColumnsList.Add(val, listViewColumn);
          }
        }
        catch (Exception x) {
          CHandledExceptionDlg.show(x);
          CProgramm.applicationControlManager.addOns.RemoveAt(i);
          i--;
        }
      }
      // now do the actual adding to the GUI
      foreach (IAddOnListViewColumn listViewColumn in orderedListViewColumnsList.Values) {
        try {
          m_ctrlParameterListView.insertListViewColumn(listViewColumn);
        }
        catch (Exception x) {
          CHandledExceptionDlg.show(x);
        }
      }
    }

    /// <summary>
    /// Wraps each add-on window's content in a SandDock DockableWindow and derives its docking
    /// rules from the allowedDocking flags. The window is placed by defaultDock: either merged into
    /// the group of the window named by mergeWithWindow, or put in a new group in one of the split
    /// containers. Each window gets a checkable View-menu item, and windows flagged dockMaximized
    /// are floated only after all windows have been placed.
    /// </summary>
    private void initAddOnWindows() {
      // Window items are inserted after the info bar item. The index advances after each window,
      // so the entries appear in ascending order.
      int nextInsertIndexForViewMenuItem = m_ctrlViewMenuItem.Items.IndexOf(m_ctrlInfoBarViewMenuItem) + 1;
      m_AddOnWindowsDict.Clear();

      // Registered first so add-ons can merge with the main document window by its guid.
      m_AddOnWindowsDict.Add(m_ctrlMainDocumentWindow.Guid, m_ctrlMainDocumentWindow);

      List<WindowGroup> maximizedGroups = new List<WindowGroup>();
      SortedList<int, IAddOnWindow> orderedWindowList = new SortedList<int, IAddOnWindow>();
      // first collect and sort all the windows to be added
      for (int i = 0; i < CProgramm.applicationControlManager.addOns.Count; i++) {
        ITV4AddOn addOn = CProgramm.applicationControlManager.addOns[i];
        try {
          if (addOn.addOnWindows == null) {
            continue;
          }
          foreach (IAddOnWindow window in addOn.addOnWindows) {
            int val = window.order;

            if (orderedWindowList.ContainsKey(val)) {
              // find an unused value for the order
              while (orderedWindowList.ContainsKey(val)) {
                val++;
              }
            }
            orderedWindowList.Add(val, window);
          }
        }
        catch (Exception x) {
          CHandledExceptionDlg.show(x);
          CProgramm.applicationControlManager.addOns.RemoveAt(i);
          i--;
        }
      }
      // now do the actual adding to the GUI
      foreach (IAddOnWindow window in orderedWindowList.Values) {
        try {
          // create the realy Dockable window that contains the IAddOnWindow's content
          DockableWindow d = new DockableWindow();
          // The floating and multi-dock arguments and each side permission are read from single
          // allowedDocking bits. For example, dockLeft|floating allows floating and docking on the
          // left only.
          DockingRules dr = new DockingRules(true, ((window.allowedDocking & TDockSituations.floating) == TDockSituations.floating), ((window.allowedDocking & TDockSituations.multiDock) == TDockSituations.multiDock));
          dr.AllowDockTop = (window.allowedDocking & TDockSituations.dockTop) == TDockSituations.dockTop;
          dr.AllowDockLeft = (window.allowedDocking & TDockSituations.dockLeft) == TDockSituations.dockLeft;
          dr.AllowDockBottom = (window.allowedDocking & TDockSituations.dockBottom) == TDockSituations.dockBottom;
          dr.AllowDockRight = (window.allowedDocking & TDockSituations.dockRight) == TDockSituations.dockRight;
          d.DockingRules = dr;
          d.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Continue);
          d.Child = (FrameworkElement)window.frameworkElement;
          // The title binding removes underscores through CRemoveUnderscoreConverter. The
          // View-menu header binds the same windowTitle without a converter.
          Binding b = new Binding() { Source = window, Path = new PropertyPath("windowTitle"), Converter = new CRemoveUnderscoreConverter() };
          d.SetBinding(DockableWindow.TitleProperty, b);
          d.Tag = window;
          // This check comes after the dock window is built but before it is registered or placed.
          // A window with an empty guid is therefore reported and left out entirely.
          if (window.guid == Guid.Empty) {
            throw new Exception("The guid of an AddOn window must not be empty!");
          }
          d.Guid = window.guid;
          // A duplicate guid makes Add throw here, so the window is reported and gets neither a
          // place nor a menu item.
          m_AddOnWindowsDict.Add(window.guid, d);
          d.DockSituationChanged += dockWindow_DockSituationChanged;
          d.Closed += dockWindow_Closed;

          System.Windows.Size requestedSize = window.requestedSize.toSize();
          d.FloatingSize = requestedSize;
          // Only the side and floating bits select the placement; dockMaximized is tested
          // separately. A value of 0 falls into the left case, and a combination of two sides
          // matches no case and throws.
          TDockSituations dockSituation = window.defaultDock & (TDockSituations.dockLeft | TDockSituations.dockTop | TDockSituations.dockBottom | TDockSituations.dockRight | TDockSituations.floating);
          bool dockSituationMaximize = (window.defaultDock & TDockSituations.dockMaximized) == TDockSituations.dockMaximized;

          // A window can only merge with the main window or with a window of lower order, because
          // only those are already registered. Otherwise it gets a new group.
          if (m_AddOnWindowsDict.ContainsKey(window.mergeWithWindow)) {
            // handle merging with other windows here
            WindowGroup wg = m_AddOnWindowsDict[window.mergeWithWindow].Parent as WindowGroup;
            wg.Windows.Add(d);
            applyTooltipsToWindowGroup(wg);

            SplitContainer sc = wg.Parent as SplitContainer;
            // When the window is merged into a docked side, that side's content size grows to the
            // requested height (top and bottom) or width (left and right) if that is larger; it
            // never shrinks. For example, a bottom size of 150 and a requested height of 200 give
            // 200.
            if (sc == m_ctrlBottomSplitContainer && requestedSize.Height > (double)m_ctrlBottomSplitContainer.GetValue(DockSite.ContentSizeProperty)) {
              m_ctrlBottomSplitContainer.SetValue(DockSite.ContentSizeProperty, requestedSize.Height);
            }
            if (sc == m_ctrlTopSplitContainer && requestedSize.Height > (double)m_ctrlTopSplitContainer.GetValue(DockSite.ContentSizeProperty)) {
              m_ctrlTopSplitContainer.SetValue(DockSite.ContentSizeProperty, requestedSize.Height);
            }
            if (sc == m_ctrlLeftSplitContainer && requestedSize.Width > (double)m_ctrlLeftSplitContainer.GetValue(DockSite.ContentSizeProperty)) {
              m_ctrlLeftSplitContainer.SetValue(DockSite.ContentSizeProperty, requestedSize.Width);
            }
            if (sc == m_ctrlRightSplitContainer && requestedSize.Width > (double)m_ctrlRightSplitContainer.GetValue(DockSite.ContentSizeProperty)) {
              m_ctrlRightSplitContainer.SetValue(DockSite.ContentSizeProperty, requestedSize.Width);
            }
          }
          else {
            // add a new window group to the corresponding split container
            WindowGroup wg = new WindowGroup();
            wg.Windows.Add(d);
            applyTooltipsToWindowGroup(wg);

            switch (dockSituation) {
              case 0:
              case TDockSituations.dockLeft:
                // New groups enlarge their side in the same way, except for windows that will be
                // floated maximized.
                if (requestedSize.Width > (double)m_ctrlLeftSplitContainer.GetValue(DockSite.ContentSizeProperty) && !dockSituationMaximize) {
                  m_ctrlLeftSplitContainer.SetValue(DockSite.ContentSizeProperty, requestedSize.Width);
                }
                m_ctrlLeftSplitContainer.Children.Add(wg);
                break;
              case TDockSituations.dockTop:
                if (requestedSize.Height > (double)m_ctrlTopSplitContainer.GetValue(DockSite.ContentSizeProperty) && !dockSituationMaximize) {
                  m_ctrlTopSplitContainer.SetValue(DockSite.ContentSizeProperty, requestedSize.Height);
                }
                m_ctrlTopSplitContainer.Children.Add(wg);
                break;
              case TDockSituations.dockBottom:
                if (requestedSize.Height > (double)m_ctrlBottomSplitContainer.GetValue(DockSite.ContentSizeProperty) && !dockSituationMaximize) {
                  m_ctrlBottomSplitContainer.SetValue(DockSite.ContentSizeProperty, requestedSize.Height);
                }
                m_ctrlBottomSplitContainer.Children.Add(wg);
                break;
              case TDockSituations.dockRight:
                if (requestedSize.Width > (double)m_ctrlRightSplitContainer.GetValue(DockSite.ContentSizeProperty) && !dockSituationMaximize) {
                  m_ctrlRightSplitContainer.SetValue(DockSite.ContentSizeProperty, requestedSize.Width);
                }
                m_ctrlRightSplitContainer.Children.Add(wg);
                break;
              // Floating windows start as a group in the main split container.
              case TDockSituations.floating:
                m_ctrlMainSplitContainer.Children.Add(wg);
                break;
              default:
                throw new Exception("Invalid Value for defaultDock");
            }
            if (dockSituationMaximize) {
              maximizedGroups.Add(wg);
            }
          }

          // now add an entry in the view menu for this window
          MenuItem m = new MenuItem();
          Binding b2 = new Binding();
          b2.Source = window;
          b2.Path = new PropertyPath("windowTitle");
          m.SetBinding(MenuItem.HeaderProperty, b2);
          // The Name contains the guid as 32 hex digits without hyphens. It is stable across runs,
          // and the layout stores the item's check state under it.
          m.Name = "m_ctrlWindow_" + window.guid.ToString("N") + "_MenuItem";
          m.Tag = window;
          m.IsCheckable = true;
          m.IsChecked = true;
          m.Checked += new RoutedEventHandler(addOnWindowViewMenuItem_Checked);
          m.Unchecked += new RoutedEventHandler(addOnWindowViewMenuItem_Unchecked);
          m_ctrlViewMenuItem.Items.Insert(nextInsertIndexForViewMenuItem, m);
          m_AddOnWindowsViewMenuItemsDict.Add(window.guid, m);
          nextInsertIndexForViewMenuItem++;

          // and add an event Handler for window visiblity
          window.visiblityRequestedEvent += new EventHandler(addOnWindow_visiblityRequestedEvent);
        }
        catch (Exception x) {
          CHandledExceptionDlg.show(x);
        }
      }
      // really *process* the maximize after all windows have been initialized
      double location = 200.0;
      double locationTop = 200.0;
      foreach (WindowGroup group in maximizedGroups) {
        location += 50.0;
        locationTop += 50.0;
        group.Float(new Rect(new Point(location, locationTop), new Size(group.Width + 16, group.Height + 34)), WindowOpenMethod.OnScreenSelect);
      }
    }

    /// <summary>
    /// Applies the template so that its named parts exist, then sets localized tooltips on the
    /// close, pin and options buttons. Each later part is only looked up if the one before it was
    /// found, so a template without a close button gets no tooltips at all.
    /// </summary>
    private void applyTooltipsToWindowGroup(WindowGroup a_windowGroup) {
      a_windowGroup.ApplyTemplate();
      FrameworkElement f;
      f = (FrameworkElement)CVisualExtention.getVisualChildByName(a_windowGroup, "PART_CloseButton");
      if (f != null) {
        f.ToolTip = CGUIResourceManager.resourceManager.getString("strGroupWindowCloseToolTip");
        f = (FrameworkElement)CVisualExtention.getVisualChildByName(a_windowGroup, "PART_PinButton");
        if (f != null) {
          f.ToolTip = CGUIResourceManager.resourceManager.getString("strGroupWindowPinToolTip");
          f = (FrameworkElement)CVisualExtention.getVisualChildByName(a_windowGroup, "PART_OptionsButton");
          if (f != null) {
            f.ToolTip = CGUIResourceManager.resourceManager.getString("strGroupWindowOptionsToolTip");
          }
        }
      }
    }

    /// <summary>
    /// The addressing entry is shown only when the current protocol table has an address and the
    /// communication manager offers an addressing dialog. Its header is the dialog name followed by
    /// "...".
    /// </summary>
    private void updateAddressingMenuItem() {
      if (((CBaseDatabase)CProgramm.database).currentMainTable.currentSdcProtocolTable.address != null && CProgramm.applicationControlManager.communicationManager.hasAddressingDialog) {
        m_ctrlAddressingMenuItem.Visibility = Visibility.Visible;
        m_ctrlAddressingMenuItem.Header = CProgramm.applicationControlManager.communicationManager.addressingDialogName + "...";
      }
      else {
        m_ctrlAddressingMenuItem.Visibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Rebuilds the device menu entries and toolbar buttons defined by the database menu table. The
    /// elements generated last time are removed first. Each visible row then becomes a separator or
    /// a menu item, and rows flagged as buttons also get a 32x32 toolbar button that shares the
    /// same CMENUEntryExecuteCommand. Texts come from the module's menu resource file; button
    /// tooltips use the row name with a _Tooltip suffix.
    /// </summary>
    private void updateDatabaseMenuAndToolbarEntries() {
      // first clear all the menu entries and all the toolbar buttons...
      foreach (FrameworkElement mi in m_DatabaseMenuItems) {
        m_ctrlDeviceMenuItem.Items.Remove(mi);
      }
      m_DatabaseMenuItems.Clear();

      foreach (Button t in m_DatabaseMenuToolBarButtons) {
        m_ctrlDatabaseMenuEntriesToolBar.Items.Remove(t);
      }
      m_DatabaseMenuToolBarButtons.Clear();

      int nrOfMENUEntriesVisible = 0;
      // second create the Menu
      if (((CBaseDatabase)CProgramm.database).currentMenuTable != null) {
        // An existing resource manager is switched to the current language before any text is read
        // from it.
        if (m_MENU_rm != null) {
          m_MENU_rm.setLanguage(CGUIResourceManager.language);
        }

        for (int i = 0; i < ((CBaseDatabase)CProgramm.database).currentMenuTable.names.Length; i++) {
          if (((CBaseDatabase)CProgramm.database).currentMenuTable.isVisible(i)) {

            ImageSource img = null;
            // Created only when a visible row exists, so a module without visible rows never opens
            // its menu resource file.
            if (m_MENU_rm == null) {
              m_MENU_rm = new CWPFLanguageResourceManager(string.Format("{0}_Menu.xml", CProgramm.database.moduleName));
              m_MENU_rm.setLanguage(CGUIResourceManager.language);
            }
            // Separator rows get no image.
            if (!((CBaseDatabase)CProgramm.database).currentMenuTable.isSeparator(i)) {
              img = getMENUImage(i);
            }
            System.Windows.Input.ICommand cmd = new CMENUEntryExecuteCommand(i);
            if (((CBaseDatabase)CProgramm.database).currentMenuTable.isButton(i)) {
              Button t = new Button();
              t.Height = 32;
              t.Width = 32;
              t.ToolTip = m_MENU_rm.getString(((CBaseDatabase)CProgramm.database).currentMenuTable.names[i] + "_Tooltip");
              t.Content = new Image() { Source = img };
              t.Command = cmd;
              m_ctrlDatabaseMenuEntriesToolBar.Items.Add(t);
              m_DatabaseMenuToolBarButtons.Add(t);
            }
            // Every visible row is counted, separators included.
            nrOfMENUEntriesVisible += 1;
            if (((CBaseDatabase)CProgramm.database).currentMenuTable.isSeparator(i)) {
              FrameworkElement s = new Separator();
              m_DatabaseMenuItems.Add(s);
              m_ctrlDeviceMenuItem.Items.Add(s);
            }
            else {
              MenuItem mi = new MenuItem();
              mi.Header = m_MENU_rm.getString(((CBaseDatabase)CProgramm.database).currentMenuTable.names[i]);
              mi.Command = cmd;
              if (img != null) {
                mi.Icon = new Image() { Source = img, Width = 16, Height = 16 };
              }
              m_DatabaseMenuItems.Add(mi);
              m_ctrlDeviceMenuItem.Items.Add(mi);
            }
          }
        }
      }
      // When at least one entry is visible, the fixed separator is moved directly before the first
      // generated element, m_DatabaseMenuItems[0]. Removing it first keeps the separator from
      // being in the collection twice.
      if (nrOfMENUEntriesVisible > 0) {
        this.m_ctrlMENUDeviceMenuSeparator.Visibility = Visibility.Visible;
        m_ctrlDeviceMenuItem.Items.Remove(m_ctrlMENUDeviceMenuSeparator);
        m_ctrlDeviceMenuItem.Items.Insert(m_ctrlDeviceMenuItem.Items.IndexOf(m_DatabaseMenuItems[0]), m_ctrlMENUDeviceMenuSeparator);
      }
      else {
        this.m_ctrlMENUDeviceMenuSeparator.Visibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Rebuilds the documentation submenu from CHelpFileManager's entries. Ampersands in names
    /// become underscores. Web links get the fileWorldImage icon and other entries the filePdfImage
    /// icon, and each entry is kept in Tag for HelpMenuItem_Click.
    /// </summary>
    private void updateDatabaseHelpMenuEntries() {
      m_ctrlDocumentationHelpMenuItem.Items.Clear();
      CHelpFileManager helpManager = new CHelpFileManager(CProgramm.database);
      List<CHelpEntry> helpEntries = helpManager.getHelpEntries();

      foreach (CHelpEntry helpEntry in helpEntries) {
        MenuItem helpMenuItem = new MenuItem() { Header = helpEntry.name.Replace('&', '_') };
        if (helpEntry.isHttpLink) {
          helpMenuItem.Icon = new Image() { Source = (ImageSource)FindResource("fileWorldImage"), Height= 16 };
        } else {
          helpMenuItem.Icon = new Image() { Source = (ImageSource)FindResource("filePdfImage"), Height = 16 };
        }
        helpMenuItem.Tag = helpEntry;
        helpMenuItem.Click += new RoutedEventHandler(HelpMenuItem_Click);
        m_ctrlDocumentationHelpMenuItem.Items.Add(helpMenuItem);
      }
    }

    private void updateLanguage() {
      CGUIResourceManager.resourceManager.translateControl(this);
    }

    /// <summary>
    /// For each available language, a XAML resource dictionary named by its three-letter ISO code
    /// is merged from the install folder, if the file exists. updateLanguagesMenuItems later looks
    /// up an image resource under that same code.
    /// </summary>
    private void loadLanguageImages() {
      foreach (CultureInfo ci in CGUIResourceManager.resourceManager.getAvailableLanguages()) {
        string filename = Path.Combine(CWindowsSettingsManagerProvider.trovisViewInstallPath, ci.ThreeLetterISOLanguageName + ".xaml");
        if (File.Exists(filename)) {
          using (FileStream fs = File.OpenRead(filename)) {
            ResourceDictionary dict = System.Windows.Markup.XamlReader.Load(fs) as ResourceDictionary;
            this.Resources.MergedDictionaries.Add(dict);
          }
        }
      }
    }

    /// <summary>
    /// Capitalizes the first character using the culture's own casing rules; for example,
    /// "français" becomes "Français". Names shorter than two characters are returned unchanged.
    /// </summary>
    private static string getLanguageNativeName(CultureInfo a_cultureInfo) {
      string res = a_cultureInfo.NativeName;
      if (res.Length < 2) {
        return res;
      }
      res = char.ToUpper(res[0], a_cultureInfo) + res.Substring(1);
      return res;
    }

    /// <summary>
    /// Builds one menu item per available language that has an image resource keyed by its
    /// three-letter code; languages without such an image get no entry. The current language is
    /// checked, and a small italic note is added when the loaded module lacks that language.
    /// </summary>
    private void updateLanguagesMenuItems() {
      m_ctrlLanguageOptionMenuItem.Items.Clear();
      foreach (CultureInfo ci in CGUIResourceManager.resourceManager.getAvailableLanguages()) {
        ImageSource img = TryFindResource(ci.ThreeLetterISOLanguageName) as ImageSource;
        if (img != null) {
          MenuItem m = new MenuItem();
          m.Click += new RoutedEventHandler(languageMenuItem_Click);
          m.Tag = ci;
          m.IsChecked = ci.ThreeLetterISOLanguageName == CGUIResourceManager.language;
          StackPanel s = new StackPanel() { Orientation = Orientation.Horizontal };
          StackPanel l = new StackPanel() { VerticalAlignment = VerticalAlignment.Center };
          TextBlock t = new TextBlock() { Text = getLanguageNativeName(ci), VerticalAlignment = VerticalAlignment.Center };
          l.Children.Add(t);
          Image i = new Image() { Source = img, Width = 32, Height = 24, Margin = new Thickness(0, 0, 5, 0) };
          s.Children.Add(i);
          s.Children.Add(l);
          m.Header = s;
          if (!CProgramm.database.isLanguageAvailable(ci.ThreeLetterISOLanguageName)) {
            TextBlock t2 = new TextBlock() { Text = CGUIResourceManager.resourceManager.getString("strModuleLangNotAvailable", ci.ThreeLetterISOLanguageName) };
            t2.FontSize = 10;
            t2.FontWeight = FontWeights.Light;
            t2.FontStyle = FontStyles.Italic;
            l.Children.Add(t2);

          }

          m_ctrlLanguageOptionMenuItem.Items.Add(m);
        }
      }
    }

    /// <summary>
    /// Refills the user-level combo with the names of the visible levels and selects the current
    /// level. names[i] is taken by position in the enumeration of ids, so the two arrays are
    /// treated as parallel. The SelectionChanged handler is detached during the refill and attached
    /// again at the end.
    /// </summary>
    private void updateUserLevelToolbarEntries() {
      m_ctrlUserLevelComboBox.SelectionChanged -= m_ctrlUserLevelComboBox_SelectionChanged;
      m_ctrlUserLevelComboBox.Items.Clear();

      int i = 0;
      int selectedIndex = -1;
      foreach (int id in ((CBaseDatabase)CProgramm.database).currentLevelTable.ids) {
        if (((CBaseDatabase)CProgramm.database).currentLevelTable.isVisible(id)) {
          string levelName = ((CBaseDatabase)CProgramm.database).currentLevelTable.names[i];
          if (id == ((CBaseDatabase)CProgramm.database).userLevel) {
            selectedIndex = m_ctrlUserLevelComboBox.Items.Count;
          }
          m_ctrlUserLevelComboBox.Items.Add(levelName);
        }
        i++;
      }
      // When the current level is not among the visible entries, the selection is set by item
      // instead of by index.
      if (selectedIndex < 0) {
        m_ctrlUserLevelComboBox.SelectedItem = ((CBaseDatabase)CProgramm.database).currentLevelTable.names[((CBaseDatabase)CProgramm.database).userLevel];
      }
      else {
        m_ctrlUserLevelComboBox.SelectedIndex = selectedIndex;
      }
      m_ctrlUserLevelComboBox.SelectionChanged += m_ctrlUserLevelComboBox_SelectionChanged;
    }

    /// <summary>
    /// These command-binding handlers forward sender and arguments to the static canExecute and
    /// execute methods of the matching command classes.
    /// </summary>
    private void GoBackCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      CGoBackCommand.canExecute(sender, e);
    }

    private void GoBackCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
      CGoBackCommand.execute(sender);
    }

    private void GoForwardCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      CGoForwardCommand.canExecute(sender, e);
    }

    private void GoForwardCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
      CGoForwardCommand.execute(sender);
    }

    private void PrintCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      CPrintCommand.canExecute(sender, e);
    }

    private void PrintCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
      CPrintCommand.execute(sender);
    }

    private void SaveFileCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      CSaveFileCommand.canExecute(sender, e);
    }

    private void SaveFileCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
      CSaveFileCommand.execute(sender);
    }

    private void NewFileCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      CNewFileCommand.canExecute(sender, e);
    }

    private void NewFileCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
      CNewFileCommand.execute(sender);
    }

    private void LoadFileCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      CLoadFileCommand.canExecute(sender, e);
    }

    private void LoadFileCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
      CLoadFileCommand.execute(sender);
    }

    /// <summary>
    /// Tells the navigation bar that a directory change in the parameter list has finished.
    /// </summary>
    private void m_ctrlParameterListView_currentDirectoryChangeCompletedEvent(object sender, EventArgs e) {
      m_ctrlNavigationBar.changeDirectoryCompleted();
    }

    /// <summary>
    /// beginInvoke queues the open and returns at once; the window opens with on-screen selection.
    /// </summary>
    private void openMainWindow() {
      ((CWPFInvokeWrapper)this).beginInvoke(new MethodInvoker(delegate() {
        m_ctrlMainDocumentWindow.Open(WindowOpenMethod.OnScreenSelect);
      }));
    }

    /// <summary>
    /// Tracks which window group holds the main document window. When a group containing it is
    /// added, the collection-changed handler moves from the old group to the new one, and the old
    /// group's template override is cleared. The new group's template is then chosen. Window_Loaded
    /// calls this directly for the default group.
    /// </summary>
    private void m_ctrlMainSplitContainer_visualChildrenChangedEvent(object sender, CVisualAddRemovEventArgs e) {
      if (e.visualAdded != null) {
        if (e.visualAdded is WindowGroup) {
          WindowGroup w = e.visualAdded as WindowGroup;
          if (w.Windows.Contains(m_ctrlMainDocumentWindow)) {
            w.Windows.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(MainWindowGroup_Windows_CollectionChanged);
            if (m_ctrlMainWindowGroup != null) {
              m_ctrlMainWindowGroup.Windows.CollectionChanged -= MainWindowGroup_Windows_CollectionChanged;
              m_ctrlMainWindowGroup.ClearValue(WindowGroup.TemplateProperty);
            }
            m_ctrlMainWindowGroup = w;
            updateMainWindowGroupTabTemplate();
          }
        }
      }
    }

    private void MainWindowGroup_Windows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
      updateMainWindowGroupTabTemplate();
    }

    /// <summary>
    /// With only the main view in the group, the tabless singleWindowControlTemplate is used. Once
    /// a second window joins, the local template is cleared and the group's default template
    /// returns.
    /// </summary>
    private void updateMainWindowGroupTabTemplate() {
      if (m_ctrlMainWindowGroup.Windows.Count > 1) {
        m_ctrlMainWindowGroup.ClearValue(WindowGroup.TemplateProperty);
      }
      else {
        // we don't want any Tabs if the main window group contains the main view only!
        m_ctrlMainWindowGroup.Template = (ControlTemplate)m_ctrlDockSide.FindResource("singleWindowControlTemplate");
      }
    }

    /// <summary>
    /// Replaces the window-controls menu with Maximize, Docked and Close; Docked stays checked
    /// while the window is docked, through a one-way binding. The window is the menu's DataContext,
    /// so each click handler reads it from the clicked item's inherited DataContext.
    /// </summary>
    private void m_ctrlDockSide_ShowWindowControls(object sender, ShowWindowControlsEventArgs e) {
      e.ContextMenu = new ContextMenu();
      e.ContextMenu.DataContext = e.Window;

      // first the maximize menu
      MenuItem m = new MenuItem() { Header = CGUIResourceManager.resourceManager.getString("strMaximize") };
      m.Click += ctrlMaximizeMenuItem_Click;
      e.ContextMenu.Items.Add(m);

      // then the docked and floating menu items
      m = new MenuItem() { Header = CGUIResourceManager.resourceManager.getString("strDocked"), IsChecked = true };
      m.Click += ctrlDockedMenuItem_Click;
      Binding b = new Binding() { Source = e.Window, Path = new PropertyPath("DockSituation"), Converter = new CDockSituationToBooleanConverter(), Mode = BindingMode.OneWay };
      m.SetBinding(MenuItem.IsCheckedProperty, b);
      e.ContextMenu.Items.Add(m);

      e.ContextMenu.Items.Add(new Separator());

      // then only the close button ...
      m = new MenuItem() { Header = CGUIResourceManager.resourceManager.getString("strClose") };
      m.Click += ctrlCloseMenuItem_Click;
      e.ContextMenu.Items.Add(m);

    }

    /// <summary>
    /// Floats the window over the main window with a 15-pixel margin: its size is the actual size
    /// minus 30, its location the window position plus 15. For example, a 1200x800 window at 0,0
    /// gives a 1170x770 float at 15,15.
    /// </summary>
    private void ctrlMaximizeMenuItem_Click(object sender, RoutedEventArgs e) {
      DockableWindow dockableWindow = ((MenuItem)sender).DataContext as DockableWindow;
      dockableWindow.FloatingSize = new Size(this.ActualWidth - 30, this.ActualHeight - 30);
      dockableWindow.FloatingLocation = new Point(this.Left + 15, this.Top + 15);
      dockableWindow.Float(WindowOpenMethod.OnScreenActivate);
    }

    /// <summary>
    /// Acts as a toggle: a docked window is floated, and a window in any other state is docked.
    /// </summary>
    private void ctrlDockedMenuItem_Click(object sender, RoutedEventArgs e) {
      DockableWindow dockableWindow = ((MenuItem)sender).DataContext as DockableWindow;
      if (dockableWindow.DockSituation == DockSituation.Docked) {
        dockableWindow.Float(WindowOpenMethod.OnScreenActivate);
      }
      else {
        dockableWindow.Dock(WindowOpenMethod.OnScreenActivate);
      }
    }

    private void ctrlCloseMenuItem_Click(object sender, RoutedEventArgs e) {
      DockableWindow dockableWindow = ((MenuItem)sender).DataContext as DockableWindow;
      dockableWindow.Close();
    }

    /// <summary>
    /// Queues the reset on this window's dispatcher instead of running it inside the event.
    /// </summary>
    private void applicationControlManager_resetLayoutEvent(object sender, EventArgs e) {
      new CWPFInvokeWrapper(this).beginInvoke(new MethodInvoker(resetLayout));
    }

    /// <summary>
    /// Re-applies the startup snapshot, then sets the zoom to its default and recomputes the row
    /// heights and flash adorners for the new layout.
    /// </summary>
    private void resetLayout() {
      applyLayout(m_defaultLayoutSettings);
      // reset zoom factor
      CZoomFactor.globalZoomFactor.zoomFactor = CZoomFactor.globalZoomFactor.defaultZoomFactor;
      resetMainGridRowHeights();
      updateFlashElements();
    }

    /// <summary>
    /// Tag holds the file path. CRecentFileList.openFile runs only when loadFile returns true.
    /// Access, security and I/O errors show a warning with the exception message, and other
    /// exceptions go to the handled-exception dialog.
    /// </summary>
    private void recentFileMenu_Click(object a_sender, RoutedEventArgs a_args) {
      string fileName = ((MenuItem)a_sender).Tag.ToString();

      try {
        if (CProgramm.applicationControlManager.loadFile(fileName)) {
          CRecentFileList.openFile(fileName);
        }
      }
      catch (UnauthorizedAccessException ex) {
        CMessageBox.Show(ex.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      catch (System.Security.SecurityException ex) {
        CMessageBox.Show(ex.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      catch (IOException ex) {
        CMessageBox.Show(ex.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      catch (Exception ex) {
        CHandledExceptionDlg.show(ex);
      }
    }

    /// <summary>
    /// Replaces the current flash set: the old adorners are removed and new ones created. The names
    /// are copied into m_strFlashedGUIElements so that updateFlashElements can rebuild them after a
    /// resize or layout reset.
    /// </summary>
    private void applicationControlManager_flashGUIElementsEvent(object sender, CFlashGUIElementsEventArgs e) {
      // remove any currently flashed elements....
      removeFlashingFromElements();
      flashGUIElements(e.flashGUIElements);
      m_strFlashedGUIElements = new string[e.flashGUIElements.Count];
      e.flashGUIElements.CopyTo(m_strFlashedGUIElements, 0);
    }

    /// <summary>
    /// Only names carrying the window's qualified prefix are handled. Substring(26) drops exactly
    /// that 26-character prefix, leaving the element name that is searched in the visual tree. The
    /// adorner for each element is looked up in m_flashAdornerDict, which is emptied afterwards.
    /// </summary>
    private void removeFlashingFromElements() {
      foreach (string guiElementName in m_strFlashedGUIElements) {
        if (guiElementName.StartsWith("IXRIRIO.View4.CMainWindow.", StringComparison.Ordinal)) {
          string locGUIElementName = guiElementName.Substring(26);
          UIElement actElement = CVisualExtention.getVisualChildByName(this, locGUIElementName) as UIElement;
          if (actElement != null && m_flashAdornerDict.ContainsKey(actElement)) {
            AdornerLayer.GetAdornerLayer(actElement).Remove(m_flashAdornerDict[actElement]);
          }
        }
      }
      m_flashAdornerDict.Clear();
    }

    /// <summary>
    /// Adorner for each element currently flashed; flashGUIElements fills it and
    /// removeFlashingFromElements clears it.
    /// </summary>
    private Dictionary<UIElement, Adorner> m_flashAdornerDict = new Dictionary<UIElement, Adorner>();

    /// <summary>
    /// For each named element, adds a CFlashGuiElementAdorner and starts its animations. The four
    /// side extents start at the element's distance to each window edge and shrink to 0 over 2
    /// seconds with acceleration, so they converge onto the element. After 2 seconds the extend
    /// value pulses by 5 back and forth without end, 200 ms per half cycle.
    /// </summary>
    private void flashGUIElements(IList<string> a_strGUIElementNames) {
      foreach (string guiElementName in a_strGUIElementNames) {
        if (guiElementName.StartsWith("IXRIRIO.View4.CMainWindow.", StringComparison.Ordinal)) {
          string locGUIElementName = guiElementName.Substring(26);
          UIElement actElement = CVisualExtention.getVisualChildByName(this, locGUIElementName) as UIElement;
          if (actElement != null) {
            AdornerLayer myAdornerLayer = AdornerLayer.GetAdornerLayer(actElement);
            // The base margin is 4. It drops to 0 when the element lies within 4 pixels of any
            // window edge; for example, an element at x=2 gets 0, while one at 10,10 well inside
            // the window keeps 4.
            double locExtend = 4.0;
            // The corners are the descendant bounds transformed into window coordinates. The right
            // start is therefore ActualWidth minus the right edge; for example, a width of 1000
            // and a right edge at 850 give 150.
            Rect descBounds = VisualTreeHelper.GetDescendantBounds(actElement);
            GeneralTransform t = actElement.TransformToVisual(this);
            System.Windows.Point topLeft = t.Transform(descBounds.TopLeft);
            System.Windows.Point bottomRight = t.Transform(descBounds.BottomRight);
            if (topLeft.X < locExtend) {
              locExtend = 0;
            }
            if (topLeft.Y < locExtend) {
              locExtend = 0;
            }
            if (bottomRight.X > RenderSize.Width - locExtend) {
              locExtend = 0;
            }
            if (bottomRight.Y > RenderSize.Height - locExtend) {
              locExtend = 0;
            }
            CFlashGuiElementAdorner flashAdorner = new CFlashGuiElementAdorner(actElement) { extend = locExtend };
            m_flashAdornerDict.Add(actElement, flashAdorner);
            myAdornerLayer.Add(flashAdorner);
            DoubleAnimation extentAnimation = new DoubleAnimation() {
              By = 5,
              AccelerationRatio = 0.5,
              DecelerationRatio = 0.5,
              AutoReverse = true,
              RepeatBehavior = RepeatBehavior.Forever,
              Duration = new TimeSpan(200 * TimeSpan.TicksPerMillisecond),
              BeginTime = new TimeSpan(2 * TimeSpan.TicksPerSecond)
            };
            flashAdorner.BeginAnimation(CFlashGuiElementAdorner.extendProperty, extentAnimation);

            DoubleAnimation leftAnimation = new DoubleAnimation() {
              From = topLeft.X,
              To = 0,
              Duration = new TimeSpan(2000 * TimeSpan.TicksPerMillisecond),
              RepeatBehavior = new RepeatBehavior(1),
              AccelerationRatio = 1.0,
            };
            flashAdorner.BeginAnimation(CFlashGuiElementAdorner.leftExtendProperty, leftAnimation);
            DoubleAnimation topAnimation = new DoubleAnimation() {
              From = topLeft.Y,
              To = 0,
              Duration = new TimeSpan(2000 * TimeSpan.TicksPerMillisecond),
              RepeatBehavior = new RepeatBehavior(1),
              AccelerationRatio = 1.0,
            };
            flashAdorner.BeginAnimation(CFlashGuiElementAdorner.topExtendProperty, topAnimation);
            DoubleAnimation rightAnimation = new DoubleAnimation() {
              From = this.ActualWidth - bottomRight.X,
              To = 0,
              Duration = new TimeSpan(2000 * TimeSpan.TicksPerMillisecond),
              RepeatBehavior = new RepeatBehavior(1),
              AccelerationRatio = 1.0,
            };
            flashAdorner.BeginAnimation(CFlashGuiElementAdorner.rightExtendProperty, rightAnimation);
            DoubleAnimation bottomAnimation = new DoubleAnimation() {
              From = this.ActualHeight - bottomRight.Y,
              To = 0,
              Duration = new TimeSpan(2000 * TimeSpan.TicksPerMillisecond),
              RepeatBehavior = new RepeatBehavior(1),
              AccelerationRatio = 1.0,
            };
            flashAdorner.BeginAnimation(CFlashGuiElementAdorner.bottomExtendProperty, bottomAnimation);
          }
        }
      }
    }

    /// <summary>
    /// Returns the element's screen rectangle as a boxed Rect, or null when the name lacks the
    /// window prefix. The name is resolved the same way as in flashGUIElements.
    /// </summary>
    private object getGUIElementRect(string a_strGUIElementName) {
      if (!a_strGUIElementName.StartsWith("IXRIRIO.View4.CMainWindow.", StringComparison.Ordinal)) {
        return null;
      }
      string locGUIElementName = a_strGUIElementName.Substring(26);
      UIElement actElement = CVisualExtention.getVisualChildByName(this, locGUIElementName) as UIElement;
      return new Rect(actElement.PointToScreen(new Point(0, 0)), actElement.RenderSize);
    }

    // The element that shows a tree node in this window: its row in the parameter list, else its
    // item in a docked tree view (whose Tag is the node); null when it is not shown.
    private FrameworkElement getTreeNodeElement(IBaseTreeNode a_treeNode) {
      CListViewEntry entry = getListViewEntry(a_treeNode);
      return entry != null ? m_ctrlParameterListView.ItemContainerGenerator.ContainerFromItem(entry) as FrameworkElement : findTreeViewItem(this, a_treeNode);
    }

    /// <summary>
    /// Linear search of the parameter list items, comparing tree nodes by reference.
    /// </summary>
    private CListViewEntry getListViewEntry(IBaseTreeNode a_treeNode) {
      foreach (CListViewEntry entry in m_ctrlParameterListView.Items) {
        if (entry.treeNode == a_treeNode) {
          return entry;
        }
      }
      return null;
    }

    /// <summary>
    /// Depth-first search of the visual tree for a TreeViewItem whose Tag is the node. A matching
    /// item is returned without searching its own children.
    /// </summary>
    private static TreeViewItem findTreeViewItem(DependencyObject a_parent, IBaseTreeNode a_treeNode) {
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(a_parent); i++) {
        DependencyObject child = VisualTreeHelper.GetChild(a_parent, i);
        TreeViewItem found = child is TreeViewItem item && item.Tag == a_treeNode ? item : findTreeViewItem(child, a_treeNode);
        if (found != null) {
          return found;
        }
      }
      return null;
    }

    /// <summary>
    /// Screen rectangle of the element that shows the node, or null when no element is found or it
    /// is not visible.
    /// </summary>
    private object getTreeNodeRect(IBaseTreeNode a_treeNode) {
      FrameworkElement element = getTreeNodeElement(a_treeNode);
      return element != null && element.IsVisible ? new Rect(element.PointToScreen(new Point(0, 0)), element.RenderSize) : (object)null;
    }

    // Opens the node's directory, selects its row in the parameter list and gives it the focus.
    private void focusTreeNode(IBaseTreeNode a_treeNode) {
      // The node is made visible before its list entry is searched, so the lookup runs against the
      // list as it is afterwards.
      CProgramm.applicationControlManager.ensureVisibilityOfTreeNode(a_treeNode);
      CListViewEntry entry = getListViewEntry(a_treeNode);
      if (entry != null) {
        m_ctrlParameterListView.SelectedItem = entry;
        m_ctrlParameterListView.ScrollIntoView(entry);
      }
      getTreeNodeElement(a_treeNode)?.Focus();
    }

    /// <summary>
    /// Print callback for other code: the object is cast to FrameworkElement and printed together
    /// with the database, using the default options.
    /// </summary>
    private void printFrameworkElement(object a_frameworkElement) {
      CTV4DatabasePrinter locPrinter = new CTV4DatabasePrinter();
      locPrinter.print((FrameworkElement)a_frameworkElement, CProgramm.database, TPrintOptions.DEFAULT);
    }

    /// <summary>
    /// A blocking drag. A visual built from the nodes is shown through the drag-and-drop manager,
    /// and the copy and move flags are mapped to DragDropEffects. DoDragDrop returns when the drop
    /// ends, after which the visual is removed; the node list itself is the drag data.
    /// </summary>
    private void doDragNDrop(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation) {
      CDragNDropManager.dragNDropManager.addDragNDropVisualObject(createUIClone(a_nodes));
      DragDropEffects d = DragDropEffects.None;
      if ((a_operation & TDragOperation.copy) == TDragOperation.copy) {
        d |= DragDropEffects.Copy;
      }
      if ((a_operation & TDragOperation.move) == TDragOperation.move) {
        d |= DragDropEffects.Move;
      }
      DragDrop.DoDragDrop(a_source as DependencyObject, a_nodes, d);
      CDragNDropManager.dragNDropManager.removeDragNDropVisualObject();
    }

    /// <summary>
    /// An error shows the server-lost warning, while deviceBusy only swaps the online image for the
    /// error variant. Other problem types do nothing here.
    /// </summary>
    private void communicationThread_onlineModeProblemEvent(object a_sender, COnlineProblemEventArgs a_args) {
      if (a_args.onlineModeProblem == COnlineProblemEventArgs.OnlineModeProblemType.error) {
        CMessageBox.Show(
          CGUIResourceManager.resourceManager.getString("strOnlineServerLost"),
          CGUIResourceManager.resourceManager.getString("strOnlineServerLostDesc"),
          CProgramm.database.applicationTitle,
          MessageBoxButtons.OK,
          MessageBoxIcon.Warning,
          MessageBoxDefaultButton.Button1,
          this
        );
      }
      if (a_args.onlineModeProblem == COnlineProblemEventArgs.OnlineModeProblemType.deviceBusy) {
        m_ctrlOnlineImage.Source = (ImageSource)FindResource("ErrorOnlineCycleImage");
      }
    }

    /// <summary>
    /// Going online animates the button once: the icon turns -180 degrees, accelerating over 2 s,
    /// the background fades from light to dark blue, and the image fades in. Its completion then
    /// starts the endless rotation. Going offline mirrors this with deceleration and fades the
    /// image out. Each mode change acts only once, because of m_bOnlineAnimationRunning.
    /// </summary>
    private void applicationControlManager_isOnlineModeChangedEvent(object sender, EventArgs e) {
      m_ctrlOnlineDeviceMenuItem.IsChecked = CProgramm.applicationControlManager.isOnlineMode;

      if (CProgramm.applicationControlManager.isOnlineMode) {
        this.m_ctrlOnlineImage.Source = (ImageSource)FindResource("OnlineCycleImage");
        if (m_bOnlineAnimationRunning) {
          return;
        }
        DoubleAnimation rotateAnimation = new DoubleAnimation();
        rotateAnimation.By = -180;
        rotateAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
        rotateAnimation.AccelerationRatio = 1.0;
        rotateAnimation.DecelerationRatio = 0.0;
        setAnimationFrameRate(rotateAnimation);
        m_rotateTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);

        // Each change creates a new animated brush and assigns it, replacing the button's previous
        // background.
        Brush backgroundBrush = new SolidColorBrush();
        ColorAnimation colorAnimation = new ColorAnimation();
        colorAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
        colorAnimation.From = Color.FromArgb(255, 128, 128, 255);
        colorAnimation.To = Color.FromArgb(255, 0, 0, 185);
        setAnimationFrameRate(colorAnimation);
        backgroundBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
        m_ctrlOnlineModeToolbarButton.Background = backgroundBrush;

        DoubleAnimation opacityAnimation = new DoubleAnimation();
        opacityAnimation.To = 1;
        opacityAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
        opacityAnimation.Completed += new EventHandler(doubleOpacityAnimation_Completed_start);
        setAnimationFrameRate(opacityAnimation);
        m_ctrlOnlineImage.BeginAnimation(UIElement.OpacityProperty, opacityAnimation);
        m_bOnlineAnimationRunning = true;
      }
      else {
        if (!m_bOnlineAnimationRunning) {
          return;
        }
        DoubleAnimation rotateAnimation = new DoubleAnimation();
        rotateAnimation.By = -180;
        rotateAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
        rotateAnimation.AccelerationRatio = 0.0;
        rotateAnimation.DecelerationRatio = 1.0;
        setAnimationFrameRate(rotateAnimation);
        m_rotateTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);

        Brush backgroundBrush = new SolidColorBrush();
        ColorAnimation colorAnimation = new ColorAnimation();
        colorAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
        colorAnimation.To = Color.FromArgb(255, 128, 128, 255);
        colorAnimation.From = Color.FromArgb(255, 0, 0, 185);
        setAnimationFrameRate(colorAnimation);
        backgroundBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
        m_ctrlOnlineModeToolbarButton.Background = backgroundBrush;

        DoubleAnimation opacityAnimation = new DoubleAnimation();
        opacityAnimation.To = 0.0;
        opacityAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
        setAnimationFrameRate(opacityAnimation);
        m_ctrlOnlineImage.BeginAnimation(UIElement.OpacityProperty, opacityAnimation);
        m_bOnlineAnimationRunning = false;
      }
    }

    private void doubleOpacityAnimation_Completed_start(object sender, EventArgs e) {
      // Once faded in, the online symbol keeps turning until going offline replaces the animation.
      if (!m_bOnlineAnimationRunning) {
        return;
      }
      // Replaces the one-off turn with -360 degrees every 4 seconds, repeated without end; the
      // offline branch replaces it in turn.
      DoubleAnimation rotateAnimation = new DoubleAnimation();
      rotateAnimation.By = -360;
      rotateAnimation.Duration = new Duration(new TimeSpan(0, 0, 4));
      rotateAnimation.RepeatBehavior = RepeatBehavior.Forever;
      setAnimationFrameRate(rotateAnimation);
      m_rotateTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);
    }

    /// <summary>
    /// Lowers the frame rate of status animations on weaker systems. The base of 4 is doubled for
    /// OS major version 6 or later, doubled again when the shifted render tier exceeds 1 and
    /// rendering is not software-only, then multiplied by the processor count. Only results below
    /// 30 are applied; for example, version 6 without the render bonus and 2 cores gives 16, while
    /// with the bonus it gives 32, which keeps the default.
    /// </summary>
    private void setAnimationFrameRate(Timeline a_timeline) {
      int frameRate = 4;
      if (Environment.OSVersion.Version.Major >= 6) {
        frameRate *= 2;
        if ((RenderCapability.Tier >> 4) > 1 && RenderOptions.ProcessRenderMode != System.Windows.Interop.RenderMode.SoftwareOnly) {
          frameRate *= 2;
        }
      }
      frameRate *= Environment.ProcessorCount;
      if (frameRate < 30) {
        a_timeline.SetValue(Timeline.DesiredFrameRateProperty, frameRate);
      }
    }

    /// <summary>
    /// On focus loss the combo is resynchronised with the actual level, discarding typed text that
    /// was not confirmed with Enter.
    /// </summary>
    private void m_ctrlUserLevelComboBox_LostFocus(object sender, RoutedEventArgs e) {
      updateUserLevelToolbarEntries();
    }

    /// <summary>
    /// After a level change, add-on visibility and the database menu entries are re-evaluated, and
    /// the new level is stored as the last user level under the module key.
    /// </summary>
    private void database_userLevelChangedEvent(object sender, EventArgs e) {
      updateUserLevelToolbarEntries();
      filterAddOns();
      updateDatabaseMenuAndToolbarEntries();
      CWindowsSettingsManagerProvider.setLastUserLevel(CProgramm.database.moduleFullKey, ((CBaseDatabase)CProgramm.database).userLevel);
    }

    /// <summary>
    /// Toggle combos change without a dialog: the value moves to the next valid row after the
    /// current one and wraps to the first. For rows [null, "Off", "On"] with "Off" current, row 2
    /// is chosen; with "On" current, no later row exists, so row 1 is used. An unfound current text
    /// also falls back to the first valid row, and with no valid row nothing is processed. Other
    /// combos open the edit dialog.
    /// </summary>
    private CSimpleEditActionResult editComboParameter(CComboParameter a_Parameter, IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations) {
      if (a_Parameter.isToggle) {
        // in this case we simply toggle!
        IBaseUserTable t = a_Parameter.getLinkedTable();
        int paramId = a_Parameter.id;
        string nameField = a_Parameter.getNameColumn();
        string valueField = a_Parameter.getValueColumn();
        string rangeString = a_Parameter.rangeString;
        string processed = a_Parameter.getProcessed();
        string[] rowNames = t.getCurrentNameColumn(paramId, valueField, nameField, rangeString);
        int firstValidIndex = -1;
        bool processedFound = false;
        int secondValidIndex = -1;
        for (int i = 0; i < rowNames.Length; i++) {
          if (firstValidIndex < 0 && rowNames[i] != null) {
            firstValidIndex = i;
          }
          if (!processedFound) {
            if (rowNames[i] == processed) {
              processedFound = true;
            }
          }
          else {
            if (secondValidIndex < 0 && rowNames[i] != null) {
              secondValidIndex = i;
            }
          }
        }
        int toggleIndex = -1;
        if (secondValidIndex >= 0) {
          toggleIndex = secondValidIndex;
        }
        else {
          toggleIndex = firstValidIndex;
        }

        if (toggleIndex >= 0) {
          double valueForToggle = t.getValueForIndex(paramId, valueField, toggleIndex);
          a_Parameter.doubleValue = valueForToggle;
          return CSimpleEditActionResult.Processed;
        }
        else {
          return CSimpleEditActionResult.DoNotProcess;
        }
      }
      else {
        CEditComboDlg dlg = new CEditComboDlg(a_Parameter);
        dlg.Owner = this;
        if (dlg.ShowDialog() ?? false) {
          return CSimpleEditActionResult.Processed;
        }
        else {
          return CSimpleEditActionResult.DoNotProcess;
        }
      }
    }

    /// <summary>
    /// Opens a modal dialog owned by this window. OK maps to Processed; cancel, or a null dialog
    /// result, maps to DoNotProcess.
    /// </summary>
    private CSimpleEditActionResult editValueParameter(CValueParameter a_Parameter, IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations) {
      CEditValueDlg dlg = new CEditValueDlg(a_Parameter, a_treeNode);
      dlg.Owner = this;
      if (dlg.ShowDialog() ?? false) {
        return CSimpleEditActionResult.Processed;
      }
      else {
        return CSimpleEditActionResult.DoNotProcess;
      }
    }

    private CSimpleEditActionResult editStringParameter(CStringParameter a_Parameter, IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations) {
      // Strings with the action flag count as processed without showing a dialog.
      if (a_Parameter.actionFlag) {
        return CSimpleEditActionResult.Processed;
      }

      CEditStringDlg dlg = new CEditStringDlg(a_Parameter);
      dlg.Owner = this;
      if (dlg.ShowDialog() ?? false) {
        return CSimpleEditActionResult.Processed;
      }
      else {
        return CSimpleEditActionResult.DoNotProcess;
      }
    }

    /// <summary>
    /// The control manager is asked first, and appClosing raises appClosingEvent, handled below. If
    /// closing goes ahead, communication is shut down, the event timer is stopped and the current
    /// layout is saved. After the first accepted close, every later Closing event is cancelled.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e) {
      if (m_bInClosing) {
        e.Cancel = true;
        return;
      }
      e.Cancel = !CProgramm.applicationControlManager.appClosing();
      if (!e.Cancel) {
        m_bInClosing = true;
        CProgramm.applicationControlManager.communicationManager.shutDownCommunication();
        if (m_fireEventsTimer != null) {
          m_fireEventsTimer.Stop();
          m_fireEventsTimer = null;
        }
        CUserLayoutSettings us = new CUserLayoutSettings();
        getLayout(us);
        us.saveSettings();
      }
    }

    /// <summary>
    /// Does nothing when closing has already been cancelled. Otherwise it goes offline before
    /// checking for unsaved changes. If checkSaveRequired returns false, closing is cancelled and
    /// online mode is restored when it had been on.
    /// </summary>
    private void applicationControlManager_appClosingEvent(object sender, CAppClosingEventArgs e) {
      if (e.cancelClosing) {
        return;
      }

      bool wasOnline = false;
      if (CProgramm.applicationControlManager.isOnlineMode) {
        wasOnline = true;
        CProgramm.applicationControlManager.goOffline();
      }
      if (!CProgramm.applicationControlManager.checkSaveRequired()) {
        // cancel closing!
        e.cancelClosing = true;
        if (wasOnline) {
          CProgramm.applicationControlManager.goOnline();
        }
      }
    }

    private void m_ctrlExitFileMenuItem_Click(object sender, RoutedEventArgs e) {
      this.Close();
    }

    /// <summary>
    /// When raised off the UI thread, it re-invokes itself synchronously through the dispatcher,
    /// then updates the title.
    /// </summary>
    void applicationControlManager_fileNameChanged(object sender, EventArgs e) {
      if (!Dispatcher.CheckAccess()) {
        Dispatcher.Invoke(new EventHandler(applicationControlManager_fileNameChanged), sender, e);
        return;
      }
      updateWindowTitle();
    }

    /// <summary>
    /// The toolbar view items show or hide the toolbar stored in their Tag.
    /// </summary>
    void addOnToolBarViewMenuItem_Unchecked(object sender, RoutedEventArgs e) {
      ToolBar t = ((MenuItem)sender).Tag as ToolBar;
      t.Visibility = Visibility.Collapsed;
    }

    void addOnToolBarViewMenuItem_Checked(object sender, RoutedEventArgs e) {
      ToolBar t = ((MenuItem)sender).Tag as ToolBar;
      t.Visibility = Visibility.Visible;
    }    

    /// <summary>
    /// The window view items close or open the dock window registered under the guid of the add-on
    /// window stored in Tag.
    /// </summary>
    void addOnWindowViewMenuItem_Unchecked(object sender, RoutedEventArgs e) {
      IAddOnWindow i = ((MenuItem)sender).Tag as IAddOnWindow;
      m_AddOnWindowsDict[i.guid].Close();
    }

    void addOnWindowViewMenuItem_Checked(object sender, RoutedEventArgs e) {
      IAddOnWindow i = ((MenuItem)sender).Tag as IAddOnWindow;
      m_AddOnWindowsDict[i.guid].Open();
    }

    /// <summary>
    /// Shows an add-on window on request. If its visible View-menu item is unchecked, checking it
    /// opens the window through the Checked handler; if it is already checked, the window is opened
    /// directly. Items hidden by filtering are skipped, so filtered windows stay closed. Only
    /// direct items of the View menu are searched.
    /// </summary>
    void addOnWindow_visiblityRequestedEvent(object sender, EventArgs e) {
      IAddOnWindow w = sender as IAddOnWindow;

      foreach (object o in m_ctrlViewMenuItem.Items) {
        if (o is MenuItem) {
          MenuItem m = (MenuItem)o;
          if (m.Tag == sender && m.Visibility == Visibility.Visible) {
            if (m.IsChecked == false) {
              m.IsChecked = true;
            }
            else {
              m_AddOnWindowsDict[w.guid].Open();
            }
          }
        }
      }

    }

    /// <summary>
    /// Startup order matters here. init builds the UI and the main document window is opened. The
    /// layout at that point is captured as the default before the saved settings are loaded and
    /// applied. Then the event timer starts, appStarted runs, the layout is forced, the row heights
    /// are reset, and the add-ons are started last.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e) {
      if (m_bLoaded) {
        return;
      }
      m_bLoaded = true;
      init();
      testBetaOrNightlyVersion();
      this.m_ctrlMainDocumentWindow.Open();

      getLayout(m_defaultLayoutSettings);

      // set the program's layout from settings file
      CUserLayoutSettings us = new CUserLayoutSettings();
      us.loadSettings();
      // The default main group exists before any add event, so it is registered directly and its
      // template is chosen before applyLayout runs.
      m_ctrlMainSplitContainer_visualChildrenChangedEvent(this, new CVisualAddRemovEventArgs() { visualAdded = m_ctrlDefaultMainWindowGroup });
      applyLayout(us);

      // This DispatcherTimer constructor starts the timer immediately; it ticks every 200 ms at
      // background priority.
      m_fireEventsTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(200), DispatcherPriority.Background, CProgramm.applicationControlManager.fireEventsTick, this.Dispatcher);

      CProgramm.applicationControlManager.appStarted();
      UpdateLayout();
      resetMainGridRowHeights();

      CProgramm.applicationControlManager.startAddOns();
    }

    /// <summary>
    /// Applies zoom and text option from the user settings, then the View-menu check states, the
    /// dock layout and the toolbar band positions from the module settings. Missing or unparsable
    /// values leave the current state unchanged. Numbers are parsed with the invariant culture,
    /// matching how getLayout writes them.
    /// </summary>
    private void applyLayout(CUserLayoutSettings a_settings) {
      string strZoomFactor = a_settings.getValue("ZoomFactor", CUserLayoutSettings.TSettingType.User);
      if (!string.IsNullOrEmpty(strZoomFactor)) {
        double locZoomFactor;
        if (double.TryParse(strZoomFactor, NumberStyles.Float, CultureInfo.InvariantCulture, out locZoomFactor)) {
          CZoomFactor.globalZoomFactor.zoomFactor = locZoomFactor;
        }
      }
      string strTextOption = a_settings.getValue("TextOption", CUserLayoutSettings.TSettingType.User);
      if (!string.IsNullOrEmpty(strTextOption)) {
        TTextOption locTextOption;
        if (Enum.TryParse<TTextOption>(strTextOption, out locTextOption)) {
          CTextOption.globalTextOption.textOption = locTextOption;
        }
      }
      // If any checkable View item has no stored value, the saved dock layout is not applied; a
      // newly added add-on window's item is one such case.
      bool bSkipLoadingLayout = false;
      applyViewMenuItemLayout(a_settings, m_ctrlViewMenuItem, ref bSkipLoadingLayout);
      if (!bSkipLoadingLayout) {
        string dockLayout = a_settings.getValue("DockLayout", CUserLayoutSettings.TSettingType.Module);
        if (!string.IsNullOrEmpty(dockLayout)) {
          m_ctrlDockSide.SetLayout(dockLayout);
        }
      }
      foreach (ToolBar toolbar in m_ctrlMainToolBarTray.ToolBars) {
        if (!string.IsNullOrEmpty(toolbar.Name)) {
          string bandString = a_settings.getValue(toolbar.Name + "_Band", CUserLayoutSettings.TSettingType.Module);
          string bandIndexString = a_settings.getValue(toolbar.Name + "_BandIndex", CUserLayoutSettings.TSettingType.Module);
          string widthString = a_settings.getValue(toolbar.Name + "_Width", CUserLayoutSettings.TSettingType.Module);
          int locBand;
          if (!string.IsNullOrEmpty(bandString) && int.TryParse(bandString, out locBand)) {
            toolbar.Band = locBand;
          }
          int locBandIndex;
          if (!string.IsNullOrEmpty(bandIndexString) && int.TryParse(bandIndexString, out locBandIndex)) {
            toolbar.BandIndex = locBandIndex;
          }
          double locWidth;
          if (!string.IsNullOrEmpty(widthString) && double.TryParse(widthString, NumberStyles.Float, CultureInfo.InvariantCulture, out locWidth)) {
            toolbar.Width = locWidth;
          }
        }
      }
    }

    /// <summary>
    /// Walks the menu tree recursively and sets each checkable item from its stored string. For
    /// add-on items, setting IsChecked fires their Checked or Unchecked handlers, so the windows
    /// and toolbars open or close to match.
    /// </summary>
    private void applyViewMenuItemLayout(CUserLayoutSettings a_settings, MenuItem a_MenuItem, ref bool a_bSkipLoadingLayout) {
      foreach (object o in a_MenuItem.Items) {
        if (o is MenuItem) {
          MenuItem m = o as MenuItem;
          if (m.IsCheckable) {
            string isCheckedString = a_settings.getValue(m.Name, CUserLayoutSettings.TSettingType.Module);
            if (!string.IsNullOrEmpty(isCheckedString)) {
              // Only the exact bool.TrueString checks the item; any other stored text unchecks it.
              m.IsChecked = isCheckedString == bool.TrueString;
            }
            else {
              a_bSkipLoadingLayout = true;
            }
          }
          if (m.Items.Count > 0) {
            applyViewMenuItemLayout(a_settings, m, ref a_bSkipLoadingLayout);
          }
        }
      }
    }

    /// <summary>
    /// Mirror of applyLayout: zoom and text option are written as user settings, and the dock
    /// layout, View item states and toolbar band, band index and width as module settings.
    /// </summary>
    private void getLayout(CUserLayoutSettings a_settings) {
      a_settings.setValue("ZoomFactor", CZoomFactor.globalZoomFactor.zoomFactor.ToString(CultureInfo.InvariantCulture), CUserLayoutSettings.TSettingType.User);
      a_settings.setValue("TextOption", CTextOption.globalTextOption.textOption.ToString(), CUserLayoutSettings.TSettingType.User);
      string dockLayout = m_ctrlDockSide.GetLayout(true);
      a_settings.setValue("DockLayout" , dockLayout, CUserLayoutSettings.TSettingType.Module);

      getViewMenuLayout(a_settings, m_ctrlViewMenuItem);

      foreach (ToolBar toolbar in m_ctrlMainToolBarTray.ToolBars) {
        if (!string.IsNullOrEmpty(toolbar.Name)) {
          a_settings.setValue(toolbar.Name + "_Band", toolbar.Band.ToString(), CUserLayoutSettings.TSettingType.Module);
          a_settings.setValue(toolbar.Name + "_BandIndex", toolbar.BandIndex.ToString(), CUserLayoutSettings.TSettingType.Module);
          // Auto-sized toolbars have a NaN width, which is written invariantly as "NaN" and parsed
          // back to NaN by applyLayout.
          a_settings.setValue(toolbar.Name + "_Width", toolbar.Width.ToString(CultureInfo.InvariantCulture), CUserLayoutSettings.TSettingType.Module);
        }
      }
    }

    private void getViewMenuLayout(CUserLayoutSettings a_settings, MenuItem a_MenuItem) {
      foreach (object o in a_MenuItem.Items) {
        if (o is MenuItem) {
          MenuItem m = o as MenuItem;
          if (m.IsCheckable) {
            a_settings.setValue(m.Name, m.IsChecked.ToString(), CUserLayoutSettings.TSettingType.Module);
          }
          if (m.Items.Count > 0) {
            getViewMenuLayout(a_settings, m);
          }
        }
      }
    }

    /// <summary>
    /// Opens the entry's path or URL through the shell; any failure shows a warning with the
    /// exception message.
    /// </summary>
    private void HelpMenuItem_Click(object sender, RoutedEventArgs e) {
      string pathOrUrl = ((CHelpEntry)((MenuItem)sender).Tag).pathOrUrl;
      try {
        Process.Start(
          new ProcessStartInfo(pathOrUrl) { UseShellExecute = true }
        );
      } catch (Exception exception) {
        CMessageBox.Show(exception.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    /// <summary>
    /// For nightly builds not run from a bin\debug folder, the build time is rebuilt from the entry
    /// assembly version: Build counts days and Revision half-seconds from the fixed epoch below.
    /// Builds older than 7 days get a dialog whose wait time is the days beyond 7, capped at 20;
    /// for example, 10 days gives 3. For beta builds the oldest write time of the beta assemblies
    /// is used, and after 30 days a dialog appears with no wait. A false dialog result shuts the
    /// application down.
    /// </summary>
    private void testBetaOrNightlyVersion() {
      if (BetaVersionAttribute.isNightlyBuildAppDomain()) {
        Assembly a = Assembly.GetEntryAssembly();

        // do nothing for Visual Studio debugging..
        if (Path.GetDirectoryName(a.Location).ToLowerInvariant().IndexOf(@"\bin\debug",  StringComparison.Ordinal) > 0) {
          return;
        }
        
        DateTime t = new DateTime(2000, 1, 1);
        t += TimeSpan.FromDays((double)a.GetName().Version.Build);
        t += TimeSpan.FromSeconds(a.GetName().Version.Revision * 2);
        TimeSpan dT = DateTime.Now - t;
        if (dT.TotalDays > 7) {
          dT = DateTime.Now - t;
          int wt = (int)dT.TotalDays - 7;
          if (wt < 0) {
            wt = 0;
          }
          if (wt > 20) {
            wt = 20;
          }
          bool? dlgCanceled = new COldNightlyDlg() { waitTime = wt, Owner = this }.ShowDialog();
          if (dlgCanceled == false) {
            System.Windows.Application.Current.Shutdown(0);
          }
        }
      }
      else if (BetaVersionAttribute.isBetaAppDomain()) {
        DateTime t = DateTime.Now;
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
          if (BetaVersionAttribute.isAssemblyBeta(a)) {
            string locationFilename = a.Location;
            if (File.Exists(locationFilename)) {
              FileInfo fi = new FileInfo(locationFilename);
              if (fi.LastWriteTime < t) {
                t = fi.LastWriteTime;
              }
            }
          }
        }
        TimeSpan dT = DateTime.Now - t;
        if (dT.TotalDays > 30) {
          bool? dlgCanceled = new COldBetaDlg() { waitTime = 0, Owner = this }.ShowDialog();
          if (dlgCanceled == false) {
            System.Windows.Application.Current.Shutdown(0);
          }
        }
      }
    }

    /// <summary>
    /// Tag holds the CultureInfo; the language is switched by its three-letter code.
    /// </summary>
    private void languageMenuItem_Click(object sender, RoutedEventArgs e) {
      CultureInfo ci = ((MenuItem)sender).Tag as CultureInfo;
      setLanguage(ci.ThreeLetterISOLanguageName);
    }

    /// <summary>
    /// A directory change ends view maximization and recomputes the row heights for the new
    /// directory.
    /// </summary>
    private void applicationRemoteControlManager_currentDirectoryChangedEvent(object sender, EventArgs e) {
      isViewContentMaximized = false;
      setMainGridRowHeights();
    }

    /// <summary>
    /// Remembers the split for the current directory after the user resizes it, but only while the
    /// view area is shown, not maximized, and the directory has visible nodes.
    /// setMainGridRowHeights restores the remembered split on return to that directory.
    /// </summary>
    private void viewAreaGridRow_SizeChanged(object sender, SizeChangedEventArgs e) {
      if (m_ctrlViewContentPresenter.Visibility == Visibility.Collapsed) {
        return;
      }
      if (isViewContentMaximized) {
        return;
      }
      if (!hasCurrentDirectoryVisibleContent) {
        return;
      }
      m_viewAreaSizesDict[CProgramm.applicationControlManager.currentDirectory] = m_ctrlViewAreaGridRow.Height;
      m_parameterAreaSizesDict[CProgramm.applicationControlManager.currentDirectory] = m_ctrlParameterListViewGridRow.Height;
    }

    /// <summary>
    /// Keeps the View menu in step when a window is closed from its own controls. The item is
    /// unchecked only if it is visible, so items hidden by filtering keep their check state.
    /// </summary>
    private void dockWindow_Closed(object sender, EventArgs e) {
      IAddOnWindow i = ((DockableWindow)sender).Tag as IAddOnWindow;
      if (m_AddOnWindowsViewMenuItemsDict[i.guid].Visibility == Visibility.Visible) {
        m_AddOnWindowsViewMenuItemsDict[i.guid].IsChecked = false;
      }
    }

    /// <summary>
    /// Floating groups get a ScaleTransform whose two axes are bound to the global zoom factor, so
    /// they follow zoom changes. Docking again clears those bindings, drops the transform and
    /// re-applies the tooltips.
    /// </summary>
    private void dockWindow_DockSituationChanged(object sender, EventArgs e) {
      DockableWindow dw = (DockableWindow)sender;
      WindowGroup wg = dw.Parent as WindowGroup;
      if (dw.DockSituation == DockSituation.Floating) {
        ScaleTransform s = new ScaleTransform();
        Binding b1 = new Binding();
        b1.Source = CZoomFactor.globalZoomFactor;
        b1.Path = new PropertyPath("zoomFactor");
        BindingOperations.SetBinding(s, ScaleTransform.ScaleXProperty, b1);
        Binding b2 = new Binding();
        b2.Source = CZoomFactor.globalZoomFactor;
        b2.Path = new PropertyPath("zoomFactor");
        BindingOperations.SetBinding(s, ScaleTransform.ScaleYProperty, b2);
        wg.LayoutTransform = s;
      }
      else {
        if (wg != null) {
          if (wg.LayoutTransform is ScaleTransform) {
            BindingOperations.ClearAllBindings(wg.LayoutTransform);
          }
          wg.LayoutTransform = null;
          applyTooltipsToWindowGroup(wg);
        }
      }
    }

    /// <summary>
    /// Queues the prompt on the dispatcher; xmlFileChanged does the work.
    /// </summary>
    private void database_xmlFileChangedEvent(object sender, EventArgs e) {
      Dispatcher.BeginInvoke(new MethodInvoker(xmlFileChanged));
    }

    private void xmlFileChanged() {
      if (m_bInXMLFileChangedHandler) {
        return;
      }
      m_bInXMLFileChangedHandler = true;
      try {
        // we need to run a different process to update the database!
        //   our process must end before a new process is started
        //   we need to put a temporary file for the new process, load it'in therere, and only after that we can restart
        // and if online... we need to first go offline....
        //   so we reuse most of the actual save for closing code...
        if (CMessageBox.Show(getString("strXMLFileChanged"), getString("strXMLFileChangedDesc"), this.Title, new string[] { getString("strReloadXML"), getString("strNotReloadXML") }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, "strReloadXMLFile") == MessageBoxResultEx.Button1) {
          string tempSaveFile = Path.GetTempFileName();
          if (CProgramm.applicationControlManager.isOnlineMode) {
            CProgramm.applicationControlManager.goOffline();
          }
          CProgramm.applicationControlManager.saveFileAs(tempSaveFile, ((CBaseDatabase)CProgramm.database).currentTreeTable.rootNode);
          // start a new process - so kill this! - with parameter to delete the temporaryfile after load...
          Process p = Process.GetCurrentProcess();
          // The arguments are the quoted temp file path, /deleteLoadedFile, and
          // /waitForProcessExit followed by this process id; for example, with id 4242 the last
          // part is "/waitForProcessExit 4242".
          string locProcessArguments = string.Format("\"{0}\" /deleteLoadedFile /waitForProcessExit {1}", tempSaveFile, p.Id);
          // Removing ".vshost" from the module file name starts the plain executable when the
          // current process runs under a hosting process.
          Process.Start(p.MainModule.FileName.Replace(".vshost", ""), locProcessArguments);
          // and then kill ourself
          this.Close();
        }
      }
      finally {
        m_bInXMLFileChangedHandler = false;
      }
    }

    /// <summary>
    /// Both selecting an item and confirming typed text with Enter go through setUserLevel, which
    /// ignores empty names and resets the combo for unknown ones.
    /// </summary>
    private void m_ctrlUserLevelComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      string selectedLevelName = m_ctrlUserLevelComboBox.SelectedItem as string;
      setUserLevel(selectedLevelName);
    }

    /// <summary>
    /// A change in the visibility of the view content changes how the space is split, so the row
    /// heights are recomputed.
    /// </summary>
    private void CViewContentPresenter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
      setMainGridRowHeights();
    }

    private void versionTable_versionChangedEvent(object sender, EventArgs e) {
      updateToNewVersion();
    }

    private void m_ctrlUserLevelComboBox_KeyDown(object sender, KeyEventArgs e) {
      if (e.Key == Key.Enter) {
        string enteredLevelName = m_ctrlUserLevelComboBox.Text;
        setUserLevel(enteredLevelName);
      }
    }

    /// <summary>
    /// The context menu is given this window as its DataContext when it opens.
    /// </summary>
    private void viewContentContextMenu_Opened(object sender, RoutedEventArgs e) {
      ((ContextMenu)sender).DataContext = this;
    }

    /// <summary>
    /// A resize discards the remembered splits. It also re-creates the flash adorners, because
    /// their animations start from distances to the window edges, and those distances have changed.
    /// </summary>
    private void mainWindow_SizeChanged(object sender, SizeChangedEventArgs e) {
      resetMainGridRowHeights();
      updateFlashElements();
    }

    private void updateFlashElements() {
      removeFlashingFromElements();
      flashGUIElements(m_strFlashedGUIElements);
    }

    private void resetMainGridRowHeights() {
      m_viewAreaSizesDict.Clear();
      m_parameterAreaSizesDict.Clear();
      setMainGridRowHeights();
    }

    /// <summary>
    /// Builds the drag visual: a 24x24 semi-transparent icon per node, offset diagonally 4 pixels
    /// apart on a canvas sized to fit (three nodes give 36x36), plus a tooltip-coloured label. A
    /// single node shows its list name. Several nodes show counts of parameters and folders with
    /// singular or plural texts, and the recursive node count of the folders is added when it is
    /// above 1.
    /// </summary>
    private UIElement createUIClone(IList<IBaseTreeNode> a_nodes) {
      StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(5) };

      Canvas c = new Canvas();
      double cl = 0;
      double ct = 0;
      int paramCount = 0;
      int folderCount = 0;
      int subFolderNodeCount = 0;
      foreach (IBaseTreeNode i in a_nodes) {
        if (i.treeItemType == TTreeItemTypes.cDirectory) {
          folderCount++;
          // The recursive node counts of all dragged folders are summed into one total.
          subFolderNodeCount += ((IBaseDirectoryTreeNode)i).getAllTreeNodesInDirectory(true).Count;
        }
        if (i.treeItemType == TTreeItemTypes.cParameter) {
          paramCount++;
        }
        CListViewEntry l = new CListViewEntry(CProgramm.applicationControlManager);
        l.treeNode = i;
        l.listView = m_ctrlParameterListView;
        ImageSource img = null;
        // Nodes that are neither parameters nor directories get an empty image but still take a
        // position on the canvas.
        if (i.treeItemType == TTreeItemTypes.cParameter) {
          img = l.parameterImage;
        }
        if (i.treeItemType == TTreeItemTypes.cDirectory) {
          img = l.directoryImage;
        }
        Image im = new Image() { Source = img, Height = 24, Width = 24, Margin = new Thickness(0, 0, 10, 0) };
        im.Opacity = 0.6;
        Canvas.SetLeft(im, cl);
        Canvas.SetTop(im, ct);
        cl += 4;
        ct += 4;
        c.Children.Add(im);
      }
      c.Height = ct + 24;
      c.Width = cl + 24;
      string location = "";
      if (a_nodes.Count == 1) {
        CListViewEntry l = new CListViewEntry(CProgramm.applicationControlManager);
        l.treeNode = a_nodes[0];
        l.listView = m_ctrlParameterListView;
        location = l.name;
      }
      else {
        if (paramCount > 0) {
          location += paramCount.ToString() + " ";
          if (paramCount == 1) {
            location += " " + CGUIResourceManager.resourceManager.getString("strParameterCountSingular");
          }
          else {
            location += " " + CGUIResourceManager.resourceManager.getString("strParameterCountPlural");
          }
        }
        if (folderCount > 0) {
          if (location != "") {
            location += " , ";
          }
          location += folderCount.ToString() + " ";
          if (folderCount == 1) {
            location += " " + CGUIResourceManager.resourceManager.getString("strFolderCountSingular");
          }
          else {
            location += " " + CGUIResourceManager.resourceManager.getString("strFolderCountPlural");
          }
        }
      }
      if (subFolderNodeCount > 1) {
        location += " (" + CGUIResourceManager.resourceManager.getString("strSubFolderElementCount").Replace("$ELEMENT_COUNT$", subFolderNodeCount.ToString()) + ")";
      }
      TextBlock tb = new TextBlock() { Text = location, VerticalAlignment = System.Windows.VerticalAlignment.Center, Background = SystemColors.InfoBrush, Foreground = SystemColors.InfoTextBrush };
      sp.Children.Add(c);
      sp.Children.Add(tb);
      return sp;
    }

    /// <summary>
    /// Runs in the order windows, menu items, toolbar items, list columns. Each pass removes
    /// add-ons whose properties throw, so later passes skip them.
    /// </summary>
    private void filterAddOns() {
      filterAddOnWindows();
      filterAddOnMenuItems();
      filterAddOnToolbarItems();
      filterAddOnListViewColumns();
    }

    /// <summary>
    /// Inserts the missing columns of visible add-ons and removes the columns of hidden ones, so it
    /// can run any number of times.
    /// </summary>
    private void filterAddOnListViewColumns() {
      for (int i = 0; i < CProgramm.applicationControlManager.addOns.Count; i++) {
        ITV4AddOn addOn = CProgramm.applicationControlManager.addOns[i];
        try {
          if (addOn.addOnListViewColumns == null) {
            continue;
          }
          if (isAddOnVisible(addOn)) {
            foreach (IAddOnListViewColumn listViewColumn in addOn.addOnListViewColumns) {
              if (!m_ctrlParameterListView.containsListViewColumn(listViewColumn)) {
                m_ctrlParameterListView.insertListViewColumn(listViewColumn);
              }
            }
          }
          else {
            foreach (IAddOnListViewColumn listViewColumn in addOn.addOnListViewColumns) {
              if (m_ctrlParameterListView.containsListViewColumn(listViewColumn)) {
                m_ctrlParameterListView.removeListViewColumn(listViewColumn);
              }
            }
          }
        }
        catch (Exception x) {
          CHandledExceptionDlg.show(x);
          CProgramm.applicationControlManager.addOns.RemoveAt(i);
          i--;
        }
      }
    }

    /// <summary>
    /// For visible add-ons, each item loses its local Visibility; the toolbar and its View item are
    /// shown only for toolbars created for add-ons, and the toolbar only if its item is checked.
    /// For hidden add-ons, items are collapsed, and a toolbar whose items are now all non-visible
    /// is collapsed together with its View item.
    /// </summary>
    private void filterAddOnToolbarItems() {
      for (int i = 0; i < CProgramm.applicationControlManager.addOns.Count; i++) {
        ITV4AddOn addOn = CProgramm.applicationControlManager.addOns[i];
        try {
          if (addOn.addOnToolBarItems == null) {
            continue;
          }
          if (isAddOnVisible(addOn)) {
            foreach (IAddOnToolBarItem toolbarItem in addOn.addOnToolBarItems) {
              ToolBar t = findToolbarByName(toolbarItem.toolBarName);
              ((FrameworkElement)toolbarItem.toolBarItem).ClearValue(UIElement.VisibilityProperty);
              if (m_AddOnToolbarsViewMenuItemsDict.ContainsKey(t.Name)) {
                m_AddOnToolbarsViewMenuItemsDict[t.Name].Visibility = Visibility.Visible;
                if (m_AddOnToolbarsViewMenuItemsDict[t.Name].IsChecked) {
                  t.Visibility = Visibility.Visible;
                }
              }
            }
          } else {
            foreach (IAddOnToolBarItem toolbarItem in addOn.addOnToolBarItems) {
              ((FrameworkElement)toolbarItem.toolBarItem).Visibility = Visibility.Collapsed;
              ToolBar t = findToolbarByName(toolbarItem.toolBarName);
              bool displayToolbar = false;
              foreach (object o in t.Items) {
                if (((FrameworkElement)o).Visibility == Visibility.Visible) {
                  displayToolbar = true;
                  break;
                }
              }
              if (!displayToolbar) {
                t.Visibility = Visibility.Collapsed;
                m_AddOnToolbarsViewMenuItemsDict[t.Name].Visibility = Visibility.Collapsed;
              }
            }
          }

        } catch (Exception x) {
          CHandledExceptionDlg.show(x);
          CProgramm.applicationControlManager.addOns.RemoveAt(i);
          i--;
        }
      }

    }

    /// <summary>
    /// Menu items simply follow their add-on's visibility.
    /// </summary>
    private void filterAddOnMenuItems() {
      for (int i = 0; i < CProgramm.applicationControlManager.addOns.Count; i++) {
        ITV4AddOn addOn = CProgramm.applicationControlManager.addOns[i];
        try {
          if (addOn.addOnMenuItems == null) {
            continue;
          }
          if (isAddOnVisible(addOn)) {
            foreach (IAddOnMenuItem menuItem in addOn.addOnMenuItems) {
              ((FrameworkElement)menuItem.menuItem).Visibility = Visibility.Visible;
            }
          }
          else {
            foreach (IAddOnMenuItem menuItem in addOn.addOnMenuItems) {
              ((FrameworkElement)menuItem.menuItem).Visibility = Visibility.Collapsed;
            }
          }
        }
        catch (Exception x) {
          CHandledExceptionDlg.show(x);
          CProgramm.applicationControlManager.addOns.RemoveAt(i);
          i--;
        }
      }
    }

    /// <summary>
    /// Showing: a View item that was hidden becomes visible, and its window reopens if the item is
    /// still checked; items already visible are left as they are. Hiding: the item is hidden and
    /// the window closed. dockWindow_Closed skips hidden items, so the check state survives and the
    /// window reopens when the add-on becomes visible again.
    /// </summary>
    private void filterAddOnWindows() {
      for (int i = 0; i < CProgramm.applicationControlManager.addOns.Count; i++) {
        ITV4AddOn addOn = CProgramm.applicationControlManager.addOns[i];
        try {
          if (addOn.addOnWindows == null) {
            continue;
          }
          if (isAddOnVisible(addOn)) {
            foreach (IAddOnWindow window in addOn.addOnWindows) {
              if (m_AddOnWindowsViewMenuItemsDict[window.guid].Visibility != Visibility.Visible) {
                m_AddOnWindowsViewMenuItemsDict[window.guid].Visibility = Visibility.Visible;
                if (m_AddOnWindowsViewMenuItemsDict[window.guid].IsChecked) {
                  m_AddOnWindowsDict[window.guid].Open();
                }
              }
            }
          }
          else {
            foreach (IAddOnWindow window in addOn.addOnWindows) {
              m_AddOnWindowsViewMenuItemsDict[window.guid].Visibility = Visibility.Collapsed;
              m_AddOnWindowsDict[window.guid].Close();
            }
          }
        }
        catch (Exception x) {
          CHandledExceptionDlg.show(x);
          CProgramm.applicationControlManager.addOns.RemoveAt(i);
          i--;
        }
      }
    }

    /// <summary>
    /// An add-on passes when it has no user-level filter or the current level is listed in it, and
    /// likewise when it has no version filter or currentVersionNr is listed. For example, a level
    /// filter {2, 3} with level 1 hides it.
    /// </summary>
    private bool isAddOnVisible(ITV4AddOn a_addOn) {
      // test for User Level Filtering
      if (CProgramm.applicationControlManager.addOnUserLevelFilterDict.ContainsKey(a_addOn)) {
        bool foundLevel = false;
        foreach (int ul in CProgramm.applicationControlManager.addOnUserLevelFilterDict[a_addOn]) {
          if (ul == ((CBaseDatabase)CProgramm.database).userLevel) {
            foundLevel = true;
            break;
          }
        }
        if (!foundLevel) {
          return false;
        }
      }

      // test for Version id
      if (CProgramm.applicationControlManager.addOnVersionFilterDict.ContainsKey(a_addOn)) {
        bool foundVersion = false;
        foreach (int vid in CProgramm.applicationControlManager.addOnVersionFilterDict[a_addOn]) {
          if (vid == ((CBaseDatabase)CProgramm.database).versionTable.currentVersionNr) {
            foundVersion = true;
            break;
          }
        }
        if (!foundVersion) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Applies the id of the first level whose name matches exactly. An empty name is ignored, and
    /// an unknown name resets the combo.
    /// </summary>
    private void setUserLevel(string a_strLevelName) {
      if (string.IsNullOrEmpty(a_strLevelName)) {
        return;
      }
      string[] names = ((CBaseDatabase)CProgramm.database).currentLevelTable.names;
      int[] ids = ((CBaseDatabase)CProgramm.database).currentLevelTable.ids;
      for (int i = 0; i < names.Length; i++)
        if (names[i] == a_strLevelName) {
          CProgramm.setUserLevel(ids[i], a_strLevelName);
          return;
        }
      // reset user level combo's on error...
      updateUserLevelToolbarEntries();
    }

    /// <summary>
    /// After a version switch, the user level is adapted first; then the add-on filters, the level
    /// combo, and the database menu, help and addressing entries are rebuilt.
    /// </summary>
    private void updateToNewVersion() {
      ((CBaseDatabase)CProgramm.database).versionTable.updateUserLevelInNewVersion();
      filterAddOns();
      updateUserLevelToolbarEntries();
      updateDatabaseMenuAndToolbarEntries();
      updateDatabaseHelpMenuEntries();
      updateAddressingMenuItem();
    }

    /// <summary>
    /// Depth-first search by Name, starting with the control itself; only children that are
    /// ItemsControls are descended into. The foreach casts every item to FrameworkElement.
    /// </summary>
    private ItemsControl findMenuItemByName(ItemsControl a_ItemsControl, string a_strName) {
      if (a_ItemsControl.Name == a_strName) {
        return a_ItemsControl;
      }
      foreach (FrameworkElement o in a_ItemsControl.Items) {
        if (o is ItemsControl) {
          ItemsControl ics = findMenuItemByName(o as ItemsControl, a_strName);
          if (ics != null) {
            return ics;
          }
        }
      }
      return null;
    }

    private static string getString(string a_strToken) {
      return CGUIResourceManager.resourceManager.getString(a_strToken);
    }

    /// <summary>
    /// Uses the toolbar's name scope through FindName; returns null if no element with that name is
    /// found.
    /// </summary>
    private static FrameworkElement findToolBarElementByName(ToolBar a_toolbar, string a_strElementName) {
      return a_toolbar.FindName(a_strElementName) as FrameworkElement;
    }

    /// <summary>
    /// Searches the main tray first, then the device tray; the first toolbar with a matching Name
    /// is returned.
    /// </summary>
    private ToolBar findToolbarByName(string a_strToolBarName) {
      foreach (ToolBar toolbar in m_ctrlMainToolBarTray.ToolBars) {
        if (toolbar.Name == a_strToolBarName) {
          return toolbar;
        }
      }
      foreach (ToolBar toolbar in m_ctrlDeviceToolBarTray.ToolBars) {
        if (toolbar.Name == a_strToolBarName) {
          return toolbar;
        }
      }
      return null;
    }

    /// <summary>
    /// Switches the resource manager, the database and the stored default language, then refreshes
    /// every language-dependent part and ends with fireEvents.
    /// </summary>
    private void setLanguage(string a_strLanguage) {
      CGUIResourceManager.resourceManager.setLanguage(a_strLanguage);
      CProgramm.database.language = a_strLanguage;
      updateLanguage();
      updateLanguagesMenuItems();
      updateAddOnLanguages();
      updateUserLevelToolbarEntries();
      updateAddressingMenuItem();
      updateDatabaseHelpMenuEntries();
      updateDatabaseMenuAndToolbarEntries();
      m_ctrlParameterListView.updateLanguage();
      CWPFCommonLanguages.rm.setLanguage(a_strLanguage);

      CWindowsSettingsManagerProvider.languageDefault = CGUIResourceManager.language;

      CProgramm.applicationControlManager.fireEvents();
    }

    private void updateAddOnLanguages() {
      updateAddOnWindowLanguages();
      // nothing to do for Menu Items - they autolocalize themselves using bindings!
    }

    private void updateAddOnWindowLanguages() {
      foreach (DockableWindow dw in m_AddOnWindowsDict.Values) {
        try {
          WindowGroup wg = dw.Parent as WindowGroup;
          if (wg != null) {
            applyTooltipsToWindowGroup(wg);
          }
        }
        catch (Exception x) {
          CHandledExceptionDlg.show(x);
          continue;
        }
      }
    }

    /// <summary>
    /// Decides the split between the view area and the parameter list for the current directory.
    /// Collapsed view content gives all space to the list, and a directory without visible nodes
    /// gives all space to the view. Otherwise a remembered split is reused, or the desired view
    /// height is turned into star weights.
    /// </summary>
    private void setMainGridRowHeights() {
      if (isViewContentMaximized) {
        return;
      }
      m_ctrlParameterListViewGridRow.MinHeight = 100.0;
      m_ctrlParameterListViewGridRow.MaxHeight = Double.PositiveInfinity;
      if (m_ctrlViewContentPresenter.Visibility == Visibility.Collapsed) {
        m_ctrlViewAreaGridRow.Height = new GridLength(0);
        m_ctrlParameterListViewGridRow.Height = new GridLength(1, GridUnitType.Star);
        return;
      }
      if (hasCurrentDirectoryVisibleContent) {
        if (m_viewAreaSizesDict.ContainsKey(CProgramm.applicationControlManager.currentDirectory)) {
          m_ctrlViewAreaGridRow.Height = m_viewAreaSizesDict[CProgramm.applicationControlManager.currentDirectory];
          m_ctrlParameterListViewGridRow.Height = m_parameterAreaSizesDict[CProgramm.applicationControlManager.currentDirectory];
        }
        else {
          // Default weight for the list. With a NaN desired height the view gets 1* against 2*,
          // and the 2* weight also remains while the grid has no height yet.
          m_ctrlParameterListViewGridRow.Height = new GridLength(2, GridUnitType.Star);
          double locDesiredViewHeight = m_ctrlViewContentPresenter.getDesiredGridHeight();
          if (locDesiredViewHeight == 0.0) {
            m_ctrlViewAreaGridRow.Height = new GridLength(0);
            m_ctrlParameterListViewGridRow.Height = new GridLength(1, GridUnitType.Star);
          }
          else {
            if (Double.IsNaN(locDesiredViewHeight)) {
              m_ctrlViewAreaGridRow.Height = new GridLength(1, GridUnitType.Star);
            }
            else {
              // For example, a desired height of 300 in a 900-pixel grid becomes 302, under the
              // cap of 900 / 1.5 = 600, giving weights of 0.336 for the view and 0.664 for the
              // list. A desired height of 800 is capped at 600, giving 0.667 and 0.333.
              if (m_ctrlMainGrid.ActualHeight > 0) {
                locDesiredViewHeight += 2; // allow access to the resize elements ...
                locDesiredViewHeight = Math.Min(locDesiredViewHeight, m_ctrlMainGrid.ActualHeight / 1.5);
                double locRelativeUpperHeight = locDesiredViewHeight / m_ctrlMainGrid.ActualHeight;
                double locRelativeLowerHeight = 1 - locRelativeUpperHeight;
                m_ctrlParameterListViewGridRow.Height = new GridLength(locRelativeLowerHeight, GridUnitType.Star);
                m_ctrlViewAreaGridRow.Height = new GridLength(locRelativeUpperHeight, GridUnitType.Star);
              }
            }
          }
        }
      }
      else {
        // With no visible nodes, the list row is forced to zero height through its minimum,
        // maximum and height.
        m_ctrlParameterListViewGridRow.MinHeight = 0.0;
        m_ctrlParameterListViewGridRow.MaxHeight = 0.0;
        m_ctrlParameterListViewGridRow.Height = new GridLength(0, GridUnitType.Pixel);
        m_ctrlViewAreaGridRow.Height = new GridLength(1, GridUnitType.Star);
      }
    }

    /// <summary>
    /// False without a current directory. Otherwise it scans the directory's nodes, got with false
    /// as the argument, and returns true at the first node whose isItemVisible is set.
    /// </summary>
    private bool hasCurrentDirectoryVisibleContent {
      get {
        if (CProgramm.applicationControlManager.currentDirectory != null) {
          foreach (IBaseTreeNode node in CProgramm.applicationControlManager.currentDirectory.getAllTreeNodesInDirectory(false)) {
            if (node.isItemVisible) {
              return true;
            }
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Maximizing collapses the list row and unpins every docked window, recording each one's
    /// pinned state first. Un-maximizing restores the minimum height and recomputes the rows. It
    /// then restores the pinned state of windows that are still docked and were recorded.
    /// </summary>
    private void onIsViewContentMaximiedChanged() {
      if (isViewContentMaximized) {
        m_ctrlParameterListViewGridRow.MinHeight = 0;
        m_ctrlParameterListViewGridRow.Height = new GridLength(0);
        m_ctrlViewAreaGridRow.Height = new GridLength(1, GridUnitType.Star);
        // maximized windows!
        m_maximizePinDict.Clear();
        foreach (DockableWindow d in m_ctrlDockSide.GetAllWindows()) {
          if (d.DockSituation == DockSituation.Docked) {
            m_maximizePinDict.Add(d, d.Pinned);
          }
        }
        foreach (DockableWindow d in m_ctrlDockSide.GetAllWindows()) {
            if (d.DockSituation == DockSituation.Docked) {
              d.Pinned = false;
            }
        }
      }
      else {
        m_ctrlParameterListViewGridRow.MinHeight = 100;
        setMainGridRowHeights();
        // maximized windows!
        foreach (DockableWindow d in m_ctrlDockSide.GetAllWindows()) {
          if (d.DockSituation == DockSituation.Docked && m_maximizePinDict.ContainsKey(d)) {
            d.Pinned = m_maximizePinDict[d];
          }
        }
      }
    }

    /// <summary>
    /// The title is the application title, prefixed with the file name without extension when a
    /// file is loaded; for example, "plant1 - " followed by the application title.
    /// </summary>
    private void updateWindowTitle() {
      string title = CProgramm.database.applicationTitle;
      if (!string.IsNullOrEmpty(CProgramm.applicationControlManager.fileName)) {
        title = Path.GetFileNameWithoutExtension(CProgramm.applicationControlManager.fileName) + " - " + title;
      }
      this.Title = title;
    }

    /// <summary>
    /// The icon of a menu row is looked up by the row's name.
    /// </summary>
    private ImageSource getMENUImage(int a_nIndex) {
      return CTV4IconManager.getImage(((CBaseDatabase)CProgramm.database).currentMenuTable.names[a_nIndex], false);
    }

    /// <summary>
    /// Re-applies pseudoMaximize when the user maximizes; it only changes anything when noMaximize
    /// is configured.
    /// </summary>
    private void Window_StateChanged(object sender, EventArgs e) {
      if (WindowState == WindowState.Maximized) {
        pseudoMaximize();
      }
    }

    /// <summary>
    /// Names of the elements currently flashed, as received. It stays empty until the first flash
    /// request, so updateFlashElements does nothing before that.
    /// </summary>
    private string[] m_strFlashedGUIElements = new string[] {};

    /// <summary>
    /// Converter for the Docked menu item: it returns true only for Docked. The binding is one-way,
    /// so ConvertBack is never called.
    /// </summary>
    private class CDockSituationToBooleanConverter : IValueConverter {
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        return (DockSituation)value == DockSituation.Docked;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Parameterless delegate used with the invoke wrapper and dispatcher calls in this class.
    /// </summary>
    private delegate void MethodInvoker();

  }
}
