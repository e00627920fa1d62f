/*
 * Makes sure the module and version named in the data record are the ones loaded before the export
 * goes on. A missing record, or an internal error message on the record, stops the check with an
 * error. If the wrong module is active and a module change is already underway, the code sets an
 * error for the first cause that applies: the key differs, the version is not supported, or the
 * module otherwise failed to load. If no change is underway, it asks the module service to load
 * the required module. The command line arguments for that load carry the serial number and mark
 * the launch as an automatic module change.
 */
using System;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;

/// <summary>
/// Activity that checks that the loaded TrovisView module is the correct module for performing the current export.
/// </summary>
public class TrovisViewModuleCheckActivity : ExportActivity
{
    public TrovisViewModuleCheckActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
        : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("TrovisViewModuleCheckActivityName")) { }

    protected override void doWork()
    {
        if (DataManagerService.DataRecord == null)
        {
            setError(error: TrovisERPExporterAddOnResources.LanguageManager.getString("MissingDataRecord"));
            return;
        }

        // Only this record type carries InternalErrorMessage; any other record type skips this
        // check.
        if (DataManagerService.DataRecord is TrovisERPExporterDataRecord dataRecord &&
            !string.IsNullOrWhiteSpace(value: dataRecord.InternalErrorMessage))
        {
            setError(error: dataRecord.InternalErrorMessage);
            return;
        }

        // When the right module and version are already active, the check passes without doing
        // anything else.
        if (!TrovisViewModuleService.IsCorrectModuleActive(DataManagerService.DataRecord.TrovisViewModuleKey,
                DataManagerService.DataRecord.TrovisViewModuleVersion))
        {
            // A module change in progress means this run came after a load attempt, so a mismatch
            // now is reported instead of loading again.
            if (TrovisViewModuleService.IsModuleChangeActive)
            {
                // The key comparison ignores case, so "abc" and "ABC" count as the same module.
                if (!TrovisViewModuleService.CurrentModuleKey.Equals(
                        value: DataManagerService.DataRecord.TrovisViewModuleKey,
                        comparisonType: StringComparison.InvariantCultureIgnoreCase))
                    setError(error: string.Format(format: TrovisERPExporterAddOnResources.LanguageManager.getString("CouldNotLoadModule"),
                        arg0: DataManagerService.DataRecord.TrovisViewModuleKey));
                else if (!TrovisViewModuleService.IsVersionSupported(DataManagerService.DataRecord.TrovisViewModuleVersion))
                    setError(error: string.Format(format: TrovisERPExporterAddOnResources.LanguageManager.getString("UnsupportedTrovisViewModuleVersion"),
                        arg0: DataManagerService.DataRecord.TrovisViewModuleVersion, arg1: DataManagerService.DataRecord.TrovisViewModuleKey));
                else
                    setError(error: string.Format(format: TrovisERPExporterAddOnResources.LanguageManager.getString("CouldNotLoadModuleWithVersion"),
                        arg0: DataManagerService.DataRecord.TrovisViewModuleKey, arg1: DataManagerService.DataRecord.TrovisViewModuleVersion));
            }
            else
            {
                // Passes the serial number so the relaunched module can resume with the same
                // device, flagged as started by an automatic module change.
                TrovisERPExporterAddOnCommandLineArguments commandLineArguments = new(a_serialNumber: DataManagerService.DataRecord.SerialNumber,
                    a_isLaunchedByAutomaticModuleChange: true);
                // Loading is started here and the activity returns right away; it sets no error on
                // this path.
                TrovisViewModuleService.LoadModule(DataManagerService.DataRecord.TrovisViewModuleKey,
                    DataManagerService.DataRecord.TrovisViewModuleVersion,
                    commandLineArguments.ToString());
            }
        }
    }

    protected override void OnLanguageChanged()
    {
        name = TrovisERPExporterAddOnResources.LanguageManager.getString("TrovisViewModuleCheckActivityName");
    }
}
