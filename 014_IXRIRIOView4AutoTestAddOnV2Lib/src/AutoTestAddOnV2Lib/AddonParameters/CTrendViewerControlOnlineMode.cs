using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// Whether the indexed trend viewer window follows the online values (On) or stays frozen (Off).
    /// </summary>
    internal class CTrendViewerControlOnlineMode : CAddonParameterBase
    {
        public CTrendViewerControlOnlineMode(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent, CTrendViewerIndex index)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 17;
            Name = "TrendViewer.ControlOnlineMode";
            ShortName = Name;
            Comment = "Whether the indexed trend viewer window follows the online values (On) or stays frozen (Off).";
            MaxValue = 1;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            // Off/On combo: On follows the online values and Off freezes the window.
            SetupComboParameter(OFF_ON);
            // The index is read when the value is set, so set the index parameter first; any value
            // other than 1 locks.
            OnValueSet(v => ApplicationRemoteControl.executeCommand(ToInt(v) == 1 ? "TrendViewer.unlockControl" : "TrendViewer.lockControl", index.Index));
        }
    }
}
