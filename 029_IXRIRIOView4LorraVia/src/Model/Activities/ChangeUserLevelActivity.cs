using IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
	/// <summary>
	/// A class for Renvirex controller export activities that change the user level.
	/// </summary>
	public class ChangeUserLevelActivity : ExportActivity
    {
        /// <summary>
        /// Initializes the <see cref="ChangeUserLevelActivity"/> instance using
        /// the given parameter.
        /// </summary>
        /// <param name="a_dataManagerService"> The <see cref="IDataManagerService"/>-Instance to use.</param>
        /// <param name="a_trovisViewModuleService"> The <see cref="ITrovisViewModuleService"/>-Instance to use.</param>
        public ChangeUserLevelActivity(IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService) : 
            base(a_dataManagerService, a_trovisViewModuleService,
                LorraViaResources.LanguageManager.getString("ChangeUserLevelActivityName"))
        {
        }

        /// <summary>
        /// Does the actual work by changing the user level.
        /// </summary>
        protected override void doWork()
        {
            // Any failure, including a missing mapping entry, is reported as an activity error
            // instead of escaping doWork.
            try
            {
                // The first ChangeUserLevel mapping entry (index 0) supplies the level.
                ChangeUserLevelActivityMappingData activitySpecificMappingData = 
                    this.DataManagerService.DataRecord.ExportMappingFile.GetActivitySpecificMappingData
                    <ChangeUserLevelActivityMappingData>(0);

                // The value comes from the mapping file, 0 when its table had no rows.
                this.TrovisViewModuleService.ChangeUserLevel(activitySpecificMappingData.TV4UserLevelValue);
            }
            catch (Exception ex)
            {
                this.setError(
                    LorraViaResources.LanguageManager.getString("ChangeUserLevelFailed") + "\r\n" +
                    ex.Message);
            }
        }

        /// <summary>
        /// Handles the <see cref="DatabaseBasis.languageChangedEvent"/> by updating the
        /// activity's name if necessary.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            this.name = LorraViaResources.LanguageManager.getString("ChangeUserLevelActivityName");
        }
    }
}
