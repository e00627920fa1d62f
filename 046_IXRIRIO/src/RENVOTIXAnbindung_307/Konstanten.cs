/*
 * Gathers fixed integer limits and sizes as public constants on one class; because they are const,
 * each value is compiled into any code that reads it.
 */
namespace IXRIRIO.RENVOTIXAnbindung_307 {
    public class Konstanten {
        public const int n = 20;
        public const int cnMaxAnzPAParameter = 60;
        public const int cnMaxAnzFBParameter = 30;
        public const int cnMaxAnzFBs = 48;
        public const int cnMaxAnzZeitprogramme = 10;
        public const int cnMaxAnzHandbetriebItems = 50;
        public const int cnMaxAnzCOs = 13;
        public const int cnMaxAnzPAs = 13;
        /// <summary>
        /// Evaluates to 8192.
        /// </summary>
        public const int cnGroesseDTAbbild = 8 * 1024;
        public const int cnInputListSize = 17;
        public const int cnInUseSensorsSize = 256;
	}
}
