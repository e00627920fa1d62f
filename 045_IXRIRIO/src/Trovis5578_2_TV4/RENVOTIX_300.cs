/*
 * Routes each call to either the 64-bit or the 32-bit RENVOTIX_300 native entry points, depending
 * on whether the process runs as 64-bit. The controller image is handed over by reference on every
 * call, so the native routines' changes land in the caller's variable. The range methods
 * additionally return a value through a ref int. Bitness is determined once and kept in a static
 * nullable field shared by all methods.
 */
using System;
using IXRIRIO.RENVOTIXAnbindung_300;

namespace IXRIRIO.Trovis5578_2_TV4
{
    internal class RENVOTIX_300
    {
        // .NET Wrapper für Win64-Bibliothek

        private static bool? bIsWin64 = null;

        // Hilfsfunktion, die feststellt, ob dieses Programm als 64-Bit-Prozess läuft
        private static bool IsWin64()
        {
            // bIsWin64 stays null until the first call, which stores Environment.Is64BitProcess;
            // every later call reuses that value.
            if (bIsWin64 != null)
            {
                return Convert.ToBoolean(bIsWin64);
            }
            else
            {
                bIsWin64 = Environment.Is64BitProcess;
                return Convert.ToBoolean(bIsWin64);
            }
        }

        /// <summary>
        /// The ref argument lets the native routine update the caller's image directly.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_300_64.ReglerKaltstart(ref pstRegler);
            else
                NativeMethods.RENVOTIX_300_32.ReglerKaltstart(ref pstRegler);
        }

        public static void RENVOTIXAnlageAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_300_64.AnlageAendern(ref pstRegler);
            else
                NativeMethods.RENVOTIX_300_32.AnlageAendern(ref pstRegler);
        }

        public static void QCAFBAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_300_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            else
                NativeMethods.RENVOTIX_300_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
        }

        /// <summary>
        /// The level, block and parameter numbers are handed to the native function unchecked.
        /// </summary>
        public static void QCAFBParameterAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_300_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            else
                NativeMethods.RENVOTIX_300_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
        }

        public static void RENVOTIXGetVerriegelungen(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_300_64.GetVerriegelungen(ref pstRegler);
            else
                NativeMethods.RENVOTIX_300_32.GetVerriegelungen(ref pstRegler);
        }

        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_300_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            else
                NativeMethods.RENVOTIX_300_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
        }

        /// <summary>
        /// nFerienkreis carries the caller's value in and the native result back out through the
        /// same variable.
        /// </summary>
        public static void RENVOTIXRangeFerienKreisBestimmen(ref RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_300_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            else
                NativeMethods.RENVOTIX_300_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
        }

        public static void RENVOTIXVersionskonvertierung(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_300_64.Versionskonvertierung(ref pstRegler);
            else
                NativeMethods.RENVOTIX_300_32.Versionskonvertierung(ref pstRegler);
        }
    }
}
