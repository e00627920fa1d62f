namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: what the reduced operation follows (see README for the values).
    /// </summary>
    public enum TAbsenkbetrieb
    {
        Sommerbetrieb = 1
    }
}
