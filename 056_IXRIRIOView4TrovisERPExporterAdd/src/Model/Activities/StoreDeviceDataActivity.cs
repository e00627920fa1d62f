/*
 * Saves the loaded data set to a file the user picks and writes the export protocol next to it.
 * All the work runs on the dispatcher thread. The device tag is read from the current parameter
 * table and goes into the suggested file name, and that name is offered in the add-on's folder
 * under the module's local files path. Once the save succeeds, version information is appended to
 * the protocol, and the protocol is written to a log file with the same name as the data set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;

public class StoreDeviceDataActivity : ExportActivity
{
    /// <summary>
    /// Supplies the save file dialog, which gives back the path the user chose.
    /// </summary>
    private readonly IDialogService m_dialogService;
    
    /// <summary>
    /// Name of the subfolder under TrovisViewModuleService.LocalFilesPath where files are suggested
    /// by default.
    /// </summary>
    private const string TROVIS_EXPORTER_ADD_ON_ASSEMBLY_NAME = "TrovisERPExporterAddOn";

    public StoreDeviceDataActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService, IDialogService a_dialogService)
        : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("StoreDeviceDataActivityName"))
    {
        m_dialogService = a_dialogService;
    }

    [SuppressMessage(category: "Style", checkId: "IDE0062:Make local function \'static\'")]
    protected override void doWork()
    {
        // The folder is only used for the path shown in the dialog; this code does not create it.
        var localFilesDirectoryPath = Path.Combine(
            path1: TrovisViewModuleService.LocalFilesPath,
            path2: TROVIS_EXPORTER_ADD_ON_ASSEMBLY_NAME);

        var dataRecord = (TrovisERPExporterDataRecord)DataManagerService.DataRecord;

        // The dialog and the parameter table access both happen inside this dispatcher call, so
        // everything runs on that thread.
        TrovisViewModuleService.InvokeInDispatcherThread(() =>
        {
            // Without a "tagNumber" item, as with one that names no parameter, the tag is empty.
            TrovisERPExporterDataRecordItem tagItem = dataRecord.SourceItems.FirstOrDefault(predicate: item => item.ERPPropertyName == "tagNumber")!;
            // The tag item's parameter id indexes the current parameter table, and that entry's
            // Value becomes the tag; Convert.ToInt32 throws on an id that is not numeric.
            var tag = string.IsNullOrWhiteSpace(value: tagItem?.TrovisViewParameterId)
                ? string.Empty
                : ((ITreeItem)TrovisViewModuleService.Database.currentParameterTable.parameters[Convert.ToInt32(value: tagItem.TrovisViewParameterId)]).Value;

            // Must run before MountingFileNameWithoutExtension is read below, because that name is
            // built from the tag.
            dataRecord.CreateMountingFileNameWithoutExtension(tag: tag);

            var extension = TrovisViewModuleService.TrovisFamilyFileExtension;
            var filePath = Path.Combine(
                path1: localFilesDirectoryPath,
                path2: dataRecord.MountingFileNameWithoutExtension + '.' +
                       extension);

            // The suggested path combines the add-on folder, the mounting file name and the module
            // family's file extension.
            var selectedFilePath = m_dialogService.GetFilePathViaSaveFileDialog(filePath);
            // A cancelled or empty dialog result sets an error instead of saving, and no log is
            // written.
            if (!string.IsNullOrWhiteSpace(value: selectedFilePath))
                TrovisViewModuleService.SaveDataSet(selectedFilePath);
            else
            {
                setError(error: TrovisERPExporterAddOnResources.LanguageManager.getString("SavingTroDatasetFailed"));
                return;
            }

            // Version details are logged after the save, so they end up in the log file written
            // below.
            dataRecord?.Protocol.LogSectionBegin(sectionName: "Version Info");
            dataRecord?.Protocol.logLine(text: $"Config version: {TrovisERPExporterConfigurationManager.ConfigVersion}");
            dataRecord?.Protocol.logLine(text: $"TV4 version: {TrovisViewModuleService.GetTV4Version()}");
            dataRecord?.Protocol.LogSectionEnd();

            // Replaces the data set's extension, so a chosen file "Valve.abc" gets the log
            // "Valve.TROVIS-Export.log" in the same folder.
            var logfilePath = Path.ChangeExtension(path: selectedFilePath,
                extension: ".TROVIS-Export.log");
            dataRecord?.Protocol.WriteToFile(a_filePath: logfilePath);
        });
    }

    protected override void OnLanguageChanged()
    {
        name = TrovisERPExporterAddOnResources.LanguageManager.getString("StoreDeviceDataActivityName");
    }
}
