using System;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    /// <summary>
    /// A class for activities that retrieve Renvirex controller export data records
    /// from the database.
    /// </summary>
    public class GetDataRecordActivity : ExportActivity
    {
        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="RenvirexExportDataRecord"/> serial number.
        /// </summary>
        public int SerialNumber { get; set; }

        #endregion

        #region ExportActivity Members

        /// <summary>
        /// Initializes the <see cref="GetDataRecordActivity"/> instance using
        /// the given parameter.
        /// </summary>
        /// <param name="a_dataManagerService"> The <see cref="IDataManagerService"/>-Instance to use.</param>
        /// <param name="a_trovisViewModuleService"> The <see cref="ITrovisViewModuleService"/>-Instance to use.</param>
        public GetDataRecordActivity(IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService) : 
            base(a_dataManagerService, a_trovisViewModuleService, 
                LorraViaResources.LanguageManager.getString("GetDataRecordActivityName"))
        {
        }

        /// <summary>
        /// Does the actual work.
        /// </summary>
        protected override void doWork()
        {
            // The result is cast with "as", so a record of another type is treated like null and
            // no error is set.
            var dataRecord = this.DataManagerService.GetDataRecord(this.SerialNumber) 
                as RenvirexExportDataRecord;

            // A null record sets no error here; only a record carrying an internal message fails
            // the step.
            if (dataRecord != null && !String.IsNullOrWhiteSpace(dataRecord.InternalErrorMessage))
            {
                setError(dataRecord.InternalErrorMessage);
            }
        }

        /// <summary>
        /// Handles the <see cref="DatabaseBasis.languageChangedEvent"/> by updating the
        /// activity's name if necessary.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            this.name = LorraViaResources.LanguageManager.getString("GetDataRecordActivityName");
        }

        #endregion
    }
}
