namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: demand input (see README for the values).
    /// </summary>
    public enum TBedarf
    {
        Ja = 1
    }
}
