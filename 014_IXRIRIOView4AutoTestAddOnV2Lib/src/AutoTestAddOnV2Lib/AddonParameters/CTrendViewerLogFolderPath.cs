using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// The folder the trend viewer's log file is saved in; empty means the log folder of the test run.
    /// </summary>
    internal class CTrendViewerLogFolderPath : CAddonParameterBase
    {
        private readonly CTestExecutionControlUnit m_ControlUnit;

        public CTrendViewerLogFolderPath(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent, CTestExecutionControlUnit controlUnit)
            : base(database, appRemoteControl, parent)
        {
            // Kept so the fallback folder is looked up when needed, not when constructed.
            m_ControlUnit = controlUnit;
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 19;
            Name = "TrendViewer.LogFolderPath";
            ShortName = Name;
            Comment = "The folder the trend viewer's log file is saved in.";
            // No MaxValue is set here, since the value is a free path string.
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            SetupStringParameter();
        }

        public string FolderPath
        {
            get
            {
                string strPath = TV4TreeNode.treeItemParameter.Value;
                // Null or empty falls back to the test run's log root, read at each call so a
                // later change of that root is followed.
                return string.IsNullOrEmpty(strPath) ? m_ControlUnit.LogRootFolder : strPath;
            }
        }
    }
}
