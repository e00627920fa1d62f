namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// What an export writes for a point that is not shown: nothing (an empty cell), its value as
    /// it is, or the minimum of its y axis.
    /// </summary>
    public enum TExportInvisiblePoints
    {
        SKIP,
        UNCHANGED_VALUE,
        REPLACE_IN_Y_IN_TABLE_RANGEVALUE_MIN
    }
}
