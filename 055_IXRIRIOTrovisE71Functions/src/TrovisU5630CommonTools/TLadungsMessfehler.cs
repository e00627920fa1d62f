namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: charging at a measuring error (see README for the values).
    /// </summary>
    public enum TLadungsMessfehler
    {
        dritter_Sensor = 1
    }
}
