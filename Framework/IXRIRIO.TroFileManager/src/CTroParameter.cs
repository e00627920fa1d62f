namespace IXRIRIO.TroFileManager
{
    /// <summary>
    /// The value of one item of a parameter file: the item (the parameter id as text), the raw
    /// value, the processed value as it was shown, and a type that the writer chooses.
    /// </summary>
    public class CTroParameter
    {
        public CTroParameter(string a_strTroItem, string a_strValue, string a_strProcessed, int a_nType)
        {
            troItem = a_strTroItem;
            Value = a_strValue ?? "";
            processed = a_strProcessed ?? "";
            type = a_nType;
        }

        public string troItem { get; }

        public string Value { get; set; }

        public string processed { get; set; }

        public int type { get; }
    }
}
