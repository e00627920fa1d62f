namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: return flow adaption (see README for the values).
    /// </summary>
    public enum TAdaptionGesamt
    {
        Rueckuaflaufadaption_Aus = 0,
        Rueckuaflaufadaption_Ein = 1
    }
}
