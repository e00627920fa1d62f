namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: release by the outdoor temperature (see README for the values).
    /// </summary>
    public enum TFreigabeAussenLed
    {
        Aussen_nicht_im_Bereich_Schwelle_2 = 2
    }
}
