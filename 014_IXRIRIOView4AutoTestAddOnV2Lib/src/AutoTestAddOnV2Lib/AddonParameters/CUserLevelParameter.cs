using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    /// <summary>
    /// The user level of the program: setting it changes the database's user level.
    /// </summary>
    internal class CUserLevelParameter : CAddonParameterBase
    {
        public CUserLevelParameter(IBaseDatabase database, IApplicationRemoteControl appRemoteControl, ITV4DirectoryTreeNode parent)
            : base(database, appRemoteControl, parent)
        {
            DesiredParameterID = ADDON_PARAMETER_ID_OFFSET + 1;
            Name = "AutoTest.UserLevel";
            ShortName = Name;
            Comment = "The user level of the program: setting it changes the database's user level.";
            // Levels 0 to 10 can be set.
            MaxValue = 10;
            // Taken from the database once at construction; later changes to the database's level
            // are not reflected here.
            DefaultValue = database.userLevel;
            TreeItemFlags = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;
            Edit = "%0.0lf";
            SetupValueParameter();
            // Writes straight to the database, so the change takes effect for the whole program.
            OnValueSet(v => Database.userLevel = ToInt(v));
        }
    }
}
