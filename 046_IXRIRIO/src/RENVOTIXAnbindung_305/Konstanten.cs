/*
 * Public integer constants setting fixed limits and sizes; as const values they are compiled into
 * the code that uses them, so changing one requires rebuilding every dependent assembly.
 */
namespace IXRIRIO.RENVOTIXAnbindung_305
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

        /// <summary>
        /// 8192 is 2 to the 13th power.
        /// </summary>
        public const int cnGroesseDTAbbild = 8192;

        public const int cnInputListSize = 17;
        public const int cnInUseSensorsSize = 256;

    }
}
