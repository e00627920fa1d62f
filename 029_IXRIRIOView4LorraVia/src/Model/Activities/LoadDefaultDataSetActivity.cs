using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    /// <summary>
    /// A class for Renvirex controller export activities that load the default dataset.
    /// </summary>
    public class LoadDefaultDataSetActivity : ExportActivity
    {
        /// <summary>
        /// Initializes the <see cref="LoadDefaultDataSetActivity"/> instance using
        /// the given parameter.
        /// </summary>
        /// <param name="a_dataManagerService"> The <see cref="IDataManagerService"/>-Instance to use.</param>
        /// <param name="a_trovisViewModuleService"> The <see cref="ITrovisViewModuleService"/>-Instance to use.</param>
        public LoadDefaultDataSetActivity(IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService) : 
            base(a_dataManagerService, a_trovisViewModuleService, 
                LorraViaResources.LanguageManager.getString("LoadDefaultDataSetActivityName"))
        {
        }

        /// <summary>
        /// Does the actual work by loading the default dataset.
        /// </summary>
        protected override void doWork()
        {
            // Any failure is turned into an activity error with the exception text appended.
            try
            {
                // The default data set is loaded through the module service before device values
                // are applied.
                this.TrovisViewModuleService.LoadDefaultDataSet();
            }
            catch (Exception ex)
            {
                this.setError(
                    LorraViaResources.LanguageManager.getString("LoadDefaultDataSetFailed") + "\r\n" + 
                    ex.Message);
            }
        }

        /// <summary>
        /// Handles the <see cref="DatabaseBasis.languageChangedEvent"/> by updating the
        /// activity's name if necessary.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            this.name = LorraViaResources.LanguageManager.getString("LoadDefaultDataSetActivityName");
        }
    }
}
