using System;
using System.Linq;
using System.Threading;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.TypeExtensions;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    public class ConnectToDeviceActivity : ExportActivity
    {
        private IDeviceCommunicationService m_deviceCommunicationService;

        private Boolean m_isVersionConversionDetected;


        public ConnectToDeviceActivity(IDataManagerService a_dataManagerService,
                                       ITrovisViewModuleService a_trovisViewModuleService,
                                       IDeviceCommunicationService a_deviceCommunicationService) : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("ConnectToDeviceActivityName"))
        {
            m_deviceCommunicationService = a_deviceCommunicationService ?? throw new ArgumentNullException("The IDeviceCommunicationService argument may not be null!");
        }


        /// <summary>
        /// Raised by the module during connect. It marks that a version conversion happened, which
        /// triggers the firmware check.
        /// </summary>
        private void TrovisViewModuleService_VersionConverted(object? sender, EventArgs e)
        {
            m_isVersionConversionDetected = true;
        }

        protected override void doWork()
        {
            // Subscribed before connecting so a conversion raised during the connect is not
            // missed. The flag is reset first, so a value left from an earlier run does not carry
            // into the next.
            m_isVersionConversionDetected = false;
            TrovisViewModuleService.VersionConverted += TrovisViewModuleService_VersionConverted;

            var beginConnectToDeviceAutoResetEvent = new AutoResetEvent(false);

            m_deviceCommunicationService.BeginConnectToDevice((a_successFlag, a_errorMessage) =>
            {
                if (!a_successFlag)
                {
                    this.setError(a_errorMessage ?? TrovisERPExporterAddOnResources.LanguageManager.getString("ConnectToDeviceFailure"));
                }

                beginConnectToDeviceAutoResetEvent.Set();
            });

            // Blocks the activity thread until the connect callback runs.
            beginConnectToDeviceAutoResetEvent.WaitOne();

            // If there is a version conversion detected in IXRIRIO TrovisView versions above V3, we additionally want to check, whether the firmware number identifies correctly as the
            // one that was expected according to the source data provided...
            if (m_isVersionConversionDetected)
            {
                // Requires exactly one "firmware" item with a numeric parameter id, or this throws
                // before the handler is removed.
                var firmwareDataRecordItem = DataManagerService.DataRecord.SourceItems.Single(a_dataRecordItem => a_dataRecordItem.ERPPropertyName == "firmware");

                Int32 firmwareParameterId = Int32.Parse(firmwareDataRecordItem.TrovisViewParameterId);

                IBaseTreeNode firmwareTreeNode = TrovisViewModuleService.Database.getSapExportSuitableTreeNode(firmwareParameterId);

                var beginReadTreeNodesAutoResetEvent = new AutoResetEvent(false);

                m_deviceCommunicationService.BeginReadTreeNodes(new[] { firmwareTreeNode }, (a_successFlag, a_errorMessage) =>
                {
                    if (!a_successFlag)
                    {
                        this.setError(a_errorMessage ?? TrovisERPExporterAddOnResources.LanguageManager.getString("ReadingParametersFailed"));
                    }
                    else
                    {
                        // After a successful read the error is set when the read firmware differs
                        // from the expected value. The message shows the read
                        // firmware next to the expected value.
                        String readFirmwareName = firmwareTreeNode.treeItemParameter.getProcessed();

                        if (!String.Equals(readFirmwareName, Convert.ToString(firmwareDataRecordItem.ERPPropertyValue), StringComparison.Ordinal))
                        {
                            String errorMessage = String.Format(TrovisERPExporterAddOnResources.LanguageManager.getString("FirmwareVerificationFailed"), readFirmwareName, firmwareDataRecordItem.ERPPropertyValue);

                            this.setError(errorMessage);
                        }
                    }

                    beginReadTreeNodesAutoResetEvent.Set();
                });

                beginReadTreeNodesAutoResetEvent.WaitOne();
            }

            // Unsubscribed only when doWork returns normally. An exception above leaves the
            // handler attached.
            TrovisViewModuleService.VersionConverted -= TrovisViewModuleService_VersionConverted;
        }


        protected override void OnLanguageChanged()
        {
            this.name = TrovisERPExporterAddOnResources.LanguageManager.getString("ConnectToDeviceActivityName");
        }
    }
}
