namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A main menu entry of an add-on, placed under parentMenuItemName after nextName
    /// (nextOffset positions further).
    /// </summary>
    public interface IAddOnMenuItem
    {
        /// <summary>The menu item (a GUI element).</summary>
        object menuItem { get; }
        int order { get; }
        string parentMenuItemName { get; }
        string nextName { get; }
        int nextOffset { get; }
    }
}
