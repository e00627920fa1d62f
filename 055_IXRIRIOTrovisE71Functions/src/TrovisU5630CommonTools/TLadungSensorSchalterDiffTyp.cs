namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: sensors of the storage charging (see README for the values).
    /// </summary>
    public enum TLadungSensorSchalterDiffTyp
    {
        Sensor_Ladung_nur_S7 = 0,
        Sensor_Ladung_S7_S8_Diff_auf_Typ = 1
    }
}
