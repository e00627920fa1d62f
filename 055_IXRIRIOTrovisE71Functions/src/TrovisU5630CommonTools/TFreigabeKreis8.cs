namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: release of circuit HK8 (see README for the values).
    /// </summary>
    public enum TFreigabeKreis8
    {
        HK8_nicht_freigegeben = 0,
        HK8_nicht_durch_S8_freigegeben = 2
    }
}
