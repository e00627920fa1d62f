namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: plate heat exchanger (see README for the values).
    /// </summary>
    public enum TPlate_and_framePA5
    {
        EIN = 1
    }
}
