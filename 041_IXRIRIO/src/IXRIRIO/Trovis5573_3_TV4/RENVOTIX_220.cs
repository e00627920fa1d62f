using System;
using Reglerabbild = IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild;

namespace IXRIRIO.Trovis5573_3_TV4
{
    /// <summary>
    /// The firmware library of version 220: each call goes to its x64 build in a 64-bit
    /// process, else to its x86 build. The NativeMethods of the part that builds this file (040, 041)
    /// are named in its project file.
    /// </summary>
    internal class RENVOTIX_220
    {
        /// <summary>
        /// Read once, when the class is first used; a process keeps its bitness, so all calls in it
        /// go to the same build.
        /// </summary>
        private static readonly bool s_bIsWin64 = Environment.Is64BitProcess;

        /// <summary>
        /// pstRegler goes by ref in every method here, so what the library writes into the image
        /// reaches the caller.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref Reglerabbild pstRegler)
        {
            if (s_bIsWin64) RENVOTIX_220_64.ReglerKaltstart(ref pstRegler); else RENVOTIX_220_32.ReglerKaltstart(ref pstRegler);
        }

        public static void RENVOTIXAnlageAendern(ref Reglerabbild pstRegler)
        {
            if (s_bIsWin64) RENVOTIX_220_64.AnlageAendern(ref pstRegler); else RENVOTIX_220_32.AnlageAendern(ref pstRegler);
        }

        /// <summary>
        /// nCOEbene and nFBNummer pass through unchanged; no range is checked on this side.
        /// </summary>
        public static void QCAFBAendern(ref Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
        {
            if (s_bIsWin64) RENVOTIX_220_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer); else RENVOTIX_220_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
        }

        public static void QCAFBParameterAendern(ref Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
        {
            if (s_bIsWin64) RENVOTIX_220_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            else RENVOTIX_220_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
        }

        public static void RENVOTIXGetVerriegelungen(ref Reglerabbild pstRegler)
        {
            if (s_bIsWin64) RENVOTIX_220_64.GetVerriegelungen(ref pstRegler); else RENVOTIX_220_32.GetVerriegelungen(ref pstRegler);
        }

        /// <summary>
        /// nRegelkreis, like nFerienkreis below, goes by ref, so the library's result reaches the
        /// caller through it.
        /// </summary>
        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref Reglerabbild pstRegler, ref int nRegelkreis)
        {
            if (s_bIsWin64) RENVOTIX_220_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            else RENVOTIX_220_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
        }

        public static void RENVOTIXRangeFerienKreisBestimmen(ref Reglerabbild pstRegler, ref int nFerienkreis)
        {
            if (s_bIsWin64) RENVOTIX_220_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            else RENVOTIX_220_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
        }

        /// <summary>
        /// Both branches take the Reglerabbild of the version 220 binding, named in the alias
        /// above.
        /// </summary>
        public static void RENVOTIXVersionskonvertierung(ref Reglerabbild pstRegler)
        {
            if (s_bIsWin64) RENVOTIX_220_64.Versionskonvertierung(ref pstRegler); else RENVOTIX_220_32.Versionskonvertierung(ref pstRegler);
        }
    }
}
