using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// The online mode of the program: On starts it, Off ends it.
    /// </summary>
    internal class COnlineModeParameter : CAddonParameterBase
    {
        public COnlineModeParameter(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 2;
            Name = "AutoTest.OnlineMode";
            ShortName = Name;
            Comment = "The online mode of the program: On starts it, Off ends it.";
            // With the Off/On combo, 0 is Off and 1 is On.
            MaxValue = 1;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            SetupComboParameter(OFF_ON);
            OnValueSet(v =>
            {
                // Only exactly 1 goes online; any other value, even one outside the combo, goes
                // offline.
                if (ToInt(v) == 1)
                    ApplicationRemoteControl.goOnline();
                else
                    ApplicationRemoteControl.goOffline();
            });
        }
    }
}
