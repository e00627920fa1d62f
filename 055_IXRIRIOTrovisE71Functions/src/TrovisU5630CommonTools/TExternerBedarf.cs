namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: external demand (see README for the values).
    /// </summary>
    public enum TExternerBedarf
    {
        Bedarfseingang_aktiv_Externer_Bedarf_uebersteuert_Funktionen_Frostschutz_Zeitprogramm_Sommerbetrieb = 1
    }
}
