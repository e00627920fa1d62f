namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: storage charging pump of a boiler plant (see README for the values).
    /// </summary>
    public enum TSLPPumpeKesselanlage
    {
        SLP_erst_EIN_wenn_Ruecklauftemp_warm = 1
    }
}
