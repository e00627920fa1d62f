/*
 * Reads the parameters from the connected device as an export step. It refuses to run when the
 * communication service reports online mode. Otherwise it starts an asynchronous device read and
 * blocks until its callback signals. A failed read sets the activity's error with the service's
 * message or a localized fallback.
 */
using System;
using System.Threading;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile.ActivitySpecificMappingData;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    public class ReadDataFromDeviceActivity : ExportActivity
    {
        private IDeviceCommunicationService m_deviceCommunicationService;

        /// <summary>
        /// The read callback releases this event. Being auto-reset, the same instance is reused on
        /// the next run.
        /// </summary>
        private AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);


        public ReadDataFromDeviceActivity(IDataManagerService a_dataManagerService,
                                          ITrovisViewModuleService a_trovisViewModuleService,
                                          IDeviceCommunicationService a_deviceCommunicationService) : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("ReadDataFromDeviceActivityName"))
        {
            m_deviceCommunicationService = a_deviceCommunicationService ?? throw new ArgumentNullException("The DeviceCommunication argument may not be null!");
        }



        protected override void doWork()
        {
            // In online mode the step sets an error and returns before any read starts, so the
            // wait below is never entered.
            if (m_deviceCommunicationService.IsOnline())
            {
                this.setError(TrovisERPExporterAddOnResources.LanguageManager.getString("TrovisViewEnterdOnlineModeError"));
                return;
            }

            m_deviceCommunicationService.BeginReadDevice((a_successFlag, a_errorMessage) =>
            {
                if (!a_successFlag)
                {
                    // When the service gives no message, the localized reading failure text is
                    // used.
                    this.setError(a_errorMessage ?? TrovisERPExporterAddOnResources.LanguageManager.getString("ReadingParametersFromDeviceFailed"));
                }

                m_autoResetEvent.Set();
            });

            // Returns only once the callback has recorded any error and signalled.
            m_autoResetEvent.WaitOne();
        }


        protected override void OnLanguageChanged()
        {
            this.name = TrovisERPExporterAddOnResources.LanguageManager.getString("ReadDataFromDeviceActivityName");
        }
    }
}
