namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: maximum return temperature (see README for the values).
    /// </summary>
    public enum TMaxRuecklauftempPA4
    {
        EIN = 1
    }
}
