namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: optimisation by the outdoor temperature (see README for the values).
    /// </summary>
    public enum TOptimierungAussentemperatur
    {
        AUS = 0,
        EIN = 1
    }
}
