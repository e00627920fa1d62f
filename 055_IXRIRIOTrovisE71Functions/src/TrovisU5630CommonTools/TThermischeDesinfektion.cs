namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: state of the thermal disinfection (see README for the values).
    /// </summary>
    public enum TThermischeDesinfektion
    {
        Desinfektion_laeuft = 1
    }
}
