namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// One choice of a virtual combo parameter: the text shown and the value it stands for.
    /// </summary>
    public class CVirtualComboEntry
    {
        public CVirtualComboEntry(string a_strName, double a_dValue)
        {
            name = a_strName;
            value = a_dValue;
        }

        public string name { get; }

        public double value { get; }
    }
}
