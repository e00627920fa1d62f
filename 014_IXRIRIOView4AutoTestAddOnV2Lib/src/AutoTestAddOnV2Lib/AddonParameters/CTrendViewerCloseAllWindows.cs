using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// Closes every trend viewer window when set to On.
    /// </summary>
    internal class CTrendViewerCloseAllWindows : CAddonParameterBase
    {
        public CTrendViewerCloseAllWindows(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 11;
            Name = "TrendViewer.CloseAllWindows";
            ShortName = Name;
            Comment = "Closes every trend viewer window when set to On.";
            MaxValue = 1;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            // The Off/On combo makes this a trigger: only On does anything.
            SetupComboParameter(OFF_ON);
            // Setting Off sends no command; any value other than 1 is ignored.
            OnValueSet(v => { if (ToInt(v) == 1) ApplicationRemoteControl.executeCommand("TrendViewer.closeAllTrendViewers"); });
        }
    }
}
