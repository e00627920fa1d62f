namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: function of the binary input (see README for the values).
    /// </summary>
    public enum TBinaereingangKonfig
    {
        Reset_auf_Raumtemperaturunterdrueckung = 1,
        Reset_auf_Raumtemperaturunterdrueckung_Heizungierung = 2
    }
}
