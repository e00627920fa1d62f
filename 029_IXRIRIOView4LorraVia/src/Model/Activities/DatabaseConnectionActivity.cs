using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    /// <summary>
    /// A class for database connect activities.
    /// </summary>
    public class DatabaseConnectionActivity : ExportActivity
    {
        /// <summary>
        /// Initializes the <see cref="DatabaseConnectionActivity"/> instance using
        /// the given parameter.
        /// </summary>
        /// <param name="a_dataManagerService"> The <see cref="IDataManagerService"/>-Instance to use.</param>
        /// <param name="a_trovisViewModuleService"> The <see cref="ITrovisViewModuleService"/>-Instance to use.</param>
        public DatabaseConnectionActivity(IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService) : 
            base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("DatabaseConnectionActivityName"))
        {
        }

        /// <summary>
        /// Does the actual work.
        /// </summary>
        protected override void doWork()
        {
            // Opening only when no connection exists lets the step run repeatedly without
            // reconnecting.
            if (!DataManagerService.IsDatabaseConnectionAvailable)
            {
                // Exceptions from opening are not caught here and pass to the activity framework.
                DataManagerService.OpenDatabaseConnection();
            }
        }

        /// <summary>
        /// Handles the <see cref="DatabaseBasis.languageChangedEvent"/> by updating the
        /// activity's name if necessary.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            this.name = LorraViaResources.LanguageManager.getString("DatabaseConnectionActivityName");
        }
    }
}
