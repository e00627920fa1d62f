using System;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    /// <summary>
    /// A class for activities that apply the Renvirex export values to TrovisView.
    /// </summary>
    public class ApplyExportDataToTrovisViewActivity: ExportActivity
    {
        /// <summary>
        /// Initializes the <see cref="ApplyExportDataToTrovisViewActivity"/> instance
        /// using the given parameter.
        /// </summary>
        /// <param name="a_dataManagerService"> The <see cref="IDataManagerService"/>-Instance to use.</param>
        /// <param name="a_trovisViewModuleService"> The <see cref="ITrovisViewModuleService"/>-Instance to use.</param>
        public ApplyExportDataToTrovisViewActivity(IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService) : 
            base(a_dataManagerService, a_trovisViewModuleService,
                LorraViaResources.LanguageManager.getString("ApplyExportDataToTrovisViewActivityName"))
        {
        }

        /// <summary>
        /// Applies the values given by Renvirex to the TrovisView-Database.
        /// </summary>
        protected override void doWork()
        {
            // Parameter objects and the user interface are touched, so the whole update runs on
            // the dispatcher thread.
            this.TrovisViewModuleService.InvokeInDispatcherThread(() =>
            {
                // apply the row data of the table that was oppened by renvirex to TV4
                foreach (RenvirexExportDataRecordItem dataRecordItem in this.DataManagerService.DataRecord.SourceItems)
                {
                    // Record items without a TrovisView parameter id exist only on the database
                    // side and are not applied.
                    if (String.IsNullOrWhiteSpace(dataRecordItem.TrovisViewParameterId))
                    {
                        continue;
                    }

                    // The id must be numeric; a non-numeric id throws and aborts the loop.
                    int tb4ParameterId = Int32.Parse(dataRecordItem.TrovisViewParameterId);
                    var parameter = this.TrovisViewModuleService.Database.currentParameterTable.parameters[tb4ParameterId];

                    dataRecordItem.SetTrovisViewParameter(parameter);
                }

                // Validation and the forced UI refresh run once after all values are set, so
                // dependent checks see the complete set.
                this.TrovisViewModuleService.Database.currentMainTable.globalValidate();
                this.TrovisViewModuleService.ForceUserInterfaceUpdate();
            });
        }

        /// <summary>
        /// Handles the <see cref="DatabaseBasis.languageChangedEvent"/> by updating the
        /// activity's name if necessary.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            this.name = LorraViaResources.LanguageManager.getString("ApplyExportDataToTrovisViewActivityName");
        }
    }
}
