namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: night reduction (see README for the values).
    /// </summary>
    public enum TNachtabsenkung
    {
        normale_Vorlaufnachtabsenkung = 0,
        Aussentemp_Dauer_Tag = 1
    }
}
