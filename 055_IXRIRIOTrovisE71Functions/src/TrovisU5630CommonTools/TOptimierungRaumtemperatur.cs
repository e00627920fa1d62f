namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: optimisation by the room temperature (see README for the values).
    /// </summary>
    public enum TOptimierungRaumtemperatur
    {
        AUS = 0
    }
}
