/*
 * Declares platform-invoke entry points into six native files, one for each pairing of generation
 * 250, 260 or 300 with x86 or x64. Each nested class repeats the same eight void, cdecl functions.
 * Each function passes that generation's Reglerabbild by reference, so the native code reads and
 * rewrites the caller's image in place, and two functions also fill a ref int. The classes share
 * method names but bind to different files, and each generation has its own image type, so the
 * caller has to pick a class by both process bitness and image generation. No file is loaded until
 * one of its methods is first called.
 */
using System.Runtime.InteropServices;

using IXRIRIO.RENVOTIXAnbindung_250;
using IXRIRIO.RENVOTIXAnbindung_260;
using IXRIRIO.RENVOTIXAnbindung_300;

namespace IXRIRIO.Trovis5578_2_TV4
{
    /// <summary>
    /// Holds no fields or state and only groups the six import classes. Because it and they are
    /// internal, only code in this assembly can reach the native files. None of the methods checks
    /// its arguments before they cross into native code.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Binds the generation 250 image type to the x86 file. The file is loaded lazily on the
        /// first call to any method here. A missing file therefore surfaces as DllNotFoundException
        /// at that call, and a call from a 64-bit process fails at that point with
        /// BadImageFormatException.
        /// </summary>
        internal class RENVOTIX_250_32
        {
            #region import methods

            /// <summary>
            /// Has no return value, so every effect reaches the caller only through the image
            /// passed by ref. The marshaler hands the image over as a pointer, and any native
            /// changes are in the caller's variable after return. The explicit
            /// MarshalAs(UnmanagedType.Struct) appears only here and on Versionskonvertierung; the
            /// other imports pass the same type by ref without it.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Takes only the image, like ReglerKaltstart. Failures inside the native code are not
            /// turned into a return code here, so the caller can judge the outcome only from the
            /// image's contents.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// The two int arguments are passed by value as 32-bit integers on both x86 and x64,
            /// since a C# int is always 32 bits. The runtime does not range-check them, so negative
            /// or out-of-range numbers reach the native code unchanged.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// Arguments are matched only by position. The native side sees the image pointer
            /// first, then nCOEbene, nFBNummer and nFBParameterNummer in that order, so reordering
            /// these parameters here would still compile but would hand the numbers to the wrong
            /// native arguments.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene,
                int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// Returns nothing, so whatever it produces has to be read back from the image after
            /// the call.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The ref int is passed as a pointer to a 32-bit integer. C# requires the caller to
            /// initialize the variable, so the native code can read the value stored before the
            /// call, and any value it writes is in the variable after return. For example, a
            /// variable set to 0 is still 0 afterwards only if the native code leaves it alone.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            /// <summary>
            /// Has the same shape as RangeVorrangRegelkreisBestimmen but is a separate entry point
            /// in the same file. If one count variable is reused for both calls, the second call
            /// starts with whatever the first call left in it.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            /// <summary>
            /// Has the same signature as ReglerKaltstart, including the MarshalAs attribute. The
            /// declaration offers no second image or return value, so any result has to come back
            /// in the image passed in.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            #endregion
        }


        /// <summary>
        /// Passes the same image type as RENVOTIX_250_32 to the x64 file, so that type's marshaled
        /// layout has to fit both native builds. Pointer-sized or packing-dependent fields are
        /// where the two would differ.
        /// </summary>
        internal class RENVOTIX_250_64
        {
            #region import methods

            /// <summary>
            /// On x64 the CallingConvention.Cdecl setting has no effect, since x64 Windows uses a
            /// single calling convention. Only in the x86 classes does cdecl versus stdcall decide
            /// who cleans up the stack, and there a mismatch would corrupt it.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// The file path differs from RENVOTIX_250_32 only in x64 versus x86, so the two
            /// classes load separate modules. A process can load only the one that matches its own
            /// bitness.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// With SetLastError = false the runtime does not capture the thread's last error after
            /// this call, so Marshal.GetLastWin32Error afterwards does not describe it.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene,
                int nFBNummer, int nFBParameterNummer);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// Writes through the ref int exactly as the x86 version does. A C# int stays 32 bits
            /// on x64, so the pointer refers to a 4-byte value in both builds.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            /// <summary>
            /// Once any of these calls has loaded this file, the runtime keeps it loaded. Later
            /// calls to any method of RENVOTIX_250_64 reuse the same module and any state it keeps
            /// between calls.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_250.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            #endregion
        }

        /// <summary>
        /// Generation 260, x86 file. The image type comes from RENVOTIXAnbindung_260 and cannot be
        /// swapped with the 250 or 300 type.
        /// </summary>
        internal class RENVOTIX_260_32
        {
            #region import methods

            /// <summary>
            /// The compiler checks only the image type's identity. Nothing in these declarations
            /// checks that the type's marshaled size and field order match what the x86 260 file
            /// reads. A mismatch shows up as wrong or overwritten fields, not as an error.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Differs from the 250 version only in the image type; the two int arguments are
            /// passed the same way.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene,
                int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// Because CharSet is Unicode, ExactSpelling = false lets the runtime also try a
            /// W-suffixed name when it looks up the entry point. No argument is a string, so the
            /// charset affects only that lookup and not these parameters.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            #endregion
        }


        /// <summary>
        /// Generation 260, x64 file. It shares its image type with RENVOTIX_260_32, so the layout rule
        /// noted for RENVOTIX_250_64 applies here too.
        /// </summary>
        internal class RENVOTIX_260_64
        {
            #region import methods

            /// <summary>
            /// The x64 counterpart of RENVOTIX_260_32.ReglerKaltstart. The MarshalAs attribute and
            /// ref passing are identical, so only the loaded file changes between the two.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// On x64 the first four integer or pointer arguments travel in registers. On x86 all
            /// four are pushed on the stack and, under cdecl, removed by the caller after return.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene,
                int nFBNummer, int nFBParameterNummer);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            /// <summary>
            /// Each of the eight 260 imports for x64 resolves its entry point by name in this file
            /// at its own first call. A missing export therefore fails with
            /// EntryPointNotFoundException only when that method is first used.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_260.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            #endregion
        }

        /// <summary>
        /// Generation 300, x86 file. The image type comes from RENVOTIXAnbindung_300.
        /// </summary>
        internal class RENVOTIX_300_32
        {
            #region import methods

            /// <summary>
            /// In a 32-bit process, this x86 file is the only generation 300 file these
            /// declarations can load.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// The four-argument shape is the same in all six classes; only the image type and the
            /// file differ.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene,
                int nFBNummer, int nFBParameterNummer);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// An int is blittable, so the marshaler passes a pointer to the caller's variable
            /// directly, and the native write lands in that variable.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x86_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);

            #endregion
        }


        /// <summary>
        /// Generation 300, x64 file. It shares its image type with RENVOTIX_300_32, and the calls in
        /// each class load only their own file.
        /// </summary>
        internal class RENVOTIX_300_64
        {
            #region import methods

            /// <summary>
            /// A 64-bit process reaches generation 300 only through this class, because it cannot
            /// load the x86 class's file.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene,
                int nFBNummer, int nFBParameterNummer);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// Follows the same ref int contract as the other five classes: the caller's value goes
            /// in, and whatever the native code writes comes out.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            /// <summary>
            /// Like all 48 declarations here, this import uses cdecl and Unicode name lookup, does
            /// not capture the last error, and passes the image by ref.
            /// </summary>
            [DllImport(".\\TV4_RENVOTIX_5578-2G_x64_300.dll", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);

            #endregion
        }
    }
}
