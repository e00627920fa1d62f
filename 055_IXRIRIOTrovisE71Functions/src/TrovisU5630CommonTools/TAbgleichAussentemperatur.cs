namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: calibration of the outdoor sensor (see README for the values).
    /// </summary>
    public enum TAbgleichAussentemperatur
    {
        normal = 0,
        fein = 1
    }
}
