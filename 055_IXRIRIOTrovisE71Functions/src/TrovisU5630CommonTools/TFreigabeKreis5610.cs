namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: release of heating circuit HK1 (see README for the values).
    /// </summary>
    public enum TFreigabeKreis5610
    {
        HK1_freigegeben = 1,
        ON = 1
    }
}
