/*
 * Collects compile-time integer limits, several of them derived from the shared base value n.
 */
namespace IXRIRIO.RENVOTIXAnbindung_301
{
    public class Konstanten
    {
        public const int n = 20;
        // [TP200901209v04]
        public const int cnMaxAnzPAParameter = 60;   //interperiodische Parameter
        public const int cnMaxAnzFBParameter = 30;    //intraperiodische Parameter
        
        public const int cnMaxAnzFBs = 48;
        public const int cnMaxAnzZeitprogramme = 10;
        /// <summary>
        /// With n = 20 this gives 50, and the integer divisions below give 10 each, so changing n
        /// moves all three limits together.
        /// </summary>
        public const int cnMaxAnzHandbetriebItems = n*2+10;
        public const int cnMaxAnzCOs = n/2;
        public const int cnMaxAnzPAs = n/2;

        public const int cnGroesseDTAbbild = 4096;

        public const int cnInputListSize = 14;
        public const int cnInUseSensorsSize = 256;
    }
}
