namespace IXRIRIO.RENVOTIXAnbindung_310
{
    /// <summary>
    /// Central compile-time limits; as const fields their values are copied into every assembly
    /// that references them, so changing one requires rebuilding all dependent projects.
    /// </summary>
    public class Konstanten
    {
    /// <summary>
    /// Named n but holds the input controller limit.
    /// </summary>
    public const int n = 20;                // Maximale Anzahl an Eingangsregler
    public const int cnMaxAnzPAParameter = 60;       // Maximale Anzahl an Parameter von PA-Funktionalbloecke

    public const int cnMaxAnzFBParameter = 30;       // FB pro Input

    public const int cnMaxAnzFBs = 48;       // Maximale Anzahl an Funktionalbloecke pro Eingangsregler (Trovis5578 - 3)

    public const int cnMaxAnzZeitprogramme = 10; // max. Anzahl Zeitprogramme pro Produkt (Trovis 5578-3)

    public const int cnMaxAnzHandbetriebItems = 50;       // Max. number of elements in world list of HB file (TV4)

    public const int cnMaxAnzCOs = 13;       // Maximale Anzahl an Stellreglerausgaenge
    public const int cnMaxAnzPAs = 13;

    /// <summary>
    /// Fixed byte count of the device data image; reads and buffers sized from it break if the
    /// device format changes.
    /// </summary>
    public const int cnGroesseDTAbbild = 8192;     // expected size of DT file - 8192 Byte.
    public const int cnInputListSize = 17;     // expected size of DT file field InputList - 17 Byte.
    public const int cnInUseSensorsSize = 256;    // expected size of DT File field InUseSensors - 256 Byte
    }
}
