namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: flow temperature warning (see README for the values).
    /// </summary>
    public enum TVorlaufwarnung
    {
        Einstellung_10_Grad = 1
    }
}
