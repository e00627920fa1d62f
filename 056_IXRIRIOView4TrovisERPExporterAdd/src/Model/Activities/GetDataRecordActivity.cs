/*
 * Fetches the data record for a serial number from the data manager and blocks until the
 * asynchronous request completes. An internal error message carried by the returned record becomes
 * the activity's error.
 */
using System;
using System.Threading.Tasks;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    public class GetDataRecordActivity : ExportActivity
    {
        /// <summary>
        /// Set this before the activity runs, because it is passed unchanged to GetDataRecordAsync.
        /// </summary>
        public String SerialNumber { get; set; }


        public GetDataRecordActivity(IDataManagerService a_dataManagerService,
                                     ITrovisViewModuleService a_trovisViewModuleService) : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("GetDataRecordActivityName"))
        {
        }



        protected override void doWork()
        {
            Task<ITrovisERPExporterDataRecord> dataReceiveTask = DataManagerService.GetDataRecordAsync(SerialNumber);

            // Wait blocks the activity's thread, and a faulted task surfaces here as a thrown
            // AggregateException.
            dataReceiveTask.Wait();

            // The as cast yields null for a null result or for another
            // ITrovisERPExporterDataRecord type, and in that case no error is set.
            var dataRecord = dataReceiveTask.Result as TrovisERPExporterDataRecord;
            if (dataRecord != null && !String.IsNullOrWhiteSpace(dataRecord.InternalErrorMessage))
            {
                this.setError(dataRecord.InternalErrorMessage);
            }
        }


        protected override void OnLanguageChanged()
        {
            this.name = TrovisERPExporterAddOnResources.LanguageManager.getString("GetDataRecordActivityName");
        }
    }
}
