/*
 * Saves the current device data set to a file the user picks and writes the record's protocol next
 * to it. The proposed file name is the mounting file name, which the record builds from the tag
 * number read from the parameter the TAGNO source item points to. The proposed folder is the
 * LorraVia subfolder of the module's local files path. All of this, including the save dialog,
 * runs inside one dispatcher-thread call.
 */
using System;
using System.IO;
using System.Linq;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class StoreDeviceDataActivity : ExportActivity
    {
        private const string LORRAVIA_ASSEMBLY_NAME = "LorraVia";

        private readonly IDialogService m_dialogService;

        public StoreDeviceDataActivity(IDataManagerService a_dataManagerService,
            ITrovisViewModuleService a_trovisViewModuleService,
            IDialogService a_dialogService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("StoreDeviceDataActivityName"))
        {
            m_dialogService = a_dialogService;
        }

        protected override void doWork()
        {
            var z_localFilesDirectoryPath = Path.Combine(TrovisViewModuleService.LocalFilesPath, LORRAVIA_ASSEMBLY_NAME);
            var z_dataRecord = (RenvirexExportDataRecord)DataManagerService.DataRecord;

            TrovisViewModuleService.InvokeInDispatcherThread(() =>
            {
                var z_sourceItemWithTagNo = z_dataRecord.SourceItems.FirstOrDefault(a_item => a_item.OracleParameterId == TagEvaluationActivity.TAG_COLUMN_NAME);
                // A missing TAGNO item or a blank parameter id gives an empty tag number.
                // Otherwise the id is parsed as an integer and used as an index into the parameter
                // table.
                var z_tagNumber = string.IsNullOrWhiteSpace(z_sourceItemWithTagNo?.TrovisViewParameterId)
                    ? string.Empty
                    : TrovisViewModuleService.Database.currentParameterTable.parameters[Convert.ToInt32(z_sourceItemWithTagNo.TrovisViewParameterId)].Value;

                z_dataRecord.CreateMountingFileNameWithoutExtension(z_tagNumber);
                var z_fileExtension = TrovisViewModuleService.TrovisFamilyFileExtension;
                // A mounting file name "M" and extension "ext" give LocalFilesPath\LorraVia\M.ext
                // as the proposed file.
                var z_initialFileName = Path.Combine(z_localFilesDirectoryPath, z_dataRecord.MountingFileNameWithoutExtension + "." + z_fileExtension);
                var z_filePath = m_dialogService.GetFilePathViaSaveFileDialog(z_initialFileName);

                if (!string.IsNullOrWhiteSpace(z_filePath))
                {
                    TrovisViewModuleService.SaveDataSet(z_filePath);
                }
                else
                {
                    // An empty or blank path saves nothing and sets an error. The return leaves
                    // only the lambda, so no log file is written.
                    setError(LorraViaResources.LanguageManager.getString("SavingTroDatasetFailed"));
                    return;
                }

                // Only the extension is replaced, so M.ext in the chosen folder gives
                // M.SAP-Export.log in the same folder.
                var z_logFileFullName = Path.ChangeExtension(z_filePath, ".SAP-Export.log");
                z_dataRecord?.Protocol.WriteToFile(z_logFileFullName);
            });
        }

        protected override void OnLanguageChanged()
        {
            name = LorraViaResources.LanguageManager.getString("StoreDeviceDataActivityName");
        }
    }
}
