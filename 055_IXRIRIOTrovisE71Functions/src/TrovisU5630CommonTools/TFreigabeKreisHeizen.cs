namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: release of the heating circuit (see README for the values).
    /// </summary>
    public enum TFreigabeKreisHeizen
    {
        AUS = 0,
        ON = 1
    }
}
