namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: processing of the return flow limit (see README for the values).
    /// </summary>
    public enum TVerarbeitungRuecklaufbegrenzung
    {
        Logik_AND_vor_Integralglied = 1
    }
}
