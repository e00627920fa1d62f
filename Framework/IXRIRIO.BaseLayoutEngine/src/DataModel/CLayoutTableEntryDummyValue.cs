namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// The value of an entry that takes none: the value column is left empty.
    /// </summary>
    public class CLayoutTableEntryDummyValue : CLayoutTableEntryValue
    {
        public override object entryValue
        {
            get { return null; }
            set { }
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
        }

        public override string ToString()
        {
            return "";
        }
    }
}
