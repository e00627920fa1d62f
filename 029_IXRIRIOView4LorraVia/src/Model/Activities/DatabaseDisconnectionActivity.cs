using IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    /// <summary>
    /// A class for database disconnect activities.
    /// </summary>
    public class DatabaseDisconnectionActivity : ExportActivity
    {
        /// <summary>
        /// Initializes the <see cref="DatabaseDisconnectionActivity"/> instance using
        /// the given parameter.
        /// </summary>
        /// <param name="a_dataManagerService"> The <see cref="IDataManagerService"/>-Instance to use.</param>
        /// <param name="a_trovisViewModuleService"> The <see cref="ITrovisViewModuleService"/>-Instance to use.</param>
        public DatabaseDisconnectionActivity(IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService) : 
            base(a_dataManagerService, a_trovisViewModuleService, 
                LorraViaResources.LanguageManager.getString("DatabaseDisconnectionActivityName"))
        {
        }

        /// <summary>
        /// Does the actual work.
        /// </summary>
        protected override void doWork()
        {
            // Closing only an existing connection makes the step a no-op when already
            // disconnected.
            if (DataManagerService.IsDatabaseConnectionAvailable)
            {
                // Exceptions from closing are not caught here.
                DataManagerService.CloseDatabaseConnection();
            }
        }

        /// <summary>
        /// Handles the <see cref="DatabaseBasis.languageChangedEvent"/> by updating the
        /// activity's name if necessary.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            this.name = LorraViaResources.LanguageManager.getString("DatabaseDisconnectionActivityName");
        }
    }
}
