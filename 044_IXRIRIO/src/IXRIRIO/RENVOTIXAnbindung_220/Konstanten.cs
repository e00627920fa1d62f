/*
 * Holds fixed integer values for this namespace; as C# const fields, they are copied into each
 * referencing assembly at compile time, so changing one requires recompiling those callers.
 */
namespace IXRIRIO.RENVOTIXAnbindung_220
{
    public class Konstanten
    {
        public const int n = 20;

        public const int cnMaxAnzPAParameter = 60;
        public const int cnMaxAnzFBParameter = 30;
        public const int cnMaxAnzFBs = 24;
        public const int cnMaxAnzZeitprogramme = 10;
        public const int cnMaxAnzHandbetriebItems = 50;
        public const int cnMaxAnzCOs = 10;
        public const int cnMaxAnzPAs = 10;
        public const int cnGroesseDTAbbild = 4096;
    }
}
