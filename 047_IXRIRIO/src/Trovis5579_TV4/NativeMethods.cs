/*
 * Declares managed entry points into native controller libraries. There is one nested class for
 * each library version from 200 to 260 in steps of ten and for each process bitness, and every
 * class binds the same eight exports to its own DLL file. The caller fills a Reglerabbild of the
 * matching version and passes it by reference. No call returns a value, so results are read back
 * from that same image, or, for the two Range calls, also from a ref integer. Nothing in the file
 * picks a class: the caller has to choose the one that matches both the image version and whether
 * the process runs as 32-bit or 64-bit. No managed state is kept between calls.
 */
using System;

namespace IXRIRIO.Trovis5579_TV4
{
    /// <summary>
    /// Holds only nested classes and no members of its own. Because it is internal, every nested
    /// class is limited to this assembly, so the classes declared public are no more reachable from
    /// outside than the internal ones.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Binds the x86 build of the version 220 library, so its methods work only in a 32-bit
        /// process. From a 64-bit process, the first call throws BadImageFormatException because
        /// the x86 file cannot be loaded there. Every declaration sets CharSet.Unicode, but no
        /// parameter is a string or char, so that setting has no string to marshal.
        /// </summary>
        public class RENVOTIX_220_32
        {
            /// <summary>
            /// Cdecl means the caller removes the arguments from the stack after the call on x86.
            /// If this setting does not match how the library was built, the stack is unbalanced on
            /// every call. Regler is passed by reference: the library receives its address, and
            /// whatever it writes there is visible through the caller's variable once the call
            /// returns. The call returns nothing, so the outcome of the cold start can only be read
            /// from Regler afterwards. The parameter type comes from IXRIRIO.RENVOTIXAnbindung_220 and
            /// so matches the _220 library. Because of this, the compiler rejects a Reglerabbild of
            /// any other version here. That must stay so, because the library reads the memory with
            /// the layout it was built for.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Unlike ReglerKaltstart, this parameter has no MarshalAs attribute and relies on the
            /// default marshaling of the image type. If the image holds non-blittable fields, the
            /// marshaler copies it into a native buffer before the call and back afterwards. In
            /// that case the library's changes reach the caller's variable only once the call has
            /// returned, and a large image is copied twice on every call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// nCOEbene and nFBNummer are passed by value as 32-bit integers, so the library works
            /// on copies and cannot change the caller's variables. The managed side checks no
            /// range: any Int32, including zero or a negative number, reaches the library
            /// unchanged, and only the library decides which values it accepts. The image is passed
            /// by reference, so whatever the library updates is read from it afterwards.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// The three integers are matched to the library's parameters purely by position.
            /// Because all of them are Int32, a swap still compiles. For example,
            /// FBParameterAendern(ref r, nFBNummer, nCOEbene, p) hands the number meant as
            /// nFBNummer to the library as nCOEbene. The compiler cannot catch this, so the order
            /// at each call site has to be checked by eye.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// Despite the Get prefix, the call returns void, and the image is its only argument,
            /// so whatever it determines can reach the caller only through that image. Read the
            /// variable after the call, not before. Passing a copy and then reading the original
            /// would show none of the results.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// nRegelkreise is passed by reference, so C# requires the variable to be assigned
            /// before the call even if the library only writes to it. The library can read the
            /// value placed there and can overwrite it. After the call, the variable holds whatever
            /// the library left there; apart from the image, this is the only way a result comes
            /// back.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Has exactly the same parameter list as RangeVorrangRegelkreisBestimmen, so calling
            /// one in place of the other compiles without warning, and only the EntryPoint string
            /// decides which native function runs. The Int32 stays four bytes wide on both x86 and
            /// x64, so in either build the native side has to take a pointer to a 32-bit integer.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Takes only the version 220 image, the same type as every other call in this class.
            /// Whatever the conversion changes is therefore read from that same variable
            /// afterwards. No image of another version can be handed in directly.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The x64 counterpart of RENVOTIX_220_32. Its export names, parameters and Reglerabbild type
        /// are the same; only the file name differs. On x64 there is a single calling convention
        /// and the Cdecl setting has no effect, which is why the attributes are carried over
        /// unchanged. A 32-bit process calling this class gets BadImageFormatException on the first
        /// call.
        /// </summary>
        public class RENVOTIX_220_64
        {
            /// <summary>
            /// Binds the same export as in RENVOTIX_220_32, but resolved in the x64 file. The first
            /// call of any method in this class loads .\TV4_RENVOTIX_5579S_x64_220.dll; the doubled
            /// backslash in the literal is one backslash. If no file is found under that relative
            /// name, that call throws DllNotFoundException and no native code runs.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Each export is resolved by its EntryPoint name on its own first call, independently
            /// of the other methods. If the x64 file lacks this export, only calls to this method
            /// throw EntryPointNotFoundException, and the rest of the class keeps working.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// The same managed image type is marshaled for x86 and for x64, so any pointer-sized
            /// field in it has a different size in the two builds. The x64 library must have been
            /// built for the 64-bit layout of that type.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// nCOEbene and nFBNummer come first and in the same order as in FBAendern. Keeping
            /// that order in both methods matters, because the compiler cannot tell one Int32
            /// argument from another.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// The library writes through the address of the caller's variable, and that variable
            /// is updated in place, so it must be the one read afterwards. An ordinary property
            /// cannot be passed by ref at all; a local or a field can.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// A constant cannot be passed here, because ref needs a variable. A typical sequence
            /// is int n = 0; RangeVorrangRegelkreisBestimmen(ref image, ref n); followed by reading
            /// n. At that point n holds whatever the library wrote, or still 0 if it wrote nothing.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Shares its signature with RangeVorrangRegelkreisBestimmen. If one ref variable is
            /// used for both calls, the second call may overwrite the first call's value unless
            /// that value was saved in between.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Of the eight methods in each class, only this one and ReglerKaltstart mark the image
            /// with MarshalAs(UnmanagedType.Struct); the other six rely on the default for the same
            /// type. Whether the attribute changes anything therefore depends on how Reglerabbild
            /// itself is declared.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_220.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Binds the x86 library for version 210 and takes its Reglerabbild from
        /// IXRIRIO.RENVOTIXAnbindung_210. Each version's library has its own file name, so several
        /// versions can be loaded into one process at the same time. Their identically named
        /// exports do not clash, because each declaration is bound to its own file. An image of
        /// another version cannot be passed here, because the parameter type differs.
        /// </summary>
        public class RENVOTIX_210_32
        {
            /// <summary>
            /// Every later call on this image has to go through RENVOTIX_210_32 or RENVOTIX_210_64,
            /// because only these two classes accept the version 210 type. The process bitness
            /// decides which of the two to use; the image does not.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Results are not returned but read from the image variable after the call. Code that
            /// still needs the state from before the change has to save it first.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Both integers are marshaled as plain 32-bit values with no conversion, so a C# int
            /// maps one to one. Passing 3 and 7 gives the library exactly 3 as nCOEbene and 7 as
            /// nFBNummer.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// Extends FBAendern by nFBParameterNummer as the last argument. The first three
            /// arguments have the same types and order, so FBAendern(ref r, a, b) and
            /// FBParameterAendern(ref r, a, b, c) pass a and b in the same places.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// Needs no argument besides the image, so the only input the caller can supply is the
            /// image's current content. Call it once the image holds the state that should be
            /// evaluated.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The result variable is a 32-bit int in all fourteen classes, whatever the version or
            /// bitness, so one int variable works with the Range calls of every class.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Takes the image before the integer, in the same order as
            /// RangeVorrangRegelkreisBestimmen. The native function has to expect the image address
            /// first and the integer address second.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Bound to the version 210 file. The EntryPoint strings are the same in all fourteen
            /// classes and only the file differs, so the method of the same name in another class
            /// runs that library's own export.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The x64 counterpart of RENVOTIX_210_32, taking the same IXRIRIO.RENVOTIXAnbindung_210
        /// Reglerabbild. It can only be loaded into a 64-bit process. In a 32-bit process, the
        /// first call throws BadImageFormatException instead.
        /// </summary>
        internal class RENVOTIX_210_64
        {
            /// <summary>
            /// Binds TV4_RENVOTIX_5579S_x64_210.dll. Only this file name, not the image type,
            /// separates this class from RENVOTIX_210_32, so choosing the wrong one compiles and
            /// fails only at run time.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Nothing in the class checks bitness ahead of time, so a 32-bit process fails on this
            /// call just as on any other method here. That check has to happen before the first
            /// call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Integer arguments stay 32 bits wide in the x64 build and are not widened to 64 bits,
            /// so the native signature has to declare them as 32-bit types in this build too.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// For FBParameterAendern(ref r, 2, 5, 11), the library receives the image address,
            /// nCOEbene 2, nFBNummer 5 and nFBParameterNummer 11. The integers are copies, so of
            /// all the arguments only the image can carry changes back.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// Uses the same EntryPoint as the x86 class, but it is resolved in the x64 file. If
            /// the export is not found there, the first call of this method throws
            /// EntryPointNotFoundException.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// In x64, the ref integer becomes a 64-bit address of a 32-bit value: the address
            /// width changes with bitness, but the value width does not.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// The Int32 is blittable, so it is pinned for the call and its address is handed over
            /// directly rather than copied. Only the image may go through a copy in and out, and
            /// only if it holds non-blittable data.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Every class declares the same eight exports in the same order. The x86 and x64
            /// classes of one version can therefore be compared line by line when either of them
            /// changes.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_210.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Binds the x86 library for version 200, with the Reglerabbild from
        /// IXRIRIO.RENVOTIXAnbindung_200. It is usable only in a 32-bit process, and the library is
        /// loaded on its first call.
        /// </summary>
        internal class RENVOTIX_200_32
        {
            /// <summary>
            /// Marshals a version 200 image. The call itself reports nothing, so checking its
            /// success means looking at that image afterwards.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// The declaration has no body, so no managed code runs between the caller and the
            /// library. Any precondition on the image has to be met by the caller, because none is
            /// checked here.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// The integer arguments are positional. Naming them at the call site, as in
            /// FBAendern(ref r, nCOEbene: 1, nFBNummer: 4), lets the compiler catch a swap that
            /// positional Int32 arguments would hide.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// The parameter names are the same in every class, so named arguments written for one
            /// version compile unchanged against the others, as long as the image type matches.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// Works only on the version 200 image, and its results come back in the layout of that
            /// version's type, so they are read through IXRIRIO.RENVOTIXAnbindung_200 and not
            /// through another version's type.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// An unassigned variable cannot be passed here, because the parameter is ref and not
            /// out. Declare it and assign it first, for example to 0, and read it after the call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Both Range exports take the same image by ref. When they are called one after the
            /// other on one image, the second call receives whatever the first left in it.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Binds version 200's own conversion export. Each class binds one file and one image
            /// type, so this image cannot reach the conversion export of any other version.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The x64 counterpart of RENVOTIX_200_32. It uses the same version 200 Reglerabbild and is
        /// usable only in a 64-bit process.
        /// </summary>
        internal class RENVOTIX_200_64
        {
            /// <summary>
            /// The x64 cold start for version 200. The same version 200 image type works here and
            /// in RENVOTIX_200_32, so one image type serves both bitnesses of this version.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Loads TV4_RENVOTIX_5579S_x64_200.dll on first use if no earlier call of this class
            /// has done so. These declarations never unload the file, so it stays loaded after
            /// that.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// The library receives copies of the two integers, so the caller's variables stay as
            /// they were and can be reused for the next call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// The image comes first here, as in all eight exports, and the integers follow in the
            /// order the native side expects them.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// The native code runs on the calling thread, and the call blocks until the library
            /// returns. Nothing on the managed side sets a timeout.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The address of nRegelkreise is valid only during the call, so the library must not
            /// keep it after returning. The variable may go out of scope or, as a field of a heap
            /// object, may be moved once the pin is released.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Has the same signature and rules as RangeVorrangRegelkreisBestimmen in this class;
            /// only the EntryPoint string differs.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// As with every method here, the image must be passed as a variable. An array element
            /// can be passed by ref, but an ordinary property or a List&lt;T&gt; indexer cannot.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_200.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Binds the x86 library for version 240, with the Reglerabbild from
        /// IXRIRIO.RENVOTIXAnbindung_240. Every call returns nothing, so results are read from the
        /// Reglerabbild or from the ref integer afterwards.
        /// </summary>
        internal class RENVOTIX_240_32
        {
            /// <summary>
            /// If the marshaler copies the image into a temporary buffer, that buffer is freed
            /// after the call. The library must therefore finish with the memory during the call
            /// and must not keep the pointer.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Blocks the calling thread for the whole native call, so calling it from a UI thread
            /// stalls that thread until the library returns.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// With Cdecl on x86, the caller pushes the arguments right to left: nFBNummer first,
            /// then nCOEbene, then the image address. The order on the stack is therefore the
            /// reverse of the written order.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// In this x86 build, sixteen bytes of arguments go onto the stack: four for the image
            /// address and four for each of the three integers. The caller removes them after the
            /// call returns.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// Only four bytes of arguments are passed on x86, namely the image address. The image
            /// content is never pushed, however large the image is.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// Eight bytes of arguments on x86: the image address and the address of nRegelkreise,
            /// both of them 32-bit pointers in this build.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Has the same eight-byte argument list as RangeVorrangRegelkreisBestimmen; the two
            /// calls differ only in the export that EntryPoint names.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Like ReglerKaltstart, it marks the image with MarshalAs(UnmanagedType.Struct). The
            /// attribute affects only how the image is marshaled; the image is still passed by
            /// reference.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The x64 counterpart of RENVOTIX_240_32. It has the same exports and the same version 240
        /// Reglerabbild, and it is loadable only in a 64-bit process.
        /// </summary>
        internal class RENVOTIX_240_64
        {
            /// <summary>
            /// The cold start in the x64 version 240 file. On x64 the image address is eight bytes
            /// wide, but the managed call site is identical to the x86 one.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Not resolved until called. A missing export shows up as EntryPointNotFoundException
            /// on the first call of this method, even if ReglerKaltstart in the same class has
            /// already run.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// With three arguments, the image address and both integers all travel in registers
            /// under the Windows x64 convention.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// Exactly four arguments, which on Windows x64 fill the four integer argument
            /// registers.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// Whatever the library changes in the image during this call is visible in the
            /// caller's variable once it returns. Nothing here shows which fields were changed.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// For example, int n = 5 is passed here as an address. If the library writes 3 there,
            /// n is 3 after the call; if it writes nothing, n is still 5.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Takes the image by ref as well as the integer, so the library can change the image
            /// too. Callers cannot assume the image is unchanged afterwards.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Resolved in the x64 version 240 file. The x86 file's export of the same name is a
            /// separate function, and a 64-bit process cannot reach it.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_240.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Binds the x86 library for version 230, with the Reglerabbild from
        /// IXRIRIO.RENVOTIXAnbindung_230. Only a Reglerabbild of that version compiles as an argument
        /// here.
        /// </summary>
        internal class RENVOTIX_230_32
        {
            /// <summary>
            /// The first call of this class loads TV4_RENVOTIX_5579S_x86_230.dll. If no file is
            /// found under that relative name, the call fails with DllNotFoundException.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// The library sees the image only through a pointer, so anything it writes beyond the
            /// size of the managed type lands outside the variable. The managed layout and the
            /// library's version 230 layout therefore have to match in size.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// On the x86 stack, both integers go as four-byte values after the four-byte image
            /// address, twelve bytes in all, and the caller removes them after the call returns.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// Adds nFBParameterNummer as the last argument. Because x86 pushes in reverse of the
            /// written order, the caller pushes it first.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// Blocks the calling thread while the native code runs. Nothing in this declaration
            /// limits how long that takes.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// Passes two addresses, so the library can read and change both the image and
            /// nRegelkreise, and the caller sees both changes after the call returns.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Shares the parameter list of RangeVorrangRegelkreisBestimmen. When both run on one
            /// image, the order of the two calls decides which changes each of them sees.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// The version 230 conversion export, reachable only with a version 230 image like
            /// every other method of this class.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The x64 counterpart of RENVOTIX_230_32. It uses the same version 230 Reglerabbild and is
        /// usable only in a 64-bit process.
        /// </summary>
        internal class RENVOTIX_230_64
        {
            /// <summary>
            /// The x64 cold start for version 230. The class is internal, so only code in this
            /// assembly can call it.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Uses the same version 230 image type as RENVOTIX_230_32, so code can choose between
            /// the two classes at run time without converting the image.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// The two Int32 values stay 32-bit on x64. The native side has to declare them as
            /// 32-bit too, or it reads more bits than the caller set.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// Named arguments work here as in the x86 class, because nCOEbene, nFBNummer and
            /// nFBParameterNummer are the parameter names in all fourteen classes.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// The only argument goes in the first integer register under Windows x64. The image
            /// content stays where it is, and only its address is passed.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// Also passed in registers on x64: first the image address, then the address of
            /// nRegelkreise.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Works like the call above, but bound to RangeFerienKreisBestimmen in the x64 version
            /// 230 file.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Resolved on first call like the other methods. If the file loaded but lacks this
            /// export, only this method fails with EntryPointNotFoundException.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_230.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Binds the x86 library for version 250, with the Reglerabbild from
        /// IXRIRIO.RENVOTIXAnbindung_250. It is usable only in a 32-bit process.
        /// </summary>
        internal class RENVOTIX_250_32
        {
            /// <summary>
            /// Takes the image type from IXRIRIO.RENVOTIXAnbindung_250, so a variable of the
            /// version 240 type does not compile here. A caller working with version 240 needs a
            /// version 250 image variable to call this.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Returns void like every method here, so the caller learns the outcome only from the
            /// image. A field read right after the call shows the library's value, not the one set
            /// before it.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// With nCOEbene 0 and nFBNummer 0, the library receives two zeros. The managed side
            /// applies no default and no substitution for zero or negative numbers.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// Of the four positional arguments, only the image can carry data back to the caller;
            /// the three integers are inputs only.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// The image is the whole interface of this call: the library reads it, and possibly
            /// writes it, through a single pointer.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The two Range exports are the only ones with a second ref argument. Whatever the
            /// library stores in nRegelkreise is visible in the caller's variable after the call
            /// returns.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Follows the same rules as the call above and differs only in EntryPoint, so mixing
            /// up the two causes no compile error.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Marks the image with MarshalAs(UnmanagedType.Struct) as ReglerKaltstart does, while
            /// the other six methods of the class pass the same type without the attribute.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The x64 counterpart of RENVOTIX_250_32. It has the same exports and the version 250
        /// Reglerabbild, and it is loadable only in a 64-bit process.
        /// </summary>
        internal class RENVOTIX_250_64
        {
            /// <summary>
            /// The x64 cold start for version 250, bound to TV4_RENVOTIX_5579S_x64_250.dll.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Takes the same image type as RENVOTIX_250_32, so the choice between the two classes
            /// rests on the process bitness alone.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// After the image come the two integers by value, in a fixed order; nothing on the
            /// managed side checks them.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// With four arguments, this is the export with the most parameters in the file. On
            /// Windows x64 all four are passed in registers.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// The library updates the image through its address, so callers read the result from
            /// the same variable afterwards.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// nRegelkreise must be assigned before the call, and its final value is whatever the
            /// library left there.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Mirrors RangeVorrangRegelkreisBestimmen with a different EntryPoint.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Performs no managed conversion of its own: it passes the version 250 image to the
            /// x64 library's export and returns once the library does.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_250.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Binds the x86 library for version 260, with the Reglerabbild from
        /// IXRIRIO.RENVOTIXAnbindung_260. The library file is loaded on the first call, not when the
        /// class is first touched.
        /// </summary>
        internal class RENVOTIX_260_32
        {
            /// <summary>
            /// The x86 cold start for version 260, the highest version number bound in this file.
            /// Its image type comes from IXRIRIO.RENVOTIXAnbindung_260.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Passes the version 260 image by reference, so after the call returns the caller's
            /// variable reflects the library's changes.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// On x86, nCOEbene and nFBNummer are pushed as four-byte values after the image
            /// address.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// Sixteen bytes of arguments on x86, which the caller removes after the call returns,
            /// as Cdecl requires.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// Has no argument besides the image, so the image is the only place this call can
            /// leave a result for the caller.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The ref integer is pinned and passed by address, so the library writes directly into
            /// the caller's variable without a copy step.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Has the same shape as the call above; only the EntryPoint string selects the native
            /// function.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// The last x86 binding in the file; the x64 class of version 260 below declares the
            /// same eight exports.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x86_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The x64 counterpart of RENVOTIX_260_32. It uses the same version 260 Reglerabbild and is
        /// usable only in a 64-bit process.
        /// </summary>
        internal class RENVOTIX_260_64
        {
            /// <summary>
            /// The x64 cold start for version 260, bound to TV4_RENVOTIX_5579S_x64_260.dll.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ReglerKaltstart")]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Passes the version 260 image by reference, and the caller reads the result from it
            /// after the call returns.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "AnlageAendern")]
            public static extern void AnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Both integers are passed by value, so the library cannot change the caller's
            /// variables.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBAendern")]
            public static extern void FBAendern(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer);

            /// <summary>
            /// All four arguments go in registers under the Windows x64 convention, in the order of
            /// the declaration.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "FBParameterAendern")]
            public static extern void FBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, System.Int32 nCOEbene, System.Int32 nFBNummer, System.Int32 nFBParameterNummer);

            /// <summary>
            /// The image is the only argument, so it is also the only place a result can come back.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GetVerriegelungen")]
            public static extern void GetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The library can read and write nRegelkreise through its address, and the caller sees
            /// the final value after return.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeVorrangRegelkreisBestimmen")]
            public static extern void RangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// Works like the call above, but bound to RangeFerienKreisBestimmen.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RangeFerienKreisBestimmen")]
            public static extern void RangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref System.Int32 nRegelkreise);

            /// <summary>
            /// The last binding in the file: the version 260 x64 conversion export, taking the same
            /// image type as the rest of this class.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(".\\TV4_RENVOTIX_5579S_x64_260.dll",
                       CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "Versionskonvertierung")]
            public static extern void Versionskonvertierung(
                [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);
        }
    }
}
