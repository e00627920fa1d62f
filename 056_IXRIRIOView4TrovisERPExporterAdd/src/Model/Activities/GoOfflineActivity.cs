/*
 * Switches device communication offline as an export step. The call is synchronous and its outcome
 * is not checked, so doWork sets no error itself. The name comes from a localized resource and is
 * refreshed on language change.
 */
using System;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    public class GoOfflineActivity : ExportActivity
    {
        private IDeviceCommunicationService m_deviceCommunicationService;

        public GoOfflineActivity(IDataManagerService a_dataManagerService,
                                 ITrovisViewModuleService a_trovisViewModuleService,
                                 IDeviceCommunicationService a_deviceCommunicationService) : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("GoOfflineActivityName"))
        {
            // A null service throws ArgumentNullException here, so doWork can call it without a
            // check.
            m_deviceCommunicationService = a_deviceCommunicationService ?? throw new ArgumentNullException("The IDeviceCommunicationService argument may not be null!");
        }


        protected override void doWork()
        {
            m_deviceCommunicationService.GoOffline();
        }

        protected override void OnLanguageChanged()
        {
            this.name = TrovisERPExporterAddOnResources.LanguageManager.getString("GoOfflineActivityName");
        }
    }
}
