/*
 * Holds fixed integer limits as public constants; because they are const, each value is copied
 * into every assembly that uses it, so changing one requires rebuilding those assemblies.
 */
namespace IXRIRIO.RENVOTIXAnbindung_230
{
    public class Konstanten
    {
        public const int n = 20;

        public const int cnMaxAnzPAParameter = 60;
        public const int cnMaxAnzFBParameter = 30;
        public const int cnMaxAnzFBs = 48;
        public const int cnMaxAnzZeitprogramme = 10;
        public const int cnMaxAnzHandbetriebItems = 50;
        public const int cnMaxAnzCOs = 10;
        public const int cnMaxAnzPAs = 10;

        public const int cnGroesseDTAbbild = 4096;
    }
}
