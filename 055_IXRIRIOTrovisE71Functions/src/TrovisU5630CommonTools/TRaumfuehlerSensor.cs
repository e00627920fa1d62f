namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: room sensor (see README for the values).
    /// </summary>
    public enum TRaumfuehlerSensor
    {
        Sensor_Binaereingang = 1
    }
}
