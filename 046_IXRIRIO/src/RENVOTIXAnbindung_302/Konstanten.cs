/*
 * Holds fixed integer limits and sizes as const fields. C# copies const values into every
 * referencing assembly at compile time, so after changing a value, each assembly that uses it must
 * be rebuilt.
 */
namespace IXRIRIO.RENVOTIXAnbindung_302
{
    public class Konstanten
    {
        public const int n = 20;
        public const int cnMaxAnzPAParameter = 60;
        public const int cnMaxAnzFBParameter = 30;
        public const int cnMaxAnzFBs = 48;
        public const int cnMaxAnzZeitprogramme = 10; // Fest im Trovis, genutzt wird sie als Arraygröße
        public const int cnMaxAnzHandbetriebItems = 50; // Nur untechnisches Maximum
        public const int cnMaxAnzCOs = 13;
        public const int cnMaxAnzPAs = 13;
        public const int cnGroesseDTAbbild = 8192;

        public const int cnInputListSize = 14;
        public const int cnInUseSensorsSize = 256;
    }
}
