/*
 * Declares platform-invoke bindings to a family of native libraries, one file per version number
 * and bitness, each exporting the same eight entry points with the cdecl convention. Each nested
 * class binds one file, and its methods take that version's Reglerabbild image by reference, so
 * the native code reads the caller's image and writes its results back into it. No entry point
 * returns a value, so anything they produce comes back through the image or through a ref int. A
 * caller has to pick the class whose version matches its image type and whose bitness matches the
 * running process.
 */
using System.Runtime.InteropServices;

namespace IXRIRIO.Trovis5573_1_TV4
{
    /// <summary>
    /// Fourteen versions appear here, each as a pair: a _32 class bound to the x86 file and a _64
    /// class bound to the x64 file with the same version number. Both classes of a pair take the
    /// same image type, while each version has its own image type, so the compiler rejects passing
    /// one version's image to another version's entry point. No EntryPoint is set, so each method
    /// binds to the export named exactly like the C# method; renaming a method here changes which
    /// export it looks for.
    /// </summary>
    static class NativeMethods
    {
        /// <summary>
        /// Binds the 32-bit library for version 220. It loads only into a 32-bit process; calling
        /// it from a 64-bit process throws BadImageFormatException. Choose between this class and
        /// RENVOTIX_220_64 by the bitness of the running process (Environment.Is64BitProcess), not by
        /// that of the operating system.
        /// </summary>
        internal class RENVOTIX_220_32
        {
            /// <summary>
            /// The image is passed by reference: the native function receives its address, and
            /// anything it writes into the image is in the caller's variable once the call returns.
            /// Nothing here fills the image first, so the native side sees whatever the caller put
            /// in it, a default-initialized image included. The library is loaded on the first call
            /// into any method of this class; if the file cannot be found, that call throws
            /// DllNotFoundException.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)]ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Unlike ReglerKaltstart this declaration has no MarshalAs attribute, so the image is
            /// marshaled by the default rules for its type. The image is input and output at once:
            /// fields set before the call reach the library, and its changes come back after the
            /// call.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// nCOEbene and nFBNummer are passed by value. A C# int is 32 bits in both bitnesses,
            /// which matches a native int on Windows x86 and x64 alike, so these two parameters
            /// need no bitness-specific handling. No check happens on the managed side: any value,
            /// zero or negative included, reaches the library as given, so a caller must keep both
            /// within what the loaded version accepts.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// The three ints are passed positionally in the declared order; swapping two arguments
            /// at a call site still compiles but hands the library different values. With Cdecl the
            /// caller removes the arguments from the stack on x86, so this declaration must match
            /// the export's convention and argument count, or the x86 stack is left unbalanced
            /// after the call.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// Takes only the image and returns void, so whatever it determines can only arrive by
            /// being written into the image; the caller reads it from the same variable after the
            /// call.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// nRegelkreise is ref, so the caller passes a variable, not a literal, and the native
            /// code receives its address. Its value on entry is visible to the library, and
            /// afterwards the variable holds whatever the library stored: a variable holding 0
            /// before the call still holds 0 only if nothing was written to it.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            /// <summary>
            /// Same parameter shape and the same in/out rule for nRegelkreise as
            /// RangeVorrangRegelkreisBestimmen, but a separate export. Each export is resolved on
            /// its own first call, so if this name is missing from the file only this method throws
            /// EntryPointNotFoundException, and the other entry points of the class still work.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            /// <summary>
            /// Like ReglerKaltstart it marks the image with MarshalAs(UnmanagedType.Struct). Its
            /// only parameter is this version's image, so whatever it does happens in place in that
            /// one image; the signature gives it no access to an image of another version's type.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)]ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// 64-bit counterpart of RENVOTIX_220_32, with the same entry points and the same image type,
        /// loaded from the x64 file. It can only be used in a 64-bit process. Both classes share
        /// one managed image definition, so that definition must marshal to the layout each build
        /// expects. Any pointer-sized field in it has a different native size in the two builds.
        /// </summary>
        internal class RENVOTIX_220_64
        {
            /// <summary>
            /// Every entry point of this class has the same name and parameters as its counterpart
            /// in RENVOTIX_220_32, so a caller can switch between the two by process bitness
            /// without changing its arguments. The file names differ only in x64 and x86, so both
            /// files can sit side by side in one directory.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// On x64 there is a single native calling convention, so the Cdecl setting changes
            /// nothing there; the ref int still reaches the library as the address of the caller's
            /// variable.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            /// <summary>
            /// Each call runs synchronously on the calling thread and returns only after the native
            /// function returns. Nothing here adds locking, so two threads calling into this
            /// library at once run in native code concurrently, on the same image if both pass it.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_220.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 210 for a 32-bit process, taking RENVOTIXAnbindung_210's image. Binding is lazy:
        /// merely referencing this class, even in a 64-bit process, raises nothing; only calling
        /// one of its methods loads the x86 file, and any failure surfaces at that call.
        /// </summary>
        internal class RENVOTIX_210_32
        {
            /// <summary>
            /// Each DllImport attribute carries its own copy of the file name, so every method
            /// resolves its library separately; a different name on one method alone would make
            /// just that method load another file.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// As in the 220 binding, the image carries data both ways; its type comes from the 210
            /// namespace, so only an image of that version compiles as the argument.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The runtime looks up the export's address on this method's first call and reuses it
            /// afterwards, so only that first call pays for the lookup and can fail with
            /// EntryPointNotFoundException.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// 64-bit library for version 210, using the same image type as RENVOTIX_210_32. The x86 and x64
        /// files of one version can never both be loaded into the same process.
        /// </summary>
        internal class RENVOTIX_210_64
        {
            /// <summary>
            /// The x64 file for 210 has to export the same eight names as the x86 one; a name
            /// missing only there would make calls to it fail only in a 64-bit process.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// In the 64-bit build the ref int is still the address of a 4-byte value; only the
            /// address itself widens to 8 bytes, not the int it points to.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_210.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 200 for a 32-bit process. The runtime does not unload a library loaded through
        /// DllImport, so after the first call into this class the x86 file for 200 stays loaded
        /// until the process exits, and later calls keep using that same loaded copy.
        /// </summary>
        internal class RENVOTIX_200_32
        {
            /// <summary>
            /// ReglerKaltstart and Versionskonvertierung are the two entry points in each class
            /// that mark the image with MarshalAs(UnmanagedType.Struct); the other six use the
            /// type's default marshaling for the same parameter.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 200 for a 64-bit process, with RENVOTIXAnbindung_200's image. No parameter of
        /// any method here is a string, so CharSet.Unicode has no string argument to convert; how
        /// any strings inside the image are marshaled is set on the image type, not by this
        /// attribute.
        /// </summary>
        internal class RENVOTIX_200_64
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Both ints go by value, so the library cannot hand anything back through them; only
            /// the image carries results out of this call.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_200.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 230 for a 32-bit process, with RENVOTIXAnbindung_230's image. Its file name
        /// differs from every other version's, so a 32-bit process that calls into several versions
        /// loads each of their files as a separate library.
        /// </summary>
        internal class RENVOTIX_230_32
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// Only the 230 image passed here is given to the library, so any other image the
            /// caller holds, of this or another version, is untouched by this call.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// C# requires the variable passed for nRegelkreise to be definitely assigned before
            /// the call, as for any ref argument; that value is what the library sees on entry.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 230 for a 64-bit process, sharing RENVOTIXAnbindung_230's image with
        /// RENVOTIX_230_32. NativeMethods has no access modifier and is therefore internal, so, as
        /// with every class here, these public methods can only be called from within the same
        /// assembly.
        /// </summary>
        internal class RENVOTIX_230_64
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// All eight methods of this class go to the x64 file for 230; DllImport has no
            /// fallback, so none of them turns to the x86 file or another version when this one
            /// cannot be loaded.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_230.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 240 for a 32-bit process, with RENVOTIXAnbindung_240's image. SetLastError is
        /// not set on any declaration here, so Marshal.GetLastWin32Error after a call does not
        /// report an error from that call.
        /// </summary>
        internal class RENVOTIX_240_32
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// nCOEbene comes before nFBNummer here as in every class; both are ints, so the
            /// compiler cannot catch them being passed in the wrong order.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 240 for a 64-bit process, sharing RENVOTIXAnbindung_240's image with
        /// RENVOTIX_240_32.
        /// </summary>
        internal class RENVOTIX_240_64
        {
            /// <summary>
            /// The parameter name Regler plays no part in binding; only the order and types of the
            /// parameters decide what the native function receives, which is why other methods can
            /// name the same argument pstRegler.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_240.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 250 for a 32-bit process with RENVOTIXAnbindung_250's image. Its methods carry
        /// their own CharSet and CallingConvention settings, so changing them for one version
        /// leaves every other class as it is.
        /// </summary>
        internal class RENVOTIX_250_32
        {
            /// <summary>
            /// Declaration order has no effect on binding. Whether calls must follow an order, such
            /// as a start before a change, is decided by the library, and nothing in these
            /// declarations enforces one.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// 64-bit library for version 250, sharing its image type with RENVOTIX_250_32.
        /// </summary>
        internal class RENVOTIX_250_64
        {
            /// <summary>
            /// If the x64 file for 250 depends on further native libraries, those must also be
            /// loadable; a missing dependency makes the first call fail much as a missing file
            /// does.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_250.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 260 for a 32-bit process. 260 and 250 use unrelated image types even though
        /// every entry point has the same shape, so code handling several versions needs a separate
        /// call path for each.
        /// </summary>
        internal class RENVOTIX_260_32
        {
            /// <summary>
            /// The library receives only an address, not a size, so it relies on the 260 image type
            /// having exactly the native layout the 260 file was built with.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 260 for a 64-bit process, sharing RENVOTIXAnbindung_260's image with
        /// RENVOTIX_260_32.
        /// </summary>
        internal class RENVOTIX_260_64
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// This declaration applies no bound to nRegelkreise; whatever int the library writes,
            /// a negative one included, is what the caller reads.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_260.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 300 for a 32-bit process with RENVOTIXAnbindung_300's image.
        /// </summary>
        internal class RENVOTIX_300_32
        {
            /// <summary>
            /// The call does not return until the library function does, so a long-running native
            /// call blocks the calling thread, including a UI thread if called from one.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// 64-bit library for version 300, sharing its image type with RENVOTIX_300_32.
        /// </summary>
        internal class RENVOTIX_300_64
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_300.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 302 for a 32-bit process. 302 and 300 are separate versions here with separate
        /// files and image types; in this code the nearness of the numbers gives no compatibility
        /// between them.
        /// </summary>
        internal class RENVOTIX_302_32
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// Example: FBParameterAendern(ref image, 1, 2, 3) passes 1 as nCOEbene, 2 as nFBNummer
            /// and 3 as nFBParameterNummer, and the image is the only place the library can report
            /// what that change did.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 302 for a 64-bit process, with RENVOTIXAnbindung_302's image; its eight methods
        /// mirror RENVOTIX_302_32 name for name, so a wrapper can forward the same arguments to
        /// either class and choose only by bitness.
        /// </summary>
        internal class RENVOTIX_302_64
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_302.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 305 for a 32-bit process. For a 305 image, a process where
        /// Environment.Is64BitProcess is false calls this class and one where it is true calls
        /// RENVOTIX_305_64; the argument type is the same in both.
        /// </summary>
        internal class RENVOTIX_305_32
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The Range entry points of 305 and 306 have the same names, yet each resolves in its
            /// own file; which file answers depends only on the class the caller uses.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// 64-bit library for version 305, sharing its image type with RENVOTIX_305_32.
        /// </summary>
        internal class RENVOTIX_305_64
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_305.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 306 for a 32-bit process with RENVOTIXAnbindung_306's image; nothing in this
        /// class checks that an image belongs to version 306 beyond its static type.
        /// </summary>
        internal class RENVOTIX_306_32
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 306 for a 64-bit process. No conversion between image types is declared here, so
        /// a caller holding a 306 image cannot use another version's class without first building
        /// that version's image type.
        /// </summary>
        internal class RENVOTIX_306_64
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_306.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 308 for a 32-bit process, with RENVOTIXAnbindung_308's image. If the x86 file
        /// for 308 is missing, only calls into this class fail; classes for other versions load
        /// their own files and are unaffected.
        /// </summary>
        internal class RENVOTIX_308_32
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// 64-bit library for version 308, sharing its image type with RENVOTIX_308_32.
        /// </summary>
        internal class RENVOTIX_308_64
        {
            /// <summary>
            /// The address passed is valid only for the duration of the call; after return the
            /// managed image may be moved, so the library cannot keep the address for later use.
            /// </summary>
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_308.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 309 for a 32-bit process. Its entry points share their names with 308's, but the
        /// runtime keeps them apart by file, so a call through this class never reaches the 308
        /// library.
        /// </summary>
        internal class RENVOTIX_309_32
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 309 for a 64-bit process, sharing RENVOTIXAnbindung_309's image with
        /// RENVOTIX_309_32; both files must export all eight names for every method of either class
        /// to work.
        /// </summary>
        internal class RENVOTIX_309_64
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_309.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// Version 310 for a 32-bit process. A further version would need the same pattern: its own
        /// image type, and a pair of classes naming its x86 and x64 files, each declaring all eight
        /// entry points with matching signatures.
        /// </summary>
        internal class RENVOTIX_310_32
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x86_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild Regler);
        }
        /// <summary>
        /// 64-bit library for version 310, sharing its image type with RENVOTIX_310_32. It loads only
        /// into a 64-bit process.
        /// </summary>
        internal class RENVOTIX_310_64
        {
            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild Regler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);

            [DllImport(@".\TV4_RENVOTIX_5573-1G_x64_310.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild Regler);
        }
    }
}
