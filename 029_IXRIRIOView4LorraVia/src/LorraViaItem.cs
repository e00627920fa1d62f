/*
 * Builds and wires the export user interface shared by the window, menu and toolbar entry points.
 * CreateExportView first creates a fresh set of services through CreateServices, then binds a view
 * model over them to a new export view. OpenAddOnWindow wraps that view in a floating window once
 * and tears the services down when the window closes. Services and views live in private fields
 * that each CreateExportView call overwrites, and database language changes flow into
 * OnLanguageChanged, which subclasses extend.
 */
namespace IXRIRIO.View4.LorraVia;

using Newtonsoft.Json;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;

using IXRIRIO.Common;
using IXRIRIO.Common.Security;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using IXRIRIO.View4.LorraVia.ViewModels;
using IXRIRIO.View4.LorraVia.Views;

public abstract class LorraViaItem
{
    /// <summary>
    /// The handler calls the virtual OnLanguageChanged, so subclass overrides run through this one
    /// subscription.
    /// </summary>
    public LorraViaItem(IBaseDatabase a_baseDatabase)
    {
        this.Database = a_baseDatabase ?? throw new ArgumentNullException("The base database may not be null!");

        a_baseDatabase.languageChangedEvent += (sender, e) =>
        {
            this.OnLanguageChanged();
        };
    }

    public RenvirexExportView CreateExportView(LorraViaCommandLineArguments a_commandLineArguments = null)
    {
        this.CreateServices(a_commandLineArguments);

        // The hide-items toggle starts from the saved user setting, which the floating window's
        // Closed handler writes back.
        this.m_exportWindowViewModel = new RenvirexExportViewModel(
            this.m_dataManagerService,
            this.m_exportService,
            this.m_trovisViewModuleService)
        {
            IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked = Properties.Settings.Default.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked,
        };

        this.m_exportView = new RenvirexExportView
        {
            DataContext = this.m_exportWindowViewModel,
        };

        LorraViaResources.LanguageManager.translateControl(this.m_exportView);

        // Once this view has loaded, dialogs get the host's main window as their owner.
        this.m_exportView.Loaded += (sender, e) =>
        {
            this.m_dialogService.Owner = Application.Current.MainWindow;
        };

        return this.m_exportView;
    }

    protected IBaseDatabase Database { get; }

    #region Parts
    private void CreateServices(LorraViaCommandLineArguments a_commandLineArguments = null)
    {
        // The export service built below takes these earlier services, so they must be created
        // first. The module-change flag defaults to false when no arguments were given.
        this.m_deviceCommunicationService = new DeviceCommunicationService((IApplicationInfo)this.Database);
        this.m_trovisViewModuleService = new TrovisViewModuleService(this.Database, a_commandLineArguments?.IsLaunchedByModuleChange ?? false);

        // Load Oracle server connection parameters
        var credentialsFilePath = Path.Combine(
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
            "LorraVia",
            "OracleConnectionCredentials.json");

        // The file is looked up in a LorraVia folder beside the executing assembly. Without it,
        // the Empty credentials are used; with it, the file text is decrypted first and the
        // resulting JSON is deserialized.
        OracleDataManagerCredentials oracleDataManagerCredentials = OracleDataManagerCredentials.Empty;
        if (File.Exists(credentialsFilePath))
        {
            oracleDataManagerCredentials = JsonConvert.DeserializeObject<OracleDataManagerCredentials>(CTripleDesCryptography.decryptString(File.ReadAllText(credentialsFilePath)));
        }

        this.m_dataManagerService = new DataManagerService
        {
            DataManager = new OracleDataManager(oracleDataManagerCredentials),
        };

        this.m_dialogService = new DialogService();

        this.m_exportService = new ExportService(
            this.m_dataManagerService,
            this.m_trovisViewModuleService,
            this.m_deviceCommunicationService,
            this.m_dialogService);

        var serialNumber = a_commandLineArguments?.SerialNumber;
        // Only a whole number starts an automatic export: "0042" exports device 42, while "42A"
        // exports nothing.
        if (!string.IsNullOrWhiteSpace(serialNumber) && int.TryParse(serialNumber, out int serialNumberInt))
        {
            // The export is started without waiting for it. The continuation clears the
            // module-change flag whether the task completes, faults or is cancelled.
            this.m_exportService.ExportDeviceDataFromSapAsync(serialNumberInt).ContinueWith(a_task =>
            {
                this.m_trovisViewModuleService.IsModuleChangeActive = false;
            });
        }
    }

