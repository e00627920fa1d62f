/*
 * Checks that the device reports the serial number the data record expects. It finds the record
 * item for "serialNumber", looks up the communication item of its TrovisView parameter, starts an
 * asynchronous read and blocks until the read callback signals. A failed read or a differing value
 * sets the activity's error, while a match leaves it unset.
 */
using System;
using System.Linq;
using System.Threading;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    public class CompareSerialNumbersActivity : ExportActivity
    {
        /// <summary>
        /// The read callback signals this event and doWork waits on it. Because an AutoResetEvent
        /// resets itself after releasing the wait, the same instance serves each run.
        /// </summary>
        private readonly AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);

        private readonly IDeviceCommunicationService m_deviceCommunicationService;

        public CompareSerialNumbersActivity(IDataManagerService a_dataManagerService,
                                            ITrovisViewModuleService a_trovisViewModuleService,
                                            IDeviceCommunicationService a_deviceCommunicationService) : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("CompareSerialNumbersActivityName"))
        {
            m_deviceCommunicationService = a_deviceCommunicationService ?? throw new ArgumentNullException(nameof(a_deviceCommunicationService), "The IDeviceCommunicationService argument may not be null!");
        }



        protected override void doWork()
        {
            // Single requires exactly one item named "serialNumber". None or several throws
            // InvalidOperationException before any read starts.
            var serialNumberDataRecordItem = DataManagerService.DataRecord.SourceItems.Single(a_dataRecordItem=> a_dataRecordItem.ERPPropertyName == "serialNumber");

            // The item's parameter ID must parse as an integer.
            var serialNumberItem = TrovisViewModuleService.Database.currentParameterTable.parameters[Int32.Parse(serialNumberDataRecordItem.TrovisViewParameterId)].communicationItem;

            m_deviceCommunicationService.BeginRead(serialNumberItem, (a_successFlag, a_readValue, a_errorMessage) =>
            {
                if (!a_successFlag)
                {
                    // A failed read uses the service's error message, or the localized reading
                    // failure text when that message is null.
                    this.setError(a_errorMessage ?? TrovisERPExporterAddOnResources.LanguageManager.getString("SerialNumberReadingFailure"));
                }
                else if (serialNumberDataRecordItem.ERPPropertyValue != a_readValue)
                {
                    // This branch is reached only after a successful read, and it compares the
                    // expected ERP value with the value read using !=.
                    this.setError(TrovisERPExporterAddOnResources.LanguageManager.getString("SerialNumberComparisonFailure"));
                }

                m_autoResetEvent.Set();
            });

            // Blocks the activity's thread until the callback has set any error and signalled.
            m_autoResetEvent.WaitOne();
        }


        protected override void OnLanguageChanged()
        {
            this.name = TrovisERPExporterAddOnResources.LanguageManager.getString("CompareSerialNumbersActivityName");
        }
    }
}
