/*
 * Base for the add-on's UI item. It builds the services the export view needs, wires them into the
 * view model and view, and retranslates the view when the database language changes.
 * CreateExportView fills every service field by blocking on CreateServicesAsync. If the command
 * line has a serial number, it starts an export at once, and after a module-change launch it logs
 * in once the view has loaded. A debug-only developer window reuses the same services.
 */
using System.Diagnostics;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;
using IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels;
using IXRIRIO.View4.TrovisERPExporterAddOn.Views;

namespace IXRIRIO.View4.TrovisERPExporterAddOn
{
    public abstract class TrovisERPExporterAddOnItem
    {
        protected IBaseDatabase Database { get; }

        private MicrosoftAuthenticationService m_authenticationService;
        private DataManagerService m_dataManagerService;
        private DialogService m_dialogService;
        private DeveloperWindowView m_developerWindowView;
        private DeviceCommunicationService m_deviceCommunicationService;
        private ExportService m_exportService;
        private MicrosoftGraphAPIService m_MicrosoftGraphAPIService;
        private TrovisERPExporterView m_exportView;
        private TrovisERPExporterViewModel m_exportWindowViewModel;
        private TrovisViewModuleService m_trovisViewModuleService;



        /// <summary>
        /// The language handler is hooked before any view exists, so OnLanguageChanged can run
        /// while the view and view model fields are still null.
        /// </summary>
        public TrovisERPExporterAddOnItem(IBaseDatabase a_baseDatabase)
        {
            Database = a_baseDatabase ?? throw new ArgumentNullException(nameof(a_baseDatabase), "The base database may not be null!");

            a_baseDatabase.languageChangedEvent += delegate (object _, EventArgs _)
            {
                OnLanguageChanged();
            };
        }

        public TrovisERPExporterView CreateExportView(TrovisERPExporterAddOnCommandLineArguments? a_commandLineArguments = null)
        {
            // Services are built on a pool thread and waited for synchronously, so the caller
            // blocks until authentication setup finishes. Task.Run keeps their continuations off
            // the calling thread's synchronization context, which the Wait would otherwise block.
            // Failures arrive wrapped in an AggregateException.
            Task.Run(() => CreateServicesAsync(a_commandLineArguments)).Wait();

            // The toggle's starting state comes from the saved user settings.
            m_exportWindowViewModel = new TrovisERPExporterViewModel(m_dataManagerService, m_exportService, m_trovisViewModuleService, m_authenticationService, m_MicrosoftGraphAPIService)
            {
                IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked = Properties.Settings.Default.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked
            };

            m_exportView = new TrovisERPExporterView(m_exportWindowViewModel);

            if (!string.IsNullOrWhiteSpace(a_commandLineArguments?.SerialNumber))
            {
                // The export runs without being awaited. The continuation runs whether the task
                // succeeds or fails, and clears IsModuleChangeActive either way.
                _ = m_exportService.ExportDeviceDataFromSapAsync(a_commandLineArguments.SerialNumber).ContinueWith(a_task =>
                {
                    m_trovisViewModuleService.IsModuleChangeActive = false;
                });
            }

            TrovisERPExporterAddOnResources.LanguageManager.translateControl(m_exportView);

            // The dialog service gets its owner only here, after the view has loaded, and the
            // export started above may already be running by then.
            m_exportView.Loaded += async delegate (object _, RoutedEventArgs _)
            {
                m_dialogService.Owner = Application.Current.MainWindow;

                if (a_commandLineArguments?.IsLaunchedByModuleChange ?? false)
                {
                    await m_exportWindowViewModel.LogInAsync();
                }
            };

            return m_exportView;
        }

        /// <summary>
        /// Order matters: the Graph API service takes the authentication service, and the export
        /// service takes the data manager, view module, device communication and dialog services.
        /// Each service is created before any service that uses it.
        /// </summary>
        private async Task CreateServicesAsync(TrovisERPExporterAddOnCommandLineArguments? a_commandLineArguments = null)
        {
            m_authenticationService = await MicrosoftAuthenticationService.CreateAsync(a_commandLineArguments?.IsLaunchedByModuleChange ?? false);

            // The database is cast to IApplicationInfo, which throws InvalidCastException if the
            // host's database does not implement it.
            m_deviceCommunicationService = new DeviceCommunicationService((IApplicationInfo)Database);

            m_trovisViewModuleService = new TrovisViewModuleService(Database, a_commandLineArguments?.IsLaunchedByModuleChange ?? false);

            m_MicrosoftGraphAPIService = new MicrosoftGraphAPIService(m_authenticationService);

            m_dataManagerService = new DataManagerService
            {
                DataManager = new ERPDataManager()
            };

            m_dialogService = new DialogService();

            m_exportService = new ExportService(m_dataManagerService, m_trovisViewModuleService, m_deviceCommunicationService, m_dialogService);
        }

        /// <summary>
        /// The view model is null until CreateExportView has run, hence the null-conditional call.
        /// </summary>
        internal virtual void OnLanguageChanged()
        {
            TrovisERPExporterAddOnResources.LanguageManager.translateControl(m_exportView);
            m_exportWindowViewModel?.InitializeLanguageDependentStrings();
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are left out of builds where
        /// DEBUG is not defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void OpenDeveloperWindow()
        {
            // Only one developer window is kept. The first call creates it and clears the field
            // when it closes, and later calls give the open window a fresh view model and show it
            // again.
            if (m_developerWindowView == null)
            {
                m_developerWindowView = new DeveloperWindowView
                {
                    DataContext = new DeveloperWindowViewModel(m_dataManagerService, m_exportService, m_authenticationService),
                    Icon = TrovisERPExporterAddOnResources.ExportDataIcon,
                    Owner = Application.Current.MainWindow,
                    Title = "TrovisExporterAddOn - Developer Window"
                };

                m_developerWindowView.Closed += delegate (object? sender, EventArgs _)
                {
                    m_developerWindowView = null;
                };
            }
            else
            {
                m_developerWindowView.DataContext = new DeveloperWindowViewModel(m_dataManagerService, m_exportService, m_authenticationService);
            }

            m_developerWindowView.Show();
        }
    }
}
