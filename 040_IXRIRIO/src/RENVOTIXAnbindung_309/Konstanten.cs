/*
 * Public Int32 limits and sizes shared as constants; because they are const, any assembly that
 * uses one compiles its value in, so changing one needs a rebuild of every assembly that reads it.
 */
using System;

namespace IXRIRIO.RENVOTIXAnbindung_309
{
    public class Konstanten
    {
        public const Int32 n = 20;

        // Anzahl der max. Anzahl der Parameter
        public const Int32 cnMaxAnzPAParameter = 60;
        public const Int32 cnMaxAnzFBParameter = 30;

        // Anzahl der max. Regler-, PA-Abbilder
        public const Int32 cnMaxAnzFBs = 48 ;
        public const Int32 cnMaxAnzZeitprogramme = 10;
        public const Int32 cnMaxAnzHandbetriebItems = 50;

        public const Int32 cnMaxAnzCOs = 10;

        public const Int32 cnMaxAnzPAs = 10;

        /// <summary>
        /// 4096 is 2^12, a power of two.
        /// </summary>
        public const Int32 cnGroesseDTAbbild = 4096;

        public const Int32 cnInputListSize = 17;

        public const Int32 cnInUseSensorsSize = 256;
    }
}
