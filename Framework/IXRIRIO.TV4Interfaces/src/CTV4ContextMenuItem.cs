namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// An entry of the context menu that the program offers for a directory of the tree; the
    /// *Begin types start a group.
    /// </summary>
    public class CTV4ContextMenuItem
    {
        public enum TContextMenuEntryType
        {
            Separator,
            Read,
            Write,
            Default,
            Print,
            Save,
            Export,
            ExportBegin,
            ExportTrendsBegin,
            PrintBegin,
            SaveBegin
        }

        public CTV4ContextMenuItem(TContextMenuEntryType a_type, bool a_bEnabled)
        {
            contextMenuType = a_type;
            enabled = a_bEnabled;
        }

        public TContextMenuEntryType contextMenuType { get; }

        public bool enabled { get; }
    }
}
