using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// Opens a trend viewer window with the name set as value.
    /// </summary>
    internal class CTrendViewerAddWindow : CAddonParameterBase
    {
        public CTrendViewerAddWindow(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 12;
            Name = "TrendViewer.AddWindow";
            ShortName = Name;
            Comment = "Opens a trend viewer window with the name set as value.";
            MaxValue = 1;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            // The value is the window name, so this is a string parameter and not a combo.
            SetupStringParameter();
            // An empty or null name opens nothing.
            OnValueSet(v => { if (!string.IsNullOrEmpty(v)) ApplicationRemoteControl.executeCommand("TrendViewer.addTrendViewerWithName", v); });
        }
    }
}
