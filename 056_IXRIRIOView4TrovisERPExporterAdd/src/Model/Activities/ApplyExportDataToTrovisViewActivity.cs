/*
 * Pushes the current data record into the open TrovisView database. Each source item that names a
 * parameter ID is bound to that parameter. The main table is then validated and the user interface
 * refreshed, all inside the dispatcher thread.
 */
using System;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    public class ApplyExportDataToTrovisViewActivity : ExportActivity
    {
        public ApplyExportDataToTrovisViewActivity(IDataManagerService a_dataManagerService,
                                                   ITrovisViewModuleService a_trovisViewModuleService) : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("ApplyExportDataToTrovisViewActivityName"))
        {
        }


        protected override void doWork()
        {
            // The lambda is handed to the dispatcher thread, so the database and UI work below
            // happens there and not on the activity's thread.
            TrovisViewModuleService.InvokeInDispatcherThread(() =>
            {
                foreach (TrovisERPExporterDataRecordItem dataRecordItem in DataManagerService.DataRecord.SourceItems)
                {
                    // Items with a null, empty or whitespace parameter ID are skipped. Any other
                    // ID must parse as an integer, e.g. "1042" gives 1042, or Int32.Parse throws.
                    if (!String.IsNullOrWhiteSpace(dataRecordItem.TrovisViewParameterId))
                    {
                        Int32 parameterId = Int32.Parse(dataRecordItem.TrovisViewParameterId);
                        IBaseParameter parameter = TrovisViewModuleService.Database.currentParameterTable.parameters[parameterId];

                        dataRecordItem.SetTrovisViewParameter(parameter);
                    }
                }

                // Validation runs once, after all items are bound, and the UI update follows it.
                TrovisViewModuleService.Database.currentMainTable.globalValidate();
                TrovisViewModuleService.ForceUserInterfaceUpdate();
            });
        }

        protected override void OnLanguageChanged()
        {
            this.name = TrovisERPExporterAddOnResources.LanguageManager.getString("ApplyExportDataToTrovisViewActivityName");
        }
    }
}
