using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    /// <summary>
    /// Represents an activity to write data to a device.
    /// </summary>
    public class WriteDataToDeviceActivity : ExportActivity
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteDataToDeviceActivity"/> class.
        /// </summary>
        /// <param name="a_dataManagerService">The Trovis View exporter related data manager that is to be used.</param>
        /// <param name="a_trovisViewModuleService">The Trovis View module service that is to be used.</param>
        /// <param name="a_deviceCommunicationService">The device communication service that is to be used.</param>
        public WriteDataToDeviceActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService, IDeviceCommunicationService a_deviceCommunicationService)
            : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("WriteDataToDeviceActivityName"))
        {
            this.m_deviceCommunicationService = a_deviceCommunicationService != null ? a_deviceCommunicationService : throw new ArgumentNullException("The DeviceCommunication argument may not be null!");
        }
        #endregion Constructors

        #region Methods

        #region Overrides

        /// <summary>
        /// Performs the activity's core work.
        /// </summary>
        protected override void doWork()
        {
            // The write only starts when the communication service reports it is not online;
            // otherwise an error is recorded and nothing is sent.
            if (this.m_deviceCommunicationService.IsOnline())
            {
                this.setError(TrovisERPExporterAddOnResources.LanguageManager.getString("TrovisViewEnterdOnlineModeError"));
                return;
            }

            // One entry per distinct parameter node: items without a node are dropped and a shared
            // node is kept once, e.g. nodes A, A, null give [A].
            List<IBaseTreeNode> l_treeNodes = this.DataManagerService.DataRecord.ExportItems.Select(a_exportItem => a_exportItem.TrovisViewParameterTreeNode)
                .Where(a_treeNode => a_treeNode != null)
                .Distinct()
                .ToList();

            // Starts unsignaled, so the wait below blocks until the callback fires, making the
            // asynchronous write synchronous for doWork.
            AutoResetEvent l_resetEvent = new AutoResetEvent(false);
            this.m_deviceCommunicationService.BeginWriteTreeNodes(l_treeNodes, (a_successFlag, a_errorMessage) =>
            {
                if (!a_successFlag)
                {
                    // Falls back to a localized text when failure is reported without a message.
                    this.setError(a_errorMessage ?? TrovisERPExporterAddOnResources.LanguageManager.getString("WritingParametersToDeviceFailed"));
                }
                l_resetEvent.Set();
            });
            // The callback must be invoked on success and failure alike, since this wait has no
            // timeout.
            l_resetEvent.WaitOne();
        }

        /// <summary>
        /// Called when localization is changed.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            this.name = TrovisERPExporterAddOnResources.LanguageManager.getString("WriteDataToDeviceActivityName");
        }

        #endregion Overrides

        #endregion Methods


        /// <summary>
        /// The device communication service that is to be used.
        /// </summary>
        private IDeviceCommunicationService m_deviceCommunicationService;

    }
}
