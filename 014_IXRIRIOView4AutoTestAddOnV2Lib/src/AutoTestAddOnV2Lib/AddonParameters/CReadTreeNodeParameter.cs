using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// Reads a tree node from the device: the id of the node set as value is read.
    /// </summary>
    internal class CReadTreeNodeParameter : CAddonParameterBase
    {
        public CReadTreeNodeParameter(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent, CTestExecutionControlUnit controlUnit)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 3;
            Name = "AutoTest.ReadTreeNode";
            ShortName = Name;
            Comment = "Reads a tree node from the device: the id of the node set as value is read.";
            MinValue = int.MinValue;
            MaxValue = int.MaxValue;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            Edit = "%0.0lf";
            SetupValueParameter();
            OnValueSet(v =>
            {
                IBaseTreeNode node = Database.currentTreeTable.nodeDictionary.GetValueOrDefault(ToInt(v));
                if (node == null)
                    return;
                // The read waits for the device, which the program serves on its own thread.
                Task.Run(() =>
                {
                    using CCommunicationHelper helper = new CCommunicationHelper(controlUnit);
                    helper.ReadParameters(new[] { node });
                });
            });
        }
    }
}
