using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// Adds the tree node whose id is set as value to the indexed trend viewer window.
    /// </summary>
    internal class CTrendViewerAddParameter : CAddonParameterBase
    {
        public CTrendViewerAddParameter(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent, CTrendViewerIndex index)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 18;
            Name = "TrendViewer.AddParameter";
            ShortName = Name;
            Comment = "Adds the tree node whose id is set as value to the indexed trend viewer window.";
            // Allows any non-negative int, so every tree node id can be entered.
            MaxValue = int.MaxValue;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            // Shown without decimals, since the value is a node id.
            Edit = "%0.0lf";
            SetupValueParameter();
            OnValueSet(v => {
                // An id with no node in the current tree table is ignored; no command is sent and
                // nothing is logged.
                IBaseTreeNode node = Database.currentTreeTable.nodeDictionary.GetValueOrDefault(ToInt(v));
                if (node != null)
                    ApplicationRemoteControl.executeCommand("TrendViewer.addTreeNodes", new List<IBaseTreeNode> { node }, index.Index);
            });
        }
    }
}
