using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// The trend viewer online (On) or offline (Off).
    /// </summary>
    internal class CTrendViewerOnlineMode : CAddonParameterBase
    {
        public CTrendViewerOnlineMode(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 16;
            Name = "TrendViewer.OnlineMode";
            ShortName = Name;
            Comment = "The trend viewer online (On) or offline (Off).";
            MaxValue = 1;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            // Off/On combo; the command has no window index and applies to the trend viewer as a
            // whole.
            SetupComboParameter(OFF_ON);
            // Any value other than 1 takes the trend viewer offline.
            OnValueSet(v => ApplicationRemoteControl.executeCommand(ToInt(v) == 1 ? "TrendViewer.goOnline" : "TrendViewer.goOffline"));
        }
    }
}
