namespace IXRIRIO.StandardTrovis3730_TV4
{
    /// <summary>
    /// Unit of the nominal size of a valve (column "DN\"" or "DN [mm]" of the Kv table).
    /// </summary>
    public enum ENominalRangeUnit
    {
        NominalRangeInch = 0,
        NominalRangeMillimeter = 1
    }
}