    #region Developer Window
    /// <summary>
    /// Conditional("DEBUG") removes calls to this method from builds without the DEBUG symbol.
    /// </summary>
    [Conditional("DEBUG")]
    private void OpenDeveloperWindow()
    {
        // An open developer window is reused, but it gets a new view model so it binds to the
        // current services.
        if (this.m_developerWindowView == null)
        {
            this.m_developerWindowView = new DeveloperWindowView
            {
                DataContext = new DeveloperWindowViewModel(
                    this.m_dataManagerService,
                    this.m_exportService,
                    this.m_trovisViewModuleService),
                Icon = LorraViaResources.ExportDataIcon,
                Owner = Application.Current.MainWindow,
                Title = $"{"LorraVia"} - Developer Window",
            };

            // Clearing the field on close makes the next call create a new window.
            this.m_developerWindowView.Closed += (sender, e) =>
            {
                this.m_developerWindowView = null;
            };
        }
        else
        {
            this.m_developerWindowView.DataContext = new DeveloperWindowViewModel(
                this.m_dataManagerService,
                this.m_exportService,
                this.m_trovisViewModuleService);
        }

        this.m_developerWindowView.Show();
    }
    #endregion Developer Window

    /// <summary>
    /// Hidden from IntelliSense. A second call while the window is open only shows it again and
    /// keeps the same services.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal void OpenAddOnWindow(LorraViaCommandLineArguments a_commandLineArguments = null)
    {
        if (this.m_exportWindowView == null)
        {
            RenvirexExportView exportView = this.CreateExportView(a_commandLineArguments);

            this.m_exportWindowView = new RenvirexExportWindowView
            {
                Icon = LorraViaResources.ExportDataIcon,
                Owner = Application.Current.MainWindow,
                Title = LorraViaResources.LanguageManager.getString("AddOnTitle"),
                Content = exportView,
            };

            this.m_dialogService.Owner = this.m_exportWindowView;

            LorraViaResources.LanguageManager.translateControl(this.m_exportWindowView);

            this.m_exportWindowView.Loaded += (sender, e) =>
            {
            };

            // Closing ends this window's session: both disposable services are disposed, the
            // developer window closes, the module service state is restored and the toggle is
            // saved. Clearing the field makes the next open rebuild everything through
            // CreateExportView.
            this.m_exportWindowView.Closed += (sender, e) =>
            {
                this.m_deviceCommunicationService.Dispose();
                this.m_developerWindowView?.Close();
                this.m_dataManagerService.Dispose();

                this.m_exportWindowView = null;

                this.m_trovisViewModuleService.DeactivateAutomatedMessageBoxProvider();
                this.m_trovisViewModuleService.RestoreUserLevel();
                Properties.Settings.Default.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked = this.m_exportWindowViewModel.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked;
                Properties.Settings.Default.Save();
            };
        }

        this.m_exportWindowView.Show();
    }
    #endregion Parts

    #region Events
    internal virtual void OnLanguageChanged()
    {
        // The language can change before any view exists, so the view model may still be null.
        LorraViaResources.LanguageManager.translateControl(this.m_exportView);
        this.m_exportWindowViewModel?.InitializeLanguageDependentStrings();
    }
    #endregion Events

    #region Private Fields
    /// <summary>
    /// Each of these stays null until CreateServices or CreateExportView fills it.
    /// </summary>
    private DataManagerService m_dataManagerService = null;
    private DialogService m_dialogService = null;
    private DeveloperWindowView m_developerWindowView = null;
    private DeviceCommunicationService m_deviceCommunicationService = null;
    private ExportService m_exportService = null;
    private RenvirexExportView m_exportView = null;
    private RenvirexExportViewModel m_exportWindowViewModel = null;
    private RenvirexExportWindowView m_exportWindowView = null;
    private TrovisViewModuleService m_trovisViewModuleService = null;
    #endregion Private Fields
}
