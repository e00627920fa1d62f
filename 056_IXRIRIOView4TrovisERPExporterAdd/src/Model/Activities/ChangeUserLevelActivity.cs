/*
 * Switches TrovisView to the user level named in the export mapping file of the current data
 * record. Failures while reading the mapping data or changing the level become the activity's
 * error.
 */
using System;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile.ActivitySpecificMappingData;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    public class ChangeUserLevelActivity : ExportActivity
    {
        public ChangeUserLevelActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService) : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("ChangeUserLevelActivityName"))
        {
        }



        protected override void doWork()
        {
            try
            {
                // This lookup and the level change both sit inside the try, so an exception from
                // either call ends up in the catch below.
                var changeUserLevelActivityMappingData = DataManagerService.DataRecord.ExportMappingFile.GetActivitySpecificMappingData<ChangeUserLevelActivityMappingData>(0);

                TrovisViewModuleService.ChangeUserLevel(changeUserLevelActivityMappingData.TV4UserLevelValue);
            }
            catch (Exception e)
            {
                // The error text is the localized failure message, then a CR LF line break, then
                // the exception's message.
                this.setError(TrovisERPExporterAddOnResources.LanguageManager.getString("ChangeUserLevelFailed") + "\r\n" + e.Message);
            }
        }

        protected override void OnLanguageChanged()
        {
            this.name = TrovisERPExporterAddOnResources.LanguageManager.getString("ChangeUserLevelActivityName");
        }
    }
}
