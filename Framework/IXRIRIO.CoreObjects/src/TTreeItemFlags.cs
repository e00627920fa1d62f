using System;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// State bits of a tree item that hooks set and clear; both are set at load. Without
    /// item_visible the item is not shown, without item_writeable it can't be edited or written.
    /// item_modified and item_invalid mark a directory whose content a hook changed or found invalid.
    /// </summary>
    [Flags]
    public enum TTreeItemFlags
    {
        None = 0,
        item_visible = 1,
        item_writeable = 2,
        item_modified = 4,
        item_invalid = 8,
        EditWhenDesign = 16
    }
}
