using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// Saves the indexed trend viewer window as log file (folder and name from their parameters)
    /// when set to On.
    /// </summary>
    internal class CTrendViewerSaveLogFile : CAddonParameterBase
    {
        public CTrendViewerSaveLogFile(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent,
            CTrendViewerLogFolderPath folderPath, CTrendViewerLogFileName fileName, CTrendViewerIndex index)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 21;
            Name = "TrendViewer.SaveLogFile";
            ShortName = Name;
            Comment = "Saves the indexed trend viewer window as log file.";
            MaxValue = 1;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            SetupComboParameter(OFF_ON);
            OnValueSet(v =>
            {
                // Off or an empty file name saves nothing; the file name has no fallback, but the
                // folder does.
                if (ToInt(v) != 1 || string.IsNullOrEmpty(fileName.FileName))
                    return;
                CTurboDataSet ds = new CTurboDataSet();
                // The command fills the empty data set with the indexed window's data before it is
                // written.
                ApplicationRemoteControl.executeCommand("TrendViewer.saveLogFile", ds, index.Index);
                // Creates the folder and any missing parents; an existing folder is left as it is.
                Directory.CreateDirectory(folderPath.FolderPath);
                // Path.Combine drops the folder when the file name is rooted, e.g. "C:\x.xml"
                // ignores the folder.
                ds.saveXml(Path.Combine(folderPath.FolderPath, fileName.FileName));
            });
        }
    }
}
