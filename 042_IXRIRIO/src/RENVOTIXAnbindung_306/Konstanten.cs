
/*
 * Public integer limits and sizes, grouped as const fields of one class. C# copies const values
 * into every assembly that uses them at compile time, so changing a value here only takes effect
 * in those assemblies after they are rebuilt.
 */
namespace IXRIRIO.RENVOTIXAnbindung_306
{
    /*********************************************************************
     * Konstanten
     *********************************************************************/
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

        public const int cnInputListSize = 17;
        public const int cnInUseSensorsSize = 256;
    }
}
