/*
 * Each of eight version classes (260, 300, 302, 305, 306, 307 and 308, plus 309) chooses between a
 * 64-bit and a 32-bit set of native entry points and forwards every call to the set that matches
 * the running process. A class reads Environment.Is64BitProcess once through its own IsWin64 and
 * keeps the answer in a static nullable flag. Each public method then branches on that flag and
 * passes its arguments on exactly as received. The Reglerabbild image travels by ref, so whatever
 * the native side writes into it is visible to the caller when the call returns. No state is
 * shared between the classes, and nothing here imposes an order of calls.
 */
using System;

namespace IXRIRIO.Trovis5578_3_TV4
{
    /// <summary>
    /// Static dispatcher for the 260 calculation library. Every method forwards its arguments
    /// unchanged to RENVOTIX_260_64 or RENVOTIX_260_32 and adds no checks of its own, so argument ranges and
    /// error behaviour are whatever the native entry points impose. Nothing here catches exceptions
    /// from loading or calling them; they reach the caller as thrown.
    /// </summary>
    class RENVOTIX_260
    {
        /// <summary>
        /// Null means the process bitness has not been read yet. Each version class holds its own
        /// copy, so the query runs at least once per class. Concurrent first calls may both write
        /// the flag, but they always store the same value.
        /// </summary>
        private static bool? bIsWin64 = null;
        /// <summary>
        /// Returns the cached flag when one is set; otherwise it reads the process bitness, stores
        /// it and returns it. Only the first call into this class does the lookup. Every later
        /// call, including all later dispatcher calls, only reads the field.
        /// </summary>
        private static bool IsWin64()
        {
            if (bIsWin64.HasValue)
            {
                // HasValue has just been checked, so Convert.ToBoolean receives the nullable boxed
                // as a plain bool and returns it unchanged. A null would convert to false, but
                // that case cannot reach this line.
                return Convert.ToBoolean(bIsWin64);
            }

            // Bitness comes from the running process, not from the operating system, so a 32-bit
            // process on 64-bit Windows takes the _32 branch. Once stored, the flag never
            // changes, so a run always calls the same one of the two libraries.
            bIsWin64 = Environment.Is64BitProcess;
            // Reads back the value stored on the line above, so the first call and every later
            // call return the same bool from the same field.
            return Convert.ToBoolean(bIsWin64);
        }

        /// <summary>
        /// The image is passed by reference, not copied into the call. Whatever the selected
        /// ReglerKaltstart writes into pstRegler is in the caller's variable once this returns.
        /// IsWin64 runs on every call, but after the first call it only reads the cached flag.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref global::IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                // When the flag is true, only the _64 routine is invoked; the _32 counterpart is
                // not called in that process by this method.
                NativeMethods.RENVOTIX_260_64.ReglerKaltstart(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_260_32.ReglerKaltstart(ref pstRegler);
            }
        }

        /// <summary>
        /// Takes only the image, like the cold-start entry above. The two methods differ only in
        /// which native routine they reach, so any difference in their effect on pstRegler comes
        /// from the native side, not from this wrapper.
        /// </summary>
        public static void RENVOTIXAnlageAendern(ref global::IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_260_64.AnlageAendern(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_260_32.AnlageAendern(ref pstRegler);
            }
        }

        /// <summary>
        /// nCOEbene and nFBNummer are passed by value. The native routine gets copies, and nothing
        /// it does to them comes back to the caller. pstRegler, by contrast, is shared by reference
        /// and can come back changed.
        /// </summary>
        public static void QCAFBAendern(ref global::IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_260_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_260_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
        }

        /// <summary>
        /// All three integers are int and are forwarded in the order received. Swapping two of them
        /// here would still compile and would silently hand the native routine different numbers,
        /// so the argument order has to stay aligned with FBParameterAendern's parameter order.
        /// </summary>
        public static void QCAFBParameterAendern(ref global::IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_260_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_260_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
        }

