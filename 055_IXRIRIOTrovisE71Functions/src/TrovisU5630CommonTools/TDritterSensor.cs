namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: third sensor of the storage tank (see README for the values).
    /// </summary>
    public enum TDritterSensor
    {
        S9_verwenden_keinen_S10_verwenden = 1
    }
}
