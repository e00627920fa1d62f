namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Where a context menu opens.
    /// </summary>
    public enum TContextMenuPopupSource
    {
        TreeView,
        ListView,
        fromAddOnTreeView,
        customPopup
    }
}
