using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.Activities;
using IXRIRIO.View4.LorraVia.Model.Activities.MappingRules;
using IXRIRIO.View4.LorraVia.Model.MappingRules;
using IXRIRIO.View4.LorraVia.Resources;

namespace IXRIRIO.View4.LorraVia.Services
{
    /// <summary>
    /// The export of a data record to the device: the activities run one after the other on a
    /// worker thread until one fails or is cancelled. When the record needs another module, the
    /// module check starts the program with it (and the export) anew, and this export ends there.
    /// </summary>
    public class ExportService : IExportService
    {
        /// <summary>
        /// Runs in list order; the view models are built from this same list.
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
            // Kept in fields: the serial number is set on the first before each run, and the run's
            // end test compares against the second.
            m_getDataRecordActivity = new GetDataRecordActivity(a_dataManagerService, a_trovisViewModuleService);
            m_moduleCheckActivity = new TrovisViewModuleCheckActivity(a_dataManagerService, a_trovisViewModuleService);

            // One group activity in the list; its rules apply in the order added.
            ExportActivityGroup mappingRules = new ExportActivityGroup(a_dataManagerService, a_trovisViewModuleService,
                () => LorraViaResources.LanguageManager.getString("MappingRulesActivityGroupName"));
            mappingRules.addActivity(new ApplyMappingRuleActivity<ArbaMappingRule>(a_dataManagerService, a_trovisViewModuleService, "ARBA"));
            mappingRules.addActivity(new ApplyMappingRuleActivity<ArbeMappingRule>(a_dataManagerService, a_trovisViewModuleService, "ARBE"));
            mappingRules.addActivity(new ApplyMappingRuleActivity<BsMappingRule>(a_dataManagerService, a_trovisViewModuleService, "BS"));
            mappingRules.addActivity(new ApplyMappingRuleActivity<VdMappingRule>(a_dataManagerService, a_trovisViewModuleService, "VD"));
            mappingRules.addActivity(new ApplyMappingRuleActivity<NormMappingRule>(a_dataManagerService, a_trovisViewModuleService, "NORM"));
            mappingRules.addActivity(new ApplyMappingRuleActivity<ManufacturerActorMappingRule>(a_dataManagerService, a_trovisViewModuleService, "MANUFACTURER_ACTUATOR"));
            mappingRules.addActivity(new ApplyMappingRuleActivity<ManufacturerValveMappingRule>(a_dataManagerService, a_trovisViewModuleService, "MANUFACTURER_VALVE"));
            mappingRules.addActivity(new ApplyMappingRuleActivity<ProductionDateMappingRule>(a_dataManagerService, a_trovisViewModuleService, "PRODUCTION_DATE"));
            mappingRules.addActivity(new ApplyMappingRuleActivity<UseLeftExpressionWhenDetectingEqualTokenMappingRule>(a_dataManagerService, a_trovisViewModuleService, "="));

            // The database is open only while the record is fetched. The module check must come
            // after the fetch, since it reads the record's module key and version.
            m_activities.Add(new DatabaseConnectionActivity(a_dataManagerService, a_trovisViewModuleService));
            m_activities.Add(m_getDataRecordActivity);
            m_activities.Add(new DatabaseDisconnectionActivity(a_dataManagerService, a_trovisViewModuleService));
            m_activities.Add(m_moduleCheckActivity);
            // ChangeUserLevel and RestoreUserLevel bracket the device steps; the device data is
            // stored last, after the device is disconnected.
            m_activities.Add(new ChangeUserLevelActivity(a_dataManagerService, a_trovisViewModuleService));
            m_activities.Add(new LoadDefaultDataSetActivity(a_dataManagerService, a_trovisViewModuleService));
            m_activities.Add(new ConnectToDeviceActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunicationService));
            m_activities.Add(new CompareSerialNumbersActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunicationService));
            m_activities.Add(new ResetDeviceToDeliveryStateActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunicationService));
            m_activities.Add(new ReadDataFromDeviceActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunicationService));
            m_activities.Add(new TagEvaluationActivity(a_dataManagerService, a_trovisViewModuleService));
            m_activities.Add(mappingRules);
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
        public Task ExportDeviceDataFromSapAsync(int a_serialNumber)
        {
            // The check and the set share one lock, so two calls cannot both start a run; the
            // second gets a completed task and its serial number is dropped.
            lock (m_lock)
            {
                if (IsExportActive)
                {
                    return Task.CompletedTask;
                }
                IsExportActive = true;
            }
            // Set only after the flag is taken, so a rejected call cannot change the number of the
            // running export.
            m_getDataRecordActivity.SerialNumber = a_serialNumber;
            // The run ends after the module check when the record needs another module; && keeps
            // the data record from being read for any other activity.
            return runActivitiesAsync(m_activities,
                a_activity => a_activity == m_moduleCheckActivity && !m_trovisViewModuleService.IsCorrectModuleActive(m_dataManagerService.DataRecord.TrovisViewModuleKey, m_dataManagerService.DataRecord.TrovisViewModuleVersion),
                () =>
                {
                    // Cleared before ExportDone, so a handler may start the next export.
                    IsExportActive = false;
                    ExportDone?.Invoke(this, EventArgs.Empty);
                });
        }

        /// <summary>
        /// Resets the activities, then runs them one after the other on a worker thread until one
        /// fails or is cancelled, or a_isEndAfter ends the run after it; a_done runs at the end.
        /// </summary>
        internal static Task runActivitiesAsync(IEnumerable<IActivity> a_activities, Func<IActivity, bool> a_isEndAfter, Action a_done)
        {
            // Reset runs on the calling thread before the worker starts, so every activity starts
            // clean, even those the last run never reached.
            foreach (IActivity activity in a_activities)
            {
                activity.reset();
            }
            return Task.Run(() =>
            {
                try
                {
                    foreach (IActivity activity in a_activities)
                    {
                        activity.execute();
                        // An activity that fails, is cancelled or meets a_isEndAfter ends the run;
                        // the activities after it are not executed.
                        if (activity.isFailed || activity.isCancelled || a_isEndAfter(activity))
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    // In finally, so a_done runs even when execute throws; the exception then ends
                    // up in the returned task.
                    a_done();
                }
            });
        }
    }
}
