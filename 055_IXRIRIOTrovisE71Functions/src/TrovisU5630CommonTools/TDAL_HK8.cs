namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: demand processing of circuit HK8 (see README for the values).
    /// </summary>
    public enum TDAL_HK8
    {
        DAL_aktiv_Prio_aussen = 1
    }
}
