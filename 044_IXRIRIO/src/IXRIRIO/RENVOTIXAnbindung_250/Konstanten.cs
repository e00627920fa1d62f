/*
 * Compile-time integer limits and sizes for the connection code; as const fields, their values are
 * copied into every assembly that reads them, so changing one means rebuilding those callers.
 */
using System;

namespace IXRIRIO.RENVOTIXAnbindung_250
{
    public class Konstanten
    {
        public const Int32 n = 20;
        public const Int32 cnMaxAnzPAParameter = 60;
        public const Int32 cnMaxAnzFBParameter = 30;
        public const Int32 cnMaxAnzFBs = 48;
        public const Int32 cnMaxAnzZeitprogramme = 10;  // Max. Anzahl ZEITPROGRAMME
        public const Int32 cnMaxAnzHandbetriebItems = 50;
        public const Int32 cnMaxAnzCOs = 10;
        public const Int32 cnMaxAnzPAs = 10;
        public const Int32 cnGroesseDTAbbild = 4096;
        public const Int32 cnInputListSize = 14;
    }
}
