/*
 * Export step that restores the user level through the module service. It sets no error itself,
 * and an exception from RestoreUserLevel is not caught here. Its display name uses the resource
 * key ChangeUserLevelActivityName.
 */
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class RestoreUserLevelActivity : ExportActivity
    {
        public RestoreUserLevelActivity(IDataManagerService a_dataManagerService,
            ITrovisViewModuleService a_trovisViewModuleService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("ChangeUserLevelActivityName"))
        {
        }

        protected override void doWork()
        {
            TrovisViewModuleService.RestoreUserLevel();
        }

        protected override void OnLanguageChanged()
        {
            name = LorraViaResources.LanguageManager.getString("ChangeUserLevelActivityName");
        }
    }
}
