namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: release of the pre-control circuit (see README for the values).
    /// </summary>
    public enum TFreigabeKreisVorregler
    {
        AUS = 0,
        ON = 1
    }
}
