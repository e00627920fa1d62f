using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// Leaves out the points of the trend viewer that add nothing to its lines when On.
    /// </summary>
    internal class CTrendViewerOptimizePoints : CAddonParameterBase
    {
        public CTrendViewerOptimizePoints(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 15;
            Name = "TrendViewer.OptimizePoints";
            ShortName = Name;
            Comment = "Leaves out the points of the trend viewer that add nothing to its lines when On.";
            MaxValue = 1;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            // Off/On combo; no window index, so this applies to the trend viewer as a whole.
            SetupComboParameter(OFF_ON);
            // Any value other than 1 disables the optimization and keeps all points.
            OnValueSet(v => ApplicationRemoteControl.executeCommand(ToInt(v) == 1 ? "TrendViewer.enableOptimization" : "TrendViewer.disableOptimization"));
        }
    }
}
