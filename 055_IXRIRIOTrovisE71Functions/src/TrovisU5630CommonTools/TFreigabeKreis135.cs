namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: release of the circuits 1, 3 and 5 (see README for the values).
    /// </summary>
    public enum TFreigabeKreis135
    {
        KE_nicht_freigegeben = 0
    }
}
