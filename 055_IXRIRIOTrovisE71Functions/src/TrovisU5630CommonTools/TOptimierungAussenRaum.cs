namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: optimisation by outdoor and room temperature (see README for the values).
    /// </summary>
    public enum TOptimierungAussenRaum
    {
        Frostschutz_hat_Vorrang = 1
    }
}
