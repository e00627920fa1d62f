/*
 * Writes every device parameter that the record's export items refer to in one batch, and blocks
 * until the device communication service reports back. Items without a tree node are skipped, and
 * Distinct removes repeated nodes, so a node shared by several items is written once. A failed
 * write sets the service's error message as the error, or a localized fallback when that message
 * is null.
 */
using System;
using System.Linq;
using System.Threading;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class WriteDataToDeviceActivity : ExportActivity
    {
        private IDeviceCommunicationService m_deviceCommunicationService;

        public WriteDataToDeviceActivity(IDataManagerService a_dataManagerService,
            ITrovisViewModuleService a_trovisViewModuleService,
            IDeviceCommunicationService a_deviceCommunicationService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("WriteDataToDeviceActivityName"))
        {
            // Checked here so that doWork can call the service without a null test.
            if (a_deviceCommunicationService == null)
            {
                throw new ArgumentNullException("The DeviceCommunication argument may not be null!");
            }

            m_deviceCommunicationService = a_deviceCommunicationService;
        }

        protected override void doWork()
        {
            var z_treeNodesToWrite = DataManagerService.DataRecord.ExportItems
                .Select(a_exportItem => a_exportItem.TrovisViewParameterTreeNode)
                .Where(a_treeNode => a_treeNode != null)
                .Distinct()
                .ToList();

            // Local to this run. The completion callback's Set releases the WaitOne below, which
            // otherwise keeps the worker thread blocked.
            var z_autoResetEvent = new AutoResetEvent(false);

            m_deviceCommunicationService.BeginWriteTreeNodes(z_treeNodesToWrite, (a_successFlag, a_errorMessage) =>
            {
                if (!a_successFlag)
                {
                    setError(a_errorMessage ?? LorraViaResources.LanguageManager.getString("WritingParametersToDeviceFailed"));
                }

                // signal the worker thread to continue execution
                z_autoResetEvent.Set();
            });

            z_autoResetEvent.WaitOne();
        }

        protected override void OnLanguageChanged()
        {
            name = LorraViaResources.LanguageManager.getString("WriteDataToDeviceActivityName");
        }
    }
}
