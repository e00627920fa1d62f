/*
 * Groups integer constants that are fixed at compile time.
 */
namespace IXRIRIO.RENVOTIXAnbindung_250
{
    public class Konstanten // Graphikkonstanten im Sinne von Lesbarkeit
    {
        public const int n = 20;
        public const int cnMaxAnzPAParameter = 60;
        public const int cnMaxAnzFBParameter = 30;
        public const int cnMaxAnzFBs = 48;
        public const int cnMaxAnzZeitprogramme = 10;
        public const int cnMaxAnzHandbetriebItems = 50;
        public const int cnMaxAnzCOs = 13;
        /// <summary>
        /// `cnMaxAnzPAs` is defined as `cnMaxAnzCOs`, so both equal 13 and change together.
        /// </summary>
        public const int cnMaxAnzPAs = Konstanten.cnMaxAnzCOs;
        public const int cnGroesseDTAbbild = 8192;
        public const int cnInputListSize = 14;
    }
}
