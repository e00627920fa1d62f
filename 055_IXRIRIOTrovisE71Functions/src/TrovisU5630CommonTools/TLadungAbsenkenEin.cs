namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: reduced charging (see README for the values).
    /// </summary>
    public enum TLadungAbsenkenEin
    {
        Ja = 1
    }
}
