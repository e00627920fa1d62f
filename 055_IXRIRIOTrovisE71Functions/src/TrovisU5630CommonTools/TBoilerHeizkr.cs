namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: sensor of the boiler heating circuit (see README for the values).
    /// </summary>
    public enum TBoilerHeizkr
    {
        Sensor_ermittelt_Ruecklauftemperatur = 1
    }
}
