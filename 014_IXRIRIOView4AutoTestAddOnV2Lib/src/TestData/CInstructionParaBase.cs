namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    /// <summary>
    /// One saved parameter row of a test instruction, as read from its table in the test file:
    /// the parameter (item and tree id), its display check and the errors it may ignore.
    /// </summary>
    public class CInstructionParaBase
    {
        public int ID { get; set; }
        public int ItemID { get; set; }
        /// <summary>
        /// Empty for emulator IO parameters, which have no tree node.
        /// </summary>
        public int? TreeID { get; set; }
        public string Name { get; set; } = "";
        public string Comment { get; set; } = "";
        public bool CheckDisplay { get; set; }
        /// <summary>
        /// Display data separated by ';'.
        /// </summary>
        public string DisplayData { get; set; } = "";
        public List<string> DisplayArea { get; set; } = new List<string>();
        public List<string> IgnoreErrors { get; set; } = new List<string>();
        public List<string> IgnoreDisplayErrors { get; set; } = new List<string>();

        /// <summary>
        /// Reads the columns every parameter table has.
        /// </summary>
        protected void readBase(IXRIRIO.TurboDataSet.CTurboDataTable a_Table, int a_nRow)
        {
            ID = readInt(a_Table, "ID", a_nRow) ?? 0;
            ItemID = readInt(a_Table, "ItemID", a_nRow) ?? 0;
            TreeID = readInt(a_Table, "TreeID", a_nRow);
            Name = read(a_Table, "Name", a_nRow);
            Comment = read(a_Table, "Comment", a_nRow);
            CheckDisplay = readBool(a_Table, "checkDisplay", a_nRow);
            DisplayData = read(a_Table, "DisplayData", a_nRow);
            DisplayArea = split(read(a_Table, "DisplayArea", a_nRow));
            IgnoreDisplayErrors = split(read(a_Table, "IgnoreDisplayErrors", a_nRow));
            IgnoreErrors = split(read(a_Table, "IgnoreErrors", a_nRow));
        }

        protected static string read(IXRIRIO.TurboDataSet.CTurboDataTable a_Table, string a_strColumn, int a_nRow)
        {
            return a_Table.containsColumn(a_strColumn) ? a_Table.getItem(a_strColumn, a_nRow) ?? "" : "";
        }

        protected static int? readInt(IXRIRIO.TurboDataSet.CTurboDataTable a_Table, string a_strColumn, int a_nRow)
        {
            return int.TryParse(read(a_Table, a_strColumn, a_nRow), out int value) ? value : null;
        }

        protected static bool readBool(IXRIRIO.TurboDataSet.CTurboDataTable a_Table, string a_strColumn, int a_nRow)
        {
            return bool.TryParse(read(a_Table, a_strColumn, a_nRow), out bool value) && value;
        }

        private static List<string> split(string a_strValue)
        {
            return a_strValue.Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
