/*
 * Loads TrovisView's default data set as an export step. Any exception from the load becomes the
 * activity's error instead of escaping.
 */
using System;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    public class LoadDefaultDataSetActivity : ExportActivity
    {
        public LoadDefaultDataSetActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService) : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("LoadDefaultDataSetActivityName"))
        {
        }



        protected override void doWork()
        {
            try
            {
                TrovisViewModuleService.LoadDefaultDataSet();
            }
            catch(Exception e)
            {
                // The error text is the localized failure message, then a CR LF line break, then
                // the exception's message.
                this.setError(TrovisERPExporterAddOnResources.LanguageManager.getString("LoadDefaultDataSetFailed") + "\r\n" + e.Message);
            }
        }

        protected override void OnLanguageChanged()
        {
            this.name = TrovisERPExporterAddOnResources.LanguageManager.getString("LoadDefaultDataSetActivityName");
        }
    }
}
