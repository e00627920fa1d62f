/*
 * Sends each Reglerabbild operation to NativeMethods.RENVOTIX_308_64 or
 * NativeMethods.RENVOTIX_308_32, according to the process bitness. Every public method checks
 * IsWin64 and then makes one native call with its arguments passed on unchanged. The methods
 * return void, so callers get results only through the ref parameters. A single static flag,
 * shared by all methods here, holds the bitness after the first check. No call order is enforced
 * by this class.
 */
namespace IXRIRIO.Trovis5573_1_TV4
{
    using System;
    internal class RENVOTIX_308
    {
        /// <summary>
        /// Null until IsWin64 first runs, so an unset flag differs from a cached false. It is then
        /// reused by every method of this class, separately from the flags in the sibling RENVOTIX_
        /// classes.
        /// </summary>
        private static bool? bIsWin64;

        /// <summary>
        /// Reports whether the running process is 64-bit, not whether the operating system is. This
        /// answer alone decides which native build every method calls.
        /// </summary>
        private static bool IsWin64()
        {
            // Cached path: no further Environment query is made, and Convert.ToBoolean yields the
            // stored bool, for example false in a 32-bit process.
            if (RENVOTIX_308.bIsWin64.HasValue)
                return Convert.ToBoolean(RENVOTIX_308.bIsWin64);
            // The first call fills the cache; concurrent first calls would all write the same
            // value, so which one wins does not matter.
            RENVOTIX_308.bIsWin64 = new bool?(Environment.Is64BitProcess);
            return Convert.ToBoolean(RENVOTIX_308.bIsWin64);
        }

        /// <summary>
        /// The same pstRegler reference goes to either binding, so the caller sees whatever the
        /// native ReglerKaltstart left in it.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (RENVOTIX_308.IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.ReglerKaltstart(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.ReglerKaltstart(ref pstRegler);
            }
        }

        public static void RENVOTIXAnlageAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (RENVOTIX_308.IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.AnlageAendern(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.AnlageAendern(ref pstRegler);
            }
        }

        /// <summary>
        /// The wrapper's QCA prefix does not appear on the native side, which is FBAendern.
        /// nCOEbene and nFBNummer pass by value and unchecked, so 3 and 12 arrive as 3 and 12.
        /// </summary>
        public static void QCAFBAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
        {
            if (RENVOTIX_308.IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
        }

        public static void QCAFBParameterAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
        {
            if (RENVOTIX_308.IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
        }

        /// <summary>
        /// The only argument is pstRegler, and the method returns void, so anything the native call
        /// produces comes back inside pstRegler.
        /// </summary>
        public static void RENVOTIXGetVerriegelungen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (RENVOTIX_308.IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.GetVerriegelungen(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.GetVerriegelungen(ref pstRegler);
            }
        }

        /// <summary>
        /// nRegelkreis is ref, so the native side may read it and overwrite it; callers take the
        /// result from it after the call.
        /// </summary>
        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis)
        {
            if (RENVOTIX_308.IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
        }

        public static void RENVOTIXRangeFerienKreisBestimmen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis)
        {
            if (RENVOTIX_308.IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
        }

        /// <summary>
        /// Adds no logic beyond the branch, so any exception here comes from the native
        /// Versionskonvertierung call.
        /// </summary>
        public static void RENVOTIXVersionskonvertierung(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (RENVOTIX_308.IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.Versionskonvertierung(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.Versionskonvertierung(ref pstRegler);
            }
        }
    }
}
