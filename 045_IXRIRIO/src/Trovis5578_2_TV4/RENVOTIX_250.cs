/*
 * Gives the rest of the program one set of RENVOTIX_250 calls over the 32- and 64-bit entry points
 * in NativeMethods. Each wrapper asks IsWin64, which checks the process once and keeps the answer
 * in a static nullable flag, then passes its arguments unchanged to the matching entry point. The
 * controller image and the integer outputs are passed by ref, so whatever the entry point changes
 * in them is visible to the caller afterwards.
 */
using IXRIRIO.RENVOTIXAnbindung_250;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5578_2_TV4
{
    /// <summary>
    /// Forwards each call to the 32- or 64-bit build of the native model library, chosen by the
    /// running process's bitness.
    /// </summary>
    class RENVOTIX_250
    {
        /// <summary>
        /// Stays null until the first IsWin64 call and afterwards holds the cached result for the
        /// rest of the process.
        /// </summary>
        static private bool? bIsWin64 = null;
        static private bool IsWin64()
        {
            if (bIsWin64 != null)
            {
                return Convert.ToBoolean(bIsWin64);
            }
            else
            {
                // Tests the process, not the operating system, so a 32-bit process on 64-bit
                // Windows selects the 32-bit library.
                bIsWin64 = Environment.Is64BitProcess;
                return Convert.ToBoolean(bIsWin64);
            }
        }

        /// <summary>
        /// Each wrapper below follows this pattern: one branch on the cached bitness, with
        /// identical arguments in both branches.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_250_64.ReglerKaltstart(ref pstRegler);
            else
                NativeMethods.RENVOTIX_250_32.ReglerKaltstart(ref pstRegler);

        }

        public static void RENVOTIXAnlageAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_250_64.AnlageAendern(ref pstRegler);
            else
                NativeMethods.RENVOTIX_250_32.AnlageAendern(ref pstRegler);
        }

        /// <summary>
        /// nCOEbene and nFBNummer are passed by value, so only pstRegler can carry results back.
        /// </summary>
        public static void QCAFBAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_250_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            else
                NativeMethods.RENVOTIX_250_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
        }

        public static void QCAFBParameterAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_250_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            else
                NativeMethods.RENVOTIX_250_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
        }

        public static void RENVOTIXGetVerriegelungen(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_250_64.GetVerriegelungen(ref pstRegler);
            else
                NativeMethods.RENVOTIX_250_32.GetVerriegelungen(ref pstRegler);
        }

        /// <summary>
        /// nRegelkreis is in/out: whatever value the entry point leaves in it is seen by the
        /// caller.
        /// </summary>
        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_250_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            else
                NativeMethods.RENVOTIX_250_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
        }

        /// <summary>
        /// nFerienkreis comes back through ref in the same way as nRegelkreis above.
        /// </summary>
        public static void RENVOTIXRangeFerienKreisBestimmen(ref RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_250_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            else
                NativeMethods.RENVOTIX_250_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
        }

        public static void RENVOTIXVersionskonvertierung(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
                NativeMethods.RENVOTIX_250_64.Versionskonvertierung(ref pstRegler);
            else
                NativeMethods.RENVOTIX_250_32.Versionskonvertierung(ref pstRegler);
        }
    }
}
