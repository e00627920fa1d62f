/*
 * Disconnects from the device as an export step. It starts the asynchronous disconnect, blocks
 * until the completion callback signals, then waits a further two seconds. A failed disconnect
 * sets the activity's error with the service's message or a localized fallback.
 */
using System;
using System.Threading;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    public class DisconnectFromDeviceActivity : ExportActivity
    {
        private IDeviceCommunicationService m_deviceCommunicationService;

        /// <summary>
        /// The disconnect callback sets this event. Being auto-resetting, it is ready to wait again
        /// on the next run.
        /// </summary>
        private AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);


        public DisconnectFromDeviceActivity(IDataManagerService a_dataManagerService,
                                            ITrovisViewModuleService a_trovisViewModuleService,
                                            IDeviceCommunicationService a_deviceCommunicationService) : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("DisconnectFromDeviceActivityName"))
        {
            m_deviceCommunicationService = a_deviceCommunicationService ?? throw new ArgumentNullException("The IDeviceCommunicationService argument may not be null!");
        }


        protected override void doWork()
        {
            m_deviceCommunicationService.BeginDisconnectFromDevice((a_successFlag, a_errorMessage) =>
            {
                if (!a_successFlag)
                {
                    // When the service gives no message, the localized disconnect failure text is
                    // used.
                    this.setError(a_errorMessage ?? TrovisERPExporterAddOnResources.LanguageManager.getString("DisconnectFromDeviceFailure"));
                }

                m_autoResetEvent.Set();
            });

            // doWork does not return before the callback has run, so any error is already set when
            // the wait ends.
            m_autoResetEvent.WaitOne();

            // The fixed 2000 ms pause happens on both success and failure, after the callback has
            // signalled.
            Thread.Sleep(2000);
        }

        protected override void OnLanguageChanged()
        {
            this.name = TrovisERPExporterAddOnResources.LanguageManager.getString("DisconnectFromDeviceActivityName");
        }
    }
}
