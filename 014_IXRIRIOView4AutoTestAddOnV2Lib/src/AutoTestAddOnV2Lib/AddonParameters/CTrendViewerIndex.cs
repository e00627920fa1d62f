using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// The trend viewer window (0 the first) that the window commands of the trend viewer parameters address.
    /// </summary>
    internal class CTrendViewerIndex : CAddonParameterBase
    {
        public CTrendViewerIndex(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 10;
            Name = "TrendViewer.Index";
            ShortName = Name;
            Comment = "The trend viewer window (0 the first) that the window commands of the trend viewer parameters address.";
            // Window numbers 0 to 100 can be addressed, 0 being the first.
            MaxValue = 100;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            Edit = "%0.0lf";
            // No value handler: setting the index triggers nothing and only selects the window for
            // later commands.
            SetupValueParameter();

        }

        /// <summary>
        /// Read fresh on every use, so the commands always target the current value.
        /// </summary>
        public int Index => ToInt(TV4TreeNode.treeItemParameter.Value);
    }
}
