using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;

/// <summary>
/// Activity that restores the TrovisView user level to the level that was set before the <see cref="ChangeUserLevelActivity"/>.
/// </summary>
public class RestoreUserLevelActivity : ExportActivity
{
    /// <summary>
    /// Reuses the ChangeUserLevelActivity name resource, so both activities show the same display
    /// name.
    /// </summary>
    public RestoreUserLevelActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
        : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("ChangeUserLevelActivityName")) { }

    protected override void doWork()
    {
        // Relies on the module service having stored the earlier level when the user level was
        // changed.
        TrovisViewModuleService.RestoreUserLevel();
    }

    protected override void OnLanguageChanged()
    {
        name = TrovisERPExporterAddOnResources.LanguageManager.getString("ChangeUserLevelActivityName");
    }
}
