namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: night reduction of the set point (see README for the values).
    /// </summary>
    public enum TSollwertnachtabsenkung
    {
        EIN = 1
    }
}
