namespace IXRIRIO.CommonAddOn.LinksTable
{
    /// <summary>
    /// One row of a "_LINKS" table: an alias name (column "ID") and the link it stands for
    /// (column "Link", e.g. "&amp;T0x1A").
    /// </summary>
    public class CLinksTableEntry
    {
        public CLinksTableEntry()
        {
            link = new CTroDBLink();
        }

        public string id { get; set; }

        public CTroDBLink link { get; }
    }
}
