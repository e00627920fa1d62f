/*
 * Groups fixed integer values as compile-time constants; the class has no state or logic.
 */
namespace IXRIRIO.RENVOTIXAnbindung_308
{
    public class Konstanten
    {

        #region Konstanten

        public const int n = 20;

        /// <summary>
        /// Because these are public const, any assembly that uses them keeps its own copy of each
        /// value, so changing one means rebuilding every dependent assembly.
        /// </summary>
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

        #endregion
    }
}
