namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: calibration of the outdoor sensor of circuit HK8 (see README for the values).
    /// </summary>
    public enum TAbgleichAussentemperaturHK8
    {
        normal = 0
    }
}
