using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;
using System.Linq;
using System.Threading;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
	/// <summary>
	/// A class for activities that compare Renvirex controller serial numbers.
	/// </summary>
	public class CompareSerialNumbersActivity : ExportActivity
    {
        /// <summary>
        /// The <see cref="IDeviceCommunicationService"/>.
        /// </summary>
        private IDeviceCommunicationService m_deviceCommunicationService;

        /// <summary>
        /// The <see cref="Thread"/> synchronization object.
        /// </summary>
        private AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Initializes the <see cref="CompareSerialNumbersActivity"/> instance using
        /// the given parameter.
        /// </summary>
        /// <param name="a_dataManagerService"> The <see cref="IDataManagerService"/>-Instance to use.</param>
        /// <param name="a_trovisViewModuleService"> The <see cref="ITrovisViewModuleService"/>-Instance to use.</param>
        /// <param name="a_deviceCommunicationService"> The <see cref="IDeviceCommunicationService"/>-Instance to use.</param>
        public CompareSerialNumbersActivity(IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService,
            IDeviceCommunicationService a_deviceCommunicationService) : 
            base(a_dataManagerService, a_trovisViewModuleService, 
                LorraViaResources.LanguageManager.getString("CompareSerialNumbersActivityName"))
        {
            m_deviceCommunicationService = a_deviceCommunicationService ?? 
                throw new ArgumentNullException("The IDeviceCommunicationService argument may not be null!");
        }

        /// <summary>
        /// Does the actual work by reading the device's serial number and comparing it to
        /// the one that was opened by Renvirex in Oracle.
        /// </summary>
        /// <remarks> A <see cref="ExportActivity"/>-Error will be set if the comparison fails.</remarks>
        protected override void doWork()
        {
            // Single requires exactly one item with id "SERIALNO"; none or several throws.
            RenvirexExportDataRecordItem serialNumberDataRecordItem =
                this.DataManagerService.DataRecord.SourceItems.Single(a_dataRecordItem => a_dataRecordItem.OracleParameterId == "SERIALNO");

            // The read completes asynchronously; the callback records any error before releasing
            // the waiting thread.
            string serialNumberItem = this.TrovisViewModuleService.Database.currentParameterTable.parameters[Int32.Parse(serialNumberDataRecordItem.TrovisViewParameterId)].communicationItem;
            m_deviceCommunicationService.BeginRead(serialNumberItem, (a_successFlag, a_readValue, a_errorMessage) =>
            {
                // The service message is preferred; the localized text is used when it gives none.
                if (!a_successFlag)
                {
                    this.setError(a_errorMessage ?? 
                        LorraViaResources.LanguageManager.getString("SerialNumberReadingFailure"));
                }
                else if (serialNumberDataRecordItem.OracleParameterValue != a_readValue)
                {
                    this.setError(LorraViaResources.LanguageManager.getString("SerialNumberComparisonFailure"));
                }

                // Set must be reached on every path, otherwise WaitOne below blocks forever.
                m_autoResetEvent.Set();
            });

            // Blocks this activity's thread until the callback has run, so the result is known
            // when doWork returns.
            m_autoResetEvent.WaitOne();
        }

        /// <summary>
        /// Handles the <see cref="DatabaseBasis.languageChangedEvent"/> by updating the
        /// activity's name if necessary.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            this.name = LorraViaResources.LanguageManager.getString("CompareSerialNumbersActivityName");
        }
    }
}
