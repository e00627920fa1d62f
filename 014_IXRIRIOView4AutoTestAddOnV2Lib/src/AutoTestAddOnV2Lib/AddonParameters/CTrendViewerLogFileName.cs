using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// The name of the trend viewer's log file (without a folder; ".log" is added when it has no extension).
    /// </summary>
    internal class CTrendViewerLogFileName : CAddonParameterBase
    {
        public CTrendViewerLogFileName(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 20;
            Name = "TrendViewer.LogFileName";
            ShortName = Name;
            Comment = "The name of the trend viewer's log file.";
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            SetupStringParameter();
        }

        public string FileName
        {
            get
            {
                string strName = TV4TreeNode.treeItemParameter.Value;
                return string.IsNullOrEmpty(strName) || Path.HasExtension(strName) ? strName : strName + ".log";
            }
        }
    }
}
