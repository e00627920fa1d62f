namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: free control of heating circuit HK1 (see README for the values).
    /// </summary>
    public enum TFreieRegelungHK1PA1
    {
        An_HK1_innerhalb_direkt_als_Sollwert_HK8HK12HK56 = 1
    }
}
