/*
 * Declares the managed entry points into a family of native DLLs. There is one file per version
 * number (210 through 250) and per bitness (x86 or x64), and each of ten nested classes binds
 * exactly one of those files. Every class declares the same eight void functions. Each function
 * takes a version-specific Reglerabbild by reference, and some also take int arguments or an int
 * by reference. Results come back only through those ref parameters, so callers read the outcome
 * from their own variables after the call. Calling code must pick the class whose image type
 * matches its version and whose bitness matches the running process.
 */
using System.Runtime.InteropServices;
using IXRIRIO.RENVOTIXAnbindung_210;
using IXRIRIO.RENVOTIXAnbindung_220;
using IXRIRIO.RENVOTIXAnbindung_230;
using IXRIRIO.RENVOTIXAnbindung_240;
using IXRIRIO.RENVOTIXAnbindung_250;


namespace IXRIRIO.Trovis5573_3_TV4
{
    /// <summary>
    /// Holds only nested classes and no state of its own, and as a static class it cannot be
    /// instantiated. Each DllImport names its file with a constant string, so the nested class a
    /// call goes through decides which DLL it reaches. Methods with the same name in different
    /// nested classes are unrelated bindings to different files.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The entry points for firmware version 210, bound to the x86 DLL. Their parameters use
        /// the Reglerabbild type from RENVOTIXAnbindung_210, so the compiler rejects an image of another
        /// version here.
        /// </summary>
        internal class RENVOTIX_210_32
        {
            /// <summary>
            /// No DLL is opened when this class is first referenced: the runtime loads the file on
            /// the first call to one of its methods. A missing file raises DllNotFoundException and
            /// a missing export raises EntryPointNotFoundException. An x86 file in a 64-bit process
            /// raises BadImageFormatException. Each of these surfaces at the call site, not at
            /// startup. No EntryPoint is given, so the export name is derived from the method name.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// The image is passed by reference, so the native side receives a pointer to it. A ref
            /// parameter is marshalled both in and out, so whatever the native code writes into the
            /// image is in the caller's variable after return. Unlike ReglerKaltstart and
            /// Versionskonvertierung, this parameter has no MarshalAs attribute and uses the
            /// default marshalling for its type.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// The two ints travel by value as 32-bit integers after the image pointer, in
            /// declaration order. With Cdecl on x86, the caller removes them from the stack after
            /// return. The function returns void, so any outcome has to be read from the image
            /// afterwards.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Same shape as FBAendern, with nFBParameterNummer as a third int in last position.
            /// Swapping the int parameters here would still compile and marshal. The native
            /// function would then read each value from the wrong slot, so the order must match the
            /// native prototype exactly.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Takes only the image, so anything this call produces must be read from the image
            /// fields after return. SetLastError is not set on any of these declarations, so
            /// Marshal.GetLastWin32Error tells nothing about these calls.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// nRegelkreise is a ref int: the native function sees the caller's current value and
            /// may overwrite it. For example, a caller that sets it to 0 reads back the value the
            /// native side stored, or still 0 if it stored nothing. C# requires the variable to be
            /// definitely assigned before it is passed by ref.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Same parameter list as RangeVorrangRegelkreisBestimmen. The compiler cannot tell a
            /// call to one of them from a call meant for the other, so the method name is the only
            /// guard.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Like ReglerKaltstart, this binding states UnmanagedType.Struct explicitly for the
            /// image. No string parameter appears in these signatures, so CharSet.Unicode has no
            /// argument to convert here.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The 64-bit counterpart of RENVOTIX_210_32, with identical signatures. The int parameters stay
        /// 32-bit in both builds.
        /// </summary>
        internal class RENVOTIX_210_64		
        {
            /// <summary>
            /// The same Cdecl setting as in the x86 class is given here. On x64 there is a single
            /// calling convention and the runtime ignores this setting, so the declaration behaves
            /// the same either way.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// On x64 the pointer passed for the ref image is 8 bytes wide instead of 4. The
            /// marshalled layout of Reglerabbild is set by its own declaration, and the x64 file
            /// has to agree with that layout.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// Loading this x64 file in a 32-bit process fails with BadImageFormatException on the
            /// first call. A 32-bit process therefore has to go through RENVOTIX_210_32 instead.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_210.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The 32-bit bindings for version 220. They accept only the RENVOTIXAnbindung_220 image type,
        /// so an image of another version cannot be passed by mistake.
        /// </summary>
        internal class RENVOTIX_220_32 
        {
            /// <summary>
            /// These bindings match RENVOTIX_210_32 one to one; only the file name and the
            /// namespace of the image type change. Adding a version means changing both of these
            /// together in all eight declarations of each new class.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// The int argument is passed by reference for use in both directions. A local, a field
            /// or an array element can be passed, since C# allows ref to any assignable variable. A
            /// property cannot be passed and has to be copied into a local first.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The 64-bit bindings for version 220, with the same signatures as RENVOTIX_220_32.
        /// </summary>
        internal class RENVOTIX_220_64
        {
            /// <summary>
            /// RENVOTIX_220_32 and this class can both be referenced in one process. Only the file
            /// matching the process bitness can be loaded, though, so only one of the two is
            /// callable at run time.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// The image handed to this binding must be a RENVOTIXAnbindung_220 Reglerabbild. An
            /// image of another version reaches its DLL only through that version's own class.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_220.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The 32-bit bindings for version 230. They accept only the RENVOTIXAnbindung_230 image type.
        /// </summary>
        internal class RENVOTIX_230_32
        {
            /// <summary>
            /// Nothing in these declarations serializes calls. Two threads calling into the same
            /// file at once run the native code concurrently, unless the caller adds its own
            /// locking.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// The image and nRegelkreise are both passed by reference. If the caller passes the
            /// same image variable to several calls in a row, each call sees the changes the
            /// previous one wrote.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// The MarshalAs attribute on this parameter and the missing attribute on the
            /// neighbouring declarations give the same marshalling only if Reglerabbild is a value
            /// type. Changing it to a class would make the two groups behave differently.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The 64-bit bindings for version 230, with the same signatures as RENVOTIX_230_32.
        /// </summary>
        internal class RENVOTIX_230_64
        {
            /// <summary>
            /// The file name carries a relative .\ prefix rather than a full path. Where the DLL is
            /// found is therefore decided by how the loader resolves relative paths at run time.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// The three int arguments are plain 32-bit values on x64 as well. A long has to be
            /// narrowed before the call: 3000000000, for example, does not fit, and an unchecked
            /// cast turns it into -1294967296.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_230.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The 32-bit bindings for version 240. They accept only the RENVOTIXAnbindung_240 image type.
        /// </summary>
        internal class RENVOTIX_240_32
        {
            /// <summary>
            /// Once loaded, this file stays loaded for the life of the process, since nothing here
            /// unloads it. Any state the native code keeps between calls persists across all calls
            /// made through this class.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// The call's only input and output is the image. If the native code fails inside this
            /// function, no error value comes back to managed code through this declaration.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The 64-bit bindings for version 240, with the same signatures as RENVOTIX_240_32.
        /// </summary>
        internal class RENVOTIX_240_64
        {
            /// <summary>
            /// The file name differs from RENVOTIX_240_32 only in x64 replacing x86. A typo in
            /// either string is caught only at the first call, as DllNotFoundException.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Like the other ref int bindings, the value in nRegelkreise after the call is
            /// whatever the native code left there. The caller reads it only after the call has
            /// returned.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_240.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The 32-bit bindings for version 250. They accept only the RENVOTIXAnbindung_250 image type.
        /// </summary>
        internal class RENVOTIX_250_32
        {
            /// <summary>
            /// The pattern of the earlier versions is repeated unchanged for 250. Each of the eight
            /// declarations here binds to the x86 file and takes the RENVOTIXAnbindung_250 image
            /// type.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Passing an image variable that was never filled still compiles, because a struct
            /// local only needs to be assigned. What the native side then reads from its default
            /// field values depends on the native code alone.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x86_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// The 64-bit bindings for version 250, with the same signatures as RENVOTIX_250_32. This class
        /// and RENVOTIX_250_32 load different files, so the native state of one build is not shared with
        /// the other.
        /// </summary>
        internal class RENVOTIX_250_64
        {
            /// <summary>
            /// Calls through this class reach only the x64 file for version 250. A process that
            /// needs several versions loads one file per version, each with its own native state.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// As in every class here, the image passed to this binding is read and written in
            /// place through the ref parameter. The caller's copy reflects the native changes once
            /// the call returns.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-3G_x64_250.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
        }
    }
}
