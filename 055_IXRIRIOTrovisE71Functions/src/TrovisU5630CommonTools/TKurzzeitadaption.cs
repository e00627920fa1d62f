namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: short-time adaption (see README for the values).
    /// </summary>
    public enum TKurzzeitadaption
    {
        Ein = 1
    }
}
