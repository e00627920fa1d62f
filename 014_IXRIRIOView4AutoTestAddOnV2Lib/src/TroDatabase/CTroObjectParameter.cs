namespace IXRIRIO.TroDatabase
{
    /// <summary>
    /// A parameter of the module database file: its id and aspects.
    /// </summary>
    public class CTroObjectParameter
    {
        public CTroObjectParameter(int a_nId, string a_strAspects)
        {
            id = a_nId;
            aspects = a_strAspects;
        }

        public int id { get; }

        public string aspects { get; }
    }
}
