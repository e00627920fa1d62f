namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: calculation of the flow set point (see README for the values).
    /// </summary>
    public enum TVorlaufsollwertberechnung
    {
        REGLER_und_STETIG = 0,
        flach_steil = 1
    }
}
