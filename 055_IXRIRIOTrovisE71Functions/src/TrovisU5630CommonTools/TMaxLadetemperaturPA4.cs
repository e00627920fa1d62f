namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: maximum charging temperature (see README for the values).
    /// </summary>
    public enum TMaxLadetemperaturPA4
    {
        min_Mischtemp_Sollwert_plus_hyst = 1
    }
}
