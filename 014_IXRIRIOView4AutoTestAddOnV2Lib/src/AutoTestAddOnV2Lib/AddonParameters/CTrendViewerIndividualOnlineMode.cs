using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// The online mode of the trend viewer: On reads on its own, Off reads with the program.
    /// </summary>
    internal class CTrendViewerIndividualOnlineMode : CAddonParameterBase
    {
        public CTrendViewerIndividualOnlineMode(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 13;
            Name = "TrendViewer.IndividualOnlineMode";
            ShortName = Name;
            Comment = "The online mode of the trend viewer: On reads on its own, Off reads with the program.";
            MaxValue = 1;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            // Off/On combo; this applies to the trend viewer as a whole, not to the indexed
            // window.
            SetupComboParameter(OFF_ON);
            // Only 1 switches to individual reading; any other value switches to reading with the
            // main program.
            OnValueSet(v => ApplicationRemoteControl.executeCommand(ToInt(v) == 1 ? "TrendViewer.switchToIndividualOnlineMode" : "TrendViewer.switchToOnlineWithMainAppMode"));
        }
    }
}
