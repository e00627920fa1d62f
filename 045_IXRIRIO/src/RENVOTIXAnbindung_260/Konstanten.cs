/*
 * Gathers fixed integer limits and sizes as public constants; since they are const, callers
 * compile the values in, so changing one means rebuilding every assembly that uses it.
 */
namespace IXRIRIO.RENVOTIXAnbindung_260
{
    public class Konstanten
    {
        public const int n = 20;
        public const int cnMaxAnzPAParameter = 60;
        public const int cnMaxAnzFBParameter = 30;
        public const int cnMaxAnzFBs = 48;
        public const int cnMaxAnzZeitprogramme = 10;
        public const int cnMaxAnzHandbetriebItems = 50;
        public const int cnMaxAnzCOs = 13;
        public const int cnMaxAnzPAs = 13;
        public const int cnGroesseDTAbbild = 8192;
        public const int cnInputListSize = 14;
        public const int cnInUseSensorsSize = 256;
    }
}
