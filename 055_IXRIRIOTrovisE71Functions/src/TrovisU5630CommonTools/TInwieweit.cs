namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: charging strategy in reduced operation (see README for the values).
    /// </summary>
    public enum TInwieweit
    {
        Soll_die_normale_Ladestrategie_bei_Absenkbetrieb_aufgehoben_werden = 1
    }
}
