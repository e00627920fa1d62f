/*
 * Checks that the export can run in the module the data record requires. A missing record, or a
 * Renvirex record with an internal error message, sets an error. Otherwise, if the required module
 * key and version are not active, the step reports the mismatch when a module change is already
 * active. If no change is active, it starts loading the required module with command-line
 * arguments built from the record's serial number. Starting the load sets no error, and this step
 * does not wait for the load to finish.
 */
using System;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class TrovisViewModuleCheckActivity : ExportActivity
    {
        public TrovisViewModuleCheckActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("TrovisViewModuleCheckActivityName"))
        {
        }

        protected override void doWork()
        {
            if (DataManagerService.DataRecord == null)
            {
                setError(LorraViaResources.LanguageManager.getString("MissingDataRecord"));
            }
            else if (DataManagerService.DataRecord is RenvirexExportDataRecord z_renvirexDataRecord && !string.IsNullOrWhiteSpace(z_renvirexDataRecord.InternalErrorMessage))
            {
                setError(z_renvirexDataRecord.InternalErrorMessage);
            }
            else
            {
                // Key and version are checked together, and only a mismatch leads to further work,
                // so a module that is already active passes unchanged.
                if (!TrovisViewModuleService.IsCorrectModuleActive(DataManagerService.DataRecord.TrovisViewModuleKey, DataManagerService.DataRecord.TrovisViewModuleVersion))
                {
                    if (TrovisViewModuleService.IsModuleChangeActive)
                    {
                        // The key is compared ignoring case. A different key is reported first,
                        // then an unsupported version. A matching key with a supported version
                        // gets the general key-and-version message.
                        if (!TrovisViewModuleService.CurrentModuleKey.Equals(DataManagerService.DataRecord.TrovisViewModuleKey, StringComparison.InvariantCultureIgnoreCase))
                        {
                            setError(string.Format(LorraViaResources.LanguageManager.getString("CouldNotLoadModule"), DataManagerService.DataRecord.TrovisViewModuleKey));
                        }
                        else if (!TrovisViewModuleService.IsVersionSupported(DataManagerService.DataRecord.TrovisViewModuleVersion))
                        {
                            setError(string.Format(LorraViaResources.LanguageManager.getString("UnsupportedTrovisViewModuleVersion"),
                                DataManagerService.DataRecord.TrovisViewModuleVersion, DataManagerService.DataRecord.TrovisViewModuleKey));
                        }
                        else
                        {
                            setError(string.Format(LorraViaResources.LanguageManager.getString("CouldNotLoadModuleWithVersion"),
                                DataManagerService.DataRecord.TrovisViewModuleKey, DataManagerService.DataRecord.TrovisViewModuleVersion));
                        }
                    }
                    else
                    {
                        var commandLineArguments = new LorraViaCommandLineArguments(DataManagerService.DataRecord.SerialNumber, true);
                        TrovisViewModuleService.LoadModule(DataManagerService.DataRecord.TrovisViewModuleKey, DataManagerService.DataRecord.TrovisViewModuleVersion, commandLineArguments.ToString());
                    }
                }
            }
        }

        protected override void OnLanguageChanged()
        {
            name = LorraViaResources.LanguageManager.getString("TrovisViewModuleCheckActivityName");
        }
    }
}