        /// <summary>
        /// Besides the image there is no output parameter and no return value. Any result of the
        /// native call can therefore reach the caller only through fields of pstRegler.
        /// </summary>
        public static void RENVOTIXGetVerriegelungen(ref global::IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_260_64.GetVerriegelungen(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_260_32.GetVerriegelungen(ref pstRegler);
            }
        }

        /// <summary>
        /// nRegelkreis is ref, so its current value goes into the native call and whatever the
        /// routine leaves there comes back. For example, a caller holding 0 whose value the native
        /// side sets to 3 sees 3 afterwards. If the native side does not write it, the caller keeps
        /// 0.
        /// </summary>
        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_260_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_260_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
        }

        /// <summary>
        /// Because nFerienkreis is ref rather than out, C# requires the caller's variable to be
        /// definitely assigned before the call. The value it holds is both an input to the native
        /// routine and the place the result lands.
        /// </summary>
        public static void RENVOTIXRangeFerienKreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_260_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_260_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
        }

        /// <summary>
        /// The parameter type is the Reglerabbild from RENVOTIXAnbindung_260, so the compiler rejects an
        /// image of any other version here.
        /// </summary>
        public static void RENVOTIXVersionskonvertierung(ref global::IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            // The conversion, like the other entry points, works in place on the caller's image
            // through the ref parameter. There is no separate converted value returned.
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_260_64.Versionskonvertierung(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_260_32.Versionskonvertierung(ref pstRegler);
            }
        }
    }

    /// <summary>
    /// Same dispatcher as RENVOTIX_260, for the 300 library. It accepts only the Reglerabbild from
    /// RENVOTIXAnbindung_300 and forwards to RENVOTIX_300_64 or RENVOTIX_300_32. No version class shares code with
    /// another, so a change to the dispatch pattern has to be made in each class.
    /// </summary>
    class RENVOTIX_300
    {
        /// <summary>
        /// Separate cache from the other version classes; the same process-bitness rule as in
        /// RENVOTIX_260 applies.
        /// </summary>
        private static bool? bIsWin64 = null;
        /// <summary>
        /// Same lookup-and-cache steps as RENVOTIX_260.IsWin64, but it writes this class's own
        /// field. The first call into RENVOTIX_300 therefore does its own Is64BitProcess read even
        /// if another version class has already done one.
        /// </summary>
        private static bool IsWin64()
        {
            if (bIsWin64.HasValue)
            {
                return Convert.ToBoolean(bIsWin64);
            }

            // A process's bitness is fixed for its lifetime, so the cached value cannot go stale
            // between calls.
            bIsWin64 = Environment.Is64BitProcess;
            return Convert.ToBoolean(bIsWin64);
        }

        /// <summary>
        /// As in RENVOTIX_260, the caller's image is handed over by reference and updated in place.
        /// Only the parameter type and the NativeMethods classes targeted differ from the 260
        /// method.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref global::IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_300_64.ReglerKaltstart(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_300_32.ReglerKaltstart(ref pstRegler);
            }
        }

        /// <summary>
        /// The flag is read through this class's IsWin64, so the 300 methods branch on
        /// RENVOTIX_300's cache and never on another class's.
        /// </summary>
        public static void RENVOTIXAnlageAendern(ref global::IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_300_64.AnlageAendern(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_300_32.AnlageAendern(ref pstRegler);
            }
        }

        /// <summary>
        /// The two integers are copied into the native call in the order received. The caller's
        /// variables are not changed by it.
        /// </summary>
        public static void QCAFBAendern(ref global::IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_300_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_300_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
        }

        /// <summary>
        /// The three int arguments have no distinguishing types, so reordering them here would
        /// compile unnoticed. The sequence must match the native FBParameterAendern.
        /// </summary>
        public static void QCAFBParameterAendern(ref global::IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_300_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_300_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
        }

        /// <summary>
        /// Output, if any, comes back only inside pstRegler, since the method returns void and has
        /// no other ref parameter.
        /// </summary>
        public static void RENVOTIXGetVerriegelungen(ref global::IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_300_64.GetVerriegelungen(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_300_32.GetVerriegelungen(ref pstRegler);
            }
        }

        /// <summary>
        /// nRegelkreis goes in and comes back through the same variable. A value the caller sets
        /// beforehand is visible to the native routine, and any value the routine stores replaces
        /// it.
        /// </summary>
        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_300_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_300_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
        }

        /// <summary>
        /// The caller must assign nFerienkreis before calling, as ref demands. After the call it
        /// holds whatever the selected native routine left there.
        /// </summary>
        public static void RENVOTIXRangeFerienKreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_300_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_300_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
        }

        /// <summary>
        /// Accepts only RENVOTIXAnbindung_300's Reglerabbild, so a 260 image cannot be converted
        /// through this method. The compiler rejects it before any native call.
        /// </summary>
        public static void RENVOTIXVersionskonvertierung(ref global::IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_300_64.Versionskonvertierung(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_300_32.Versionskonvertierung(ref pstRegler);
            }
        }
    }

    /// <summary>
    /// Dispatcher for the 302 library. It takes only the RENVOTIXAnbindung_302 image and forwards
    /// unchanged to RENVOTIX_302_64 or RENVOTIX_302_32, with the same by-reference and no-check contract as
    /// RENVOTIX_260.
    /// </summary>
    class RENVOTIX_302
    {
        /// <summary>
        /// Cache private to RENVOTIX_302. It is null until this class's first call and afterwards
        /// holds the same value for the rest of the process.
        /// </summary>
        private static bool? bIsWin64 = null;
        /// <summary>
        /// First call reads and stores the bitness; later calls return the stored value without
        /// querying again.
        /// </summary>
        private static bool IsWin64()
        {
            if (bIsWin64.HasValue)
            {
                return Convert.ToBoolean(bIsWin64);
            }

            bIsWin64 = Environment.Is64BitProcess;
            return Convert.ToBoolean(bIsWin64);
        }

        /// <summary>
        /// Forwards the 302 image by ref to ReglerKaltstart in RENVOTIX_302_64 or RENVOTIX_302_32,
        /// and changes made there are what the caller sees. No argument check happens before the
        /// call.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref global::IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_302_64.ReglerKaltstart(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_302_32.ReglerKaltstart(ref pstRegler);
            }
        }

        public static void RENVOTIXAnlageAendern(ref global::IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_302_64.AnlageAendern(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_302_32.AnlageAendern(ref pstRegler);
            }
        }

        /// <summary>
        /// Only pstRegler can come back changed. The two ints are passed by value and stay as the
        /// caller had them.
        /// </summary>
        public static void QCAFBAendern(ref global::IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_302_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_302_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
        }

        /// <summary>
        /// Parameter order is forwarded unchanged and all three are int, so a swap would not be
        /// caught by the compiler.
        /// </summary>
        public static void QCAFBParameterAendern(ref global::IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_302_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_302_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
        }

        public static void RENVOTIXGetVerriegelungen(ref global::IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_302_64.GetVerriegelungen(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_302_32.GetVerriegelungen(ref pstRegler);
            }
        }

        /// <summary>
        /// As with the other versions, nRegelkreis is read by the native call and may be
        /// overwritten by it. The caller sees the final value in the same variable.
        /// </summary>
        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_302_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_302_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
        }

        public static void RENVOTIXRangeFerienKreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_302_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_302_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
        }

        /// <summary>
        /// Conversion happens in place on the 302 image. The parameter type rules out images of
        /// other versions at compile time.
        /// </summary>
        public static void RENVOTIXVersionskonvertierung(ref global::IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_302_64.Versionskonvertierung(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_302_32.Versionskonvertierung(ref pstRegler);
            }
        }
    }

    /// <summary>
    /// Dispatcher for the 305 library. It takes only the RENVOTIXAnbindung_305 image and forwards
    /// unchanged to RENVOTIX_305_64 or RENVOTIX_305_32, with the same contract as RENVOTIX_260.
    /// </summary>
    class RENVOTIX_305
    {
        /// <summary>
        /// Separate from every other class's flag, so RENVOTIX_305 makes its own first bitness
        /// read.
        /// </summary>
        private static bool? bIsWin64 = null;
        private static bool IsWin64()
        {
            if (bIsWin64.HasValue)
            {
                return Convert.ToBoolean(bIsWin64);
            }

            bIsWin64 = Environment.Is64BitProcess;
            return Convert.ToBoolean(bIsWin64);
        }

        /// <summary>
        /// The 305 image is passed by ref, so native writes to it reach the caller directly.
        /// Exceptions from the native call are not caught and leave this method unchanged.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref global::IXRIRIO.RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_305_64.ReglerKaltstart(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_305_32.ReglerKaltstart(ref pstRegler);
            }
        }

        public static void RENVOTIXAnlageAendern(ref global::IXRIRIO.RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_305_64.AnlageAendern(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_305_32.AnlageAendern(ref pstRegler);
            }
        }

        /// <summary>
        /// nCOEbene and nFBNummer are value copies, so only the image can carry results back.
        /// </summary>
        public static void QCAFBAendern(ref global::IXRIRIO.RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_305_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_305_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
        }

        /// <summary>
        /// Argument order must match the native FBParameterAendern, since three ints in a row offer
        /// no type check against a swap.
        /// </summary>
        public static void QCAFBParameterAendern(ref global::IXRIRIO.RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_305_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_305_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
        }

        public static void RENVOTIXGetVerriegelungen(ref global::IXRIRIO.RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_305_64.GetVerriegelungen(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_305_32.GetVerriegelungen(ref pstRegler);
            }
        }

        /// <summary>
        /// Because nRegelkreis is ref, one variable serves as both input and result. A caller that
        /// needs the old value after the call has to keep a copy first.
        /// </summary>
        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_305_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_305_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
        }

        public static void RENVOTIXRangeFerienKreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_305_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_305_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
        }

        /// <summary>
        /// Converts the 305 image in place. Nothing is returned, and the caller's variable holds
        /// the converted state afterwards.
        /// </summary>
        public static void RENVOTIXVersionskonvertierung(ref global::IXRIRIO.RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_305_64.Versionskonvertierung(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_305_32.Versionskonvertierung(ref pstRegler);
            }
        }
    }

    /// <summary>
    /// Dispatcher for the 306 library. It takes only the RENVOTIXAnbindung_306 image and forwards
    /// unchanged to RENVOTIX_306_64 or RENVOTIX_306_32, with the same contract as RENVOTIX_260.
    /// </summary>
    class RENVOTIX_306
    {
        /// <summary>
        /// RENVOTIX_306's own flag; it gets its value on the first call into this class.
        /// </summary>
        private static bool? bIsWin64 = null;
        private static bool IsWin64()
        {
            if (bIsWin64.HasValue)
            {
                return Convert.ToBoolean(bIsWin64);
            }

            bIsWin64 = Environment.Is64BitProcess;
            return Convert.ToBoolean(bIsWin64);
        }

        /// <summary>
        /// Same forwarding as the other versions: the 306 image goes by ref into ReglerKaltstart of
        /// the selected bitness.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref global::IXRIRIO.RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_306_64.ReglerKaltstart(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_306_32.ReglerKaltstart(ref pstRegler);
            }
        }

        public static void RENVOTIXAnlageAendern(ref global::IXRIRIO.RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_306_64.AnlageAendern(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_306_32.AnlageAendern(ref pstRegler);
            }
        }

        /// <summary>
        /// The ints are copied and the image is shared, so the native routine can change only
        /// pstRegler as seen by the caller.
        /// </summary>
        public static void QCAFBAendern(ref global::IXRIRIO.RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_306_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_306_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
        }

        public static void QCAFBParameterAendern(ref global::IXRIRIO.RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_306_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_306_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
        }

        public static void RENVOTIXGetVerriegelungen(ref global::IXRIRIO.RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_306_64.GetVerriegelungen(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_306_32.GetVerriegelungen(ref pstRegler);
            }
        }

        /// <summary>
        /// The value in nRegelkreis before the call is passed in. The value after the call is
        /// whatever the selected native routine stored, or the original if it stored nothing.
        /// </summary>
        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_306_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_306_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
        }

        public static void RENVOTIXRangeFerienKreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_306_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_306_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
        }

        /// <summary>
        /// Only a RENVOTIXAnbindung_306 image compiles here, and it is converted in place through
        /// the reference.
        /// </summary>
        public static void RENVOTIXVersionskonvertierung(ref global::IXRIRIO.RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_306_64.Versionskonvertierung(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_306_32.Versionskonvertierung(ref pstRegler);
            }
        }
    }

    /// <summary>
    /// Dispatcher for the 307 library. It takes only the RENVOTIXAnbindung_307 image and forwards
    /// unchanged to RENVOTIX_307_64 or RENVOTIX_307_32, with the same contract as RENVOTIX_260.
    /// </summary>
    class RENVOTIX_307
    {
        /// <summary>
        /// Per-class cache for RENVOTIX_307, independent of the other seven.
        /// </summary>
        private static bool? bIsWin64 = null;
        private static bool IsWin64()
        {
            if (bIsWin64.HasValue)
            {
                return Convert.ToBoolean(bIsWin64);
            }

            bIsWin64 = Environment.Is64BitProcess;
            return Convert.ToBoolean(bIsWin64);
        }

        /// <summary>
        /// Forwards the 307 image by ref; the wrapper neither validates it nor catches what the
        /// native call throws.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref global::IXRIRIO.RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_307_64.ReglerKaltstart(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_307_32.ReglerKaltstart(ref pstRegler);
            }
        }

        public static void RENVOTIXAnlageAendern(ref global::IXRIRIO.RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_307_64.AnlageAendern(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_307_32.AnlageAendern(ref pstRegler);
            }
        }

        public static void QCAFBAendern(ref global::IXRIRIO.RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_307_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_307_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
        }

        /// <summary>
        /// Three ints are forwarded positionally, and a reorder would still compile, so keep their
        /// sequence aligned with the native signature.
        /// </summary>
        public static void QCAFBParameterAendern(ref global::IXRIRIO.RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_307_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_307_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
        }

        public static void RENVOTIXGetVerriegelungen(ref global::IXRIRIO.RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_307_64.GetVerriegelungen(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_307_32.GetVerriegelungen(ref pstRegler);
            }
        }

        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_307_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_307_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
        }

        /// <summary>
        /// nFerienkreis must be assigned before the call. Afterwards it carries the value left by
        /// RangeFerienKreisBestimmen of the chosen bitness.
        /// </summary>
        public static void RENVOTIXRangeFerienKreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_307_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_307_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
        }

        /// <summary>
        /// The conversion result is written back into the caller's 307 image, not returned.
        /// </summary>
        public static void RENVOTIXVersionskonvertierung(ref global::IXRIRIO.RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_307_64.Versionskonvertierung(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_307_32.Versionskonvertierung(ref pstRegler);
            }
        }
    }

    /// <summary>
    /// Dispatcher for the 308 library. It takes only the RENVOTIXAnbindung_308 image and forwards
    /// unchanged to RENVOTIX_308_64 or RENVOTIX_308_32, with the same contract as RENVOTIX_260.
    /// </summary>
    class RENVOTIX_308
    {
        /// <summary>
        /// RENVOTIX_308 keeps its own flag, so its first call repeats the bitness read.
        /// </summary>
        private static bool? bIsWin64 = null;
        private static bool IsWin64()
        {
            if (bIsWin64.HasValue)
            {
                return Convert.ToBoolean(bIsWin64);
            }

            bIsWin64 = Environment.Is64BitProcess;
            return Convert.ToBoolean(bIsWin64);
        }

        /// <summary>
        /// The 308 image is shared with the native call by reference, so its effects are visible to
        /// the caller on return.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref global::IXRIRIO.RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.ReglerKaltstart(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.ReglerKaltstart(ref pstRegler);
            }
        }

        public static void RENVOTIXAnlageAendern(ref global::IXRIRIO.RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.AnlageAendern(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.AnlageAendern(ref pstRegler);
            }
        }

        public static void QCAFBAendern(ref global::IXRIRIO.RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
        }

        /// <summary>
        /// All three ints go by value and in the received order, and none of them can come back
        /// changed.
        /// </summary>
        public static void QCAFBParameterAendern(ref global::IXRIRIO.RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
        }

        public static void RENVOTIXGetVerriegelungen(ref global::IXRIRIO.RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.GetVerriegelungen(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.GetVerriegelungen(ref pstRegler);
            }
        }

        /// <summary>
        /// The ref int is both input and output. For example, passing 1 and having the native side
        /// store 4 leaves the caller's variable at 4.
        /// </summary>
        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
        }

        public static void RENVOTIXRangeFerienKreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
        }

        /// <summary>
        /// In-place conversion of the 308 image. Only this version's Reglerabbild type is accepted.
        /// </summary>
        public static void RENVOTIXVersionskonvertierung(ref global::IXRIRIO.RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_308_64.Versionskonvertierung(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_308_32.Versionskonvertierung(ref pstRegler);
            }
        }
    }

    /// <summary>
    /// Dispatcher for the 309 library. It takes only the RENVOTIXAnbindung_309 image and forwards
    /// unchanged to RENVOTIX_309_64 or RENVOTIX_309_32, with the same contract as RENVOTIX_260.
    /// </summary>
    class RENVOTIX_309
    {
        /// <summary>
        /// Own cache for RENVOTIX_309, set on its first call and unchanged afterwards.
        /// </summary>
        private static bool? bIsWin64 = null;
        private static bool IsWin64()
        {
            if (bIsWin64.HasValue)
            {
                return Convert.ToBoolean(bIsWin64);
            }

            bIsWin64 = Environment.Is64BitProcess;
            return Convert.ToBoolean(bIsWin64);
        }

        /// <summary>
        /// Forwards the 309 image by ref to the ReglerKaltstart of the selected bitness. Any
        /// exception from it propagates to the caller.
        /// </summary>
        public static void RENVOTIXReglerKaltstart(ref global::IXRIRIO.RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_309_64.ReglerKaltstart(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_309_32.ReglerKaltstart(ref pstRegler);
            }
        }

        public static void RENVOTIXAnlageAendern(ref global::IXRIRIO.RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_309_64.AnlageAendern(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_309_32.AnlageAendern(ref pstRegler);
            }
        }

        public static void QCAFBAendern(ref global::IXRIRIO.RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_309_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_309_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
            }
        }

        /// <summary>
        /// Positional forwarding of three ints; a swap here would compile but pass different
        /// numbers to the native routine.
        /// </summary>
        public static void QCAFBParameterAendern(ref global::IXRIRIO.RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_309_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
            else
            {
                NativeMethods.RENVOTIX_309_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
            }
        }

        public static void RENVOTIXGetVerriegelungen(ref global::IXRIRIO.RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_309_64.GetVerriegelungen(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_309_32.GetVerriegelungen(ref pstRegler);
            }
        }

        public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_309_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_309_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
            }
        }

        /// <summary>
        /// nFerienkreis must be assigned by the caller. Its value after the call is whatever the
        /// native routine left in it.
        /// </summary>
        public static void RENVOTIXRangeFerienKreisBestimmen(ref global::IXRIRIO.RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_309_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
            else
            {
                NativeMethods.RENVOTIX_309_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
            }
        }

        /// <summary>
        /// Converts the 309 image in place through the reference, with no value returned.
        /// </summary>
        public static void RENVOTIXVersionskonvertierung(ref global::IXRIRIO.RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler)
        {
            if (IsWin64())
            {
                NativeMethods.RENVOTIX_309_64.Versionskonvertierung(ref pstRegler);
            }
            else
            {
                NativeMethods.RENVOTIX_309_32.Versionskonvertierung(ref pstRegler);
            }
        }
    }
}
