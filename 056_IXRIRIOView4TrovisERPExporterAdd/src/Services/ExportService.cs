using IXRIRIO.Common;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.ConversionRules;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
    /// <summary>
    /// The export of an ERP data record to the device: the activities run one after the other on a
    /// worker thread until one fails or is cancelled. When the record needs another module, the
    /// module check starts the program with it (and the export) anew, and this export ends there.
    /// </summary>
    public class ExportService : IExportService
    {
        /// <summary>
        /// The list order is the run order. The module check must follow the record fetch, because
        /// the predicate below reads the record's module key and version. Validation comes before
        /// the write, and the data is stored only after disconnecting and restoring the user level.
        /// </summary>
        private readonly List<IActivity> m_activities = new List<IActivity>();
        private readonly GetDataRecordActivity m_getDataRecordActivity;
        private readonly TrovisViewModuleCheckActivity m_moduleCheckActivity;
        private readonly IDataManagerService m_dataManagerService;
        private readonly ITrovisViewModuleService m_trovisViewModuleService;
        private readonly object m_lock = new object();

        public ExportService(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService,
            IDeviceCommunicationService a_deviceCommunicationService, IDialogService a_dialogService)
        {
            m_dataManagerService = a_dataManagerService;
            m_trovisViewModuleService = a_trovisViewModuleService;
            m_getDataRecordActivity = new GetDataRecordActivity(a_dataManagerService, a_trovisViewModuleService);
            m_moduleCheckActivity = new TrovisViewModuleCheckActivity(a_dataManagerService, a_trovisViewModuleService);

            // The two conversion rules run as one activity, production date before string format,
            // both after tag evaluation and before the export data is applied.
            ExportActivityGroup conversionRules = new ExportActivityGroup(a_dataManagerService, a_trovisViewModuleService,
                () => TrovisERPExporterAddOnResources.LanguageManager.getString("ConversionRulesActivityGroupName"));
            conversionRules.addActivity(new ApplyConversionRuleActivity<ProductionDateConversionRule>(a_dataManagerService, a_trovisViewModuleService, "productionDate"));
            conversionRules.addActivity(new ApplyConversionRuleActivity<StringFormatConversionRule>(a_dataManagerService, a_trovisViewModuleService, "stringFormat"));

            m_activities.Add(m_getDataRecordActivity);
            m_activities.Add(m_moduleCheckActivity);
            m_activities.Add(new GoOfflineActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunicationService));
            m_activities.Add(new ChangeUserLevelActivity(a_dataManagerService, a_trovisViewModuleService));
            m_activities.Add(new LoadDefaultDataSetActivity(a_dataManagerService, a_trovisViewModuleService));
            m_activities.Add(new ConnectToDeviceActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunicationService));
            m_activities.Add(new CompareSerialNumbersActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunicationService));
            m_activities.Add(new ResetDeviceToDeliveryStateActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunicationService));
            m_activities.Add(new ReadDataFromDeviceActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunicationService));
            m_activities.Add(new TagEvaluationActivity(a_dataManagerService, a_trovisViewModuleService));
            m_activities.Add(conversionRules);
            m_activities.Add(new ApplyExportDataToTrovisViewActivity(a_dataManagerService, a_trovisViewModuleService));
            m_activities.Add(new ValidateDataActivity(a_dataManagerService, a_trovisViewModuleService));
            m_activities.Add(new WriteDataToDeviceActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunicationService));
            m_activities.Add(new DisconnectFromDeviceActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunicationService));
            m_activities.Add(new RestoreUserLevelActivity(a_dataManagerService, a_trovisViewModuleService));
            m_activities.Add(new StoreDeviceDataActivity(a_dataManagerService, a_trovisViewModuleService, a_dialogService));
        }

        public IEnumerable<IActivity> ExportActivities
        {
            get { return m_activities; }
        }

        public bool IsExportActive { get; private set; }

        public event EventHandler ExportDone;

        /// <summary>
        /// Nothing is started while an export runs.
        /// </summary>
        public Task ExportDeviceDataFromSapAsync(string a_serialNumber)
        {
            // The lock makes the check and the set one step, so two concurrent calls can't both
            // start. A rejected call gets a completed task rather than the running export.
            lock (m_lock)
            {
                if (IsExportActive)
                {
                    return Task.CompletedTask;
                }
                IsExportActive = true;
            }
            // The serial number is set only after the flag is taken, so a rejected call can't
            // overwrite it for the running export.
            m_getDataRecordActivity.SerialNumber = a_serialNumber;
            // The predicate is true only for the module check, and only when the record's module
            // key and version are not the active ones.
            return LorraVia.Services.ExportService.runActivitiesAsync(m_activities,
                a_activity => a_activity == m_moduleCheckActivity && !m_trovisViewModuleService.IsCorrectModuleActive(m_dataManagerService.DataRecord.TrovisViewModuleKey, m_dataManagerService.DataRecord.TrovisViewModuleVersion),
                () =>
                {
                    // The flag is cleared before ExportDone is raised, so a handler can start the
                    // next export at once.
                    IsExportActive = false;
                    ExportDone?.Invoke(this, EventArgs.Empty);
                });
        }
    }
}
