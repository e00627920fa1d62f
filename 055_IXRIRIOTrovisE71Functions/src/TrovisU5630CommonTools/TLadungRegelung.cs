namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: control of the charging (see README for the values).
    /// </summary>
    public enum TLadungRegelung
    {
        Klink_Wandlung = 1
    }
}
