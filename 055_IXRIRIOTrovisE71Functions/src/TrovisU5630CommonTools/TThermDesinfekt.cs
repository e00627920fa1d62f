namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: measured values of the thermal disinfection (see README for the values).
    /// </summary>
    public enum TThermDesinfekt
    {
        ein_beide_Messwerte_relevant_Zirkulationstemperatur_S8 = 1
    }
}
