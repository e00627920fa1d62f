/*
 * Declares platform-invoke bindings to a family of native libraries: ten versions from 250 to 310,
 * each with a pair of nested classes, one for x86 and one for x64. Every class has the same eight
 * void entry points. Each takes that version's Reglerabbild by reference, and some also take ints,
 * so data passes from a managed image into native code and comes back only through ref arguments.
 * Nothing here chooses a class. The caller must pick the pair for the image's version and the
 * class that matches the process bitness. A library is loaded only when a method of its class is
 * first called.
 */
using System.Runtime.InteropServices;

namespace IXRIRIO.Trovis5578_3_TV4
{
    /// <summary>
    /// This is a static holder only. The nested classes are not static, but every member they
    /// declare is a static extern, so callers use them by type name and there is nothing to
    /// instantiate.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// 32-bit binding for version 250. The Reglerabbild passed here must be the
        /// RENVOTIXAnbindung_250 type; the compiler rejects a struct from another version's namespace.
        /// That keeps each native library paired with the one managed layout declared for it.
        /// </summary>
        internal class RENVOTIX_250_32
        {
            /// <summary>
            /// The image is marshalled by reference, so whatever the native side writes into it is
            /// in Regler after return. For a struct argument, UnmanagedType.Struct is the default
            /// marshalling, so this call passes the image in the same form as the six declarations
            /// without the attribute.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_250.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// EntryPoint repeats the method name, so renaming the managed method is harmless as
            /// long as the string stays the same. The string itself must match the export exactly,
            /// because export lookup by name is case-sensitive.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_250.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Both ints are passed by value as 32-bit integers, which matches a C int on x86 and
            /// x64 Windows. Widening either one to long would make the native side read the
            /// following arguments from the wrong place.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_250.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// The argument order must follow the native prototype: image, nCOEbene, nFBNummer,
            /// nFBParameterNummer. All three ints have the same type, so swapping two of them still
            /// compiles and silently sends each value to the wrong parameter.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_250.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Returns void and takes only the image, so any result can be seen only in the struct
            /// after the call. Read it from the same variable that was passed in.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_250.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// ref int passes the address of a 4-byte int. The value the caller puts in is visible
            /// to native code, and the value native code leaves there is what the caller reads
            /// afterwards, so initialise the variable before calling.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_250.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Same shape as RangeVorrangRegelkreisBestimmen but a separate export. Each extern is
            /// bound at its own first call, so if this export is missing, only this method fails,
            /// with EntryPointNotFoundException.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_250.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// The parameter type ties the call to version 250's managed layout. Because the same
            /// variable comes back, it still has that type after the call, whatever the native side
            /// wrote into it.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_250.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 64-bit twin of RENVOTIX_250_32. It uses the same RENVOTIXAnbindung_250 struct type, so that one
        /// managed layout has to marshal to what both the x86 and the x64 native build expect. A
        /// field whose size depends on pointer width would marshal differently between the two.
        /// </summary>
        internal class RENVOTIX_250_64
        {
            /// <summary>
            /// In a 64-bit process there is only one native calling convention, so the Cdecl
            /// setting has no effect in this class. It matters only for the _32 classes. Otherwise
            /// the contract is the same as in RENVOTIX_250_32.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_250.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Loads the x64 file for version 250. A 32-bit process that calls it gets
            /// BadImageFormatException at that first call, not at startup.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_250.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Same by-value ints as the x86 declaration. int stays 32 bits in a 64-bit process, so
            /// this signature needs no change between the two builds.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_250.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// The x64 convention passes the first integer and pointer arguments in registers, so
            /// the order of the image pointer and the three ints must still match the native
            /// prototype exactly.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_250.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// SetLastError is not set on any import in this file, so Marshal.GetLastWin32Error
            /// after one of these calls says nothing reliable about it.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_250.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// The int behind ref is 4 bytes here too. Only the pointer to it is 8 bytes wide, and
            /// the marshaller takes care of that.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_250.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// No parameter in this file is a string, so CharSet.Unicode only affects how the
            /// export name is looked up. With ExactSpelling left false, the runtime may also try a
            /// name with a W suffix.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_250.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Char or string fields inside the image follow the struct's own layout attributes,
            /// not this CharSet, so their text encoding is set where the struct is declared.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_250.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 32-bit binding for version 260. It has the same eight entry points and the same in/out
        /// rules as RENVOTIX_250_32, paired with the RENVOTIXAnbindung_260 struct and its own x86 library
        /// file.
        /// </summary>
        internal class RENVOTIX_260_32
        {
            /// <summary>
            /// Under Cdecl the caller removes the arguments from the stack after return. If the x86
            /// native function used a different convention, the stack would be left unbalanced
            /// after every call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_260.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Without MarshalAs the image still marshals as a structure, the default for a struct
            /// argument, so it reaches native code in the same form as in ReglerKaltstart.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_260.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// If the struct holds only blittable fields, the marshaller can pin it and pass its
            /// address directly. Otherwise it copies the struct in before the call and back
            /// afterwards. Either way the caller sees the native changes.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_260.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// The three ints after the image are not range-checked on the managed side, so any
            /// value the caller passes reaches the native function unchanged.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_260.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// The image is passed by ref, so the argument must be a variable, field or array
            /// element. A property's value cannot be passed here directly.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_260.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// nRegelkreise is in and out. The value left in it after return is the one the native
            /// function wrote, and any value it held before is overwritten only if the native side
            /// writes it.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_260.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Takes only a 260 image. An image obtained through another version's class has a
            /// different managed type, so it can't be passed here without copying it into a 260
            /// struct in managed code.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_260.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// If the x86 260 file is missing, the first call here throws DllNotFoundException. The
            /// path is relative and starts with .\, so the file must be present wherever that path
            /// resolves when the call is made.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_260.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 64-bit binding for version 260. It shares the RENVOTIXAnbindung_260 struct with RENVOTIX_260_32,
        /// so that layout must suit both native builds. Only a 64-bit process can load this
        /// library.
        /// </summary>
        internal class RENVOTIX_260_64
        {
            /// <summary>
            /// The first call into this class loads the x64 260 library. Later calls reuse the
            /// loaded module, and each entry point is bound only once.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_260.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// The struct layout is shared with the x86 class. A pointer-sized or handle field in
            /// it would change size between the two builds, so the struct must not gain such fields
            /// if both libraries expect one layout.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_260.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// The two by-value ints go in registers on x64. The declaration is still what decides
            /// which native parameter receives which value.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_260.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// The parameter names are only labels on the managed side and have no effect on
            /// marshalling. What matters is the position and type of each argument.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_260.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// No return value and no out parameter: the image is both the input and the only place
            /// where the native result can appear.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_260.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// The marshaller passes a pointer to the caller's int. Do not assume that a value
            /// written in native code becomes visible before the call returns.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_260.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// A separate export from the previous one. Checking that one entry point works does
            /// not prove this one binds, since each is resolved at its own first use.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_260.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// As in the other bindings, the version lives in the parameter type, so passing an
            /// image of another version here is a compile error rather than a run-time mismatch.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_260.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 32-bit binding for version 300, paired with the RENVOTIXAnbindung_300 struct. Calls here fail
        /// on first use in a 64-bit process, and only then.
        /// </summary>
        internal class RENVOTIX_300_32
        {
            /// <summary>
            /// Loads the x86 library for version 300. Because the class only fails when it is
            /// called, a process that never uses version 300 runs even when this file is absent.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_300.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Uses the same export name as in every other library. Only the DllImport file name
            /// tells the ten versions apart, so a typo in that string binds to the wrong version or
            /// to none.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_300.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Each int is copied by value, so changes the native function makes to its own copies
            /// never reach the caller.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_300.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// A fourth argument added to the native function would need to appear here too. The
            /// declaration gives the count, and under Cdecl an extra or missing argument leaves the
            /// native side reading stack slots the caller never set.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_300.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// The image is the only argument, so whatever this call computes has to be written
            /// into the struct for the caller to see it.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_300.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// Pass a local int by ref and read it afterwards. A field works too, but it is the
            /// same storage, so another thread that reads it during the call may see either value.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_300.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Identical signature to the previous declaration. Only EntryPoint sets which export
            /// runs, so the two must not be swapped.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_300.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// The MarshalAs attribute matches the one on ReglerKaltstart. Both give the default
            /// struct marshalling, so removing it would not change the call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_300.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 64-bit binding for version 300. It uses the same RENVOTIXAnbindung_300 struct as the 32-bit
        /// class, and Cdecl is ignored here as in every _64 class.
        /// </summary>
        internal class RENVOTIX_300_64
        {
            /// <summary>
            /// The x64 library for version 300. The file name differs from the x86 class only in
            /// the x64 part, and each class names its own file.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_300.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// The struct is passed by reference, so the native code gets an address. It must not
            /// keep that address past return, because the marshaller may have passed a temporary
            /// copy or a pinned location that is released afterwards.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_300.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// C int is 32 bits on 64-bit Windows, so int here is the right size. IntPtr would be
            /// wrong unless the native parameter were pointer-sized.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_300.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Three ints and a pointer make four integer-class arguments, which is exactly the
            /// count of register slots on x64, so none goes on the stack. Adding a fifth argument
            /// would move it to the stack.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_300.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Every declaration in this class returns void, so native code can't report failure
            /// through a return value. An error can show up only in the image or as an exception
            /// from the runtime.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_300.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// The count comes back by ref, not as a return value, so the caller must pass writable
            /// storage.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_300.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Separate export with the same shape as RangeVorrangRegelkreisBestimmen. Both are
            /// bound independently.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_300.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// The 300 image goes in and the same 300-typed variable comes back, so code that needs
            /// another version's struct afterwards must build it in managed code.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_300.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 32-bit binding for version 302, paired with RENVOTIXAnbindung_302. The struct type keeps a
        /// 302 image from being handed to another version's library.
        /// </summary>
        internal class RENVOTIX_302_32
        {
            /// <summary>
            /// The x86 library for version 302. An x86 process loads this file, and an x64 process
            /// calling it fails at the first call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_302.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Two declarations are not allowed to differ in anything but the file name. If the 302
            /// native prototype ever changes, only this version's two classes need editing.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_302.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// nCOEbene and nFBNummer are plain ints with no meaning enforced here. Whatever
            /// numbering the native side expects is not checked in managed code.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_302.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Matches the FBAendern arguments plus nFBParameterNummer as the last one. Keep that
            /// order, because it is fixed by the native prototype.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_302.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Reads and writes only through the image. Pass the struct that was used in the
            /// earlier calls if the native side is expected to see their results.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_302.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// ref int gives the native side a pointer to exactly four bytes. Writing more through
            /// it would overrun the caller's storage, so the native type must be a 32-bit int.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_302.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// This export is looked up by the exact name in EntryPoint when it is first called. A
            /// library built without it still loads, and the error appears only here.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_302.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Takes the 302 image by reference with explicit struct marshalling, like
            /// ReglerKaltstart in this class.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_302.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 64-bit binding for version 302. It shares the RENVOTIXAnbindung_302 struct and the export
        /// names with RENVOTIX_302_32; only the library file differs.
        /// </summary>
        internal class RENVOTIX_302_64
        {
            /// <summary>
            /// The x64 library for version 302. It loads only in a 64-bit process, and
            /// BadImageFormatException is the error if the bitness is wrong.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_302.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// With no MarshalAs, default marshalling applies, which for a struct is the same as
            /// the explicit form used on ReglerKaltstart.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_302.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// By-value ints are passed in registers on x64. The managed declaration still fixes
            /// their order and width.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_302.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Four arguments, all passed in registers on x64, and the order still has to match the
            /// native prototype.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_302.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// A void export taking only the image. The caller learns the outcome only from the
            /// struct's fields afterwards.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_302.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// The caller's int is both input and output. Passing the same variable to
            /// RangeFerienKreisBestimmen afterwards would overwrite this result.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_302.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Bound separately from the other seven entry points at its first call, so its own
            /// EntryPoint string must be right.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_302.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// The version in the parameter type keeps a 302 image paired with the 302 library in
            /// this class as well.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_302.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 32-bit binding for version 305, paired with the RENVOTIXAnbindung_305 struct and the x86 305
        /// library.
        /// </summary>
        internal class RENVOTIX_305_32
        {
            /// <summary>
            /// The x86 library for version 305. Each call uses Cdecl, so the caller cleans the
            /// stack, which fits a native function built with that convention.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_305.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Same export name as in the other libraries. The loaded module decides which
            /// implementation runs, and that follows from the class chosen.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_305.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Two int arguments by value. The native side cannot change the caller's variables
            /// through them.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_305.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Argument order is image, then the three numbers. The marshaller does not reorder
            /// anything, so the declaration must match the native prototype exactly.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_305.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Output only through the image. There is no separate buffer or count to size.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_305.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// The ref int must be a 32-bit native int. A short or long on the native side would
            /// read or write the wrong number of bytes.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_305.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// A missing export surfaces as EntryPointNotFoundException at this call only, not when
            /// the library loads.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_305.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Uses explicit struct marshalling like ReglerKaltstart, and the image stays a 305
            /// image.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_305.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 64-bit binding for version 305. It has the same struct type and entry points as
        /// RENVOTIX_305_32 and is loadable only in a 64-bit process.
        /// </summary>
        internal class RENVOTIX_305_64
        {
            /// <summary>
            /// The x64 library for version 305. Calling it from a 32-bit process fails at the first
            /// call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_305.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// The image is passed by reference with default marshalling. Changes made natively are
            /// visible in the caller's variable after return.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_305.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// int is 32 bits on both builds, so this declaration matches the x86 one without
            /// change.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_305.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// The three numbers and the image go in registers on x64. Their order comes from this
            /// declaration.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_305.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Void return: any result lands only in the image.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_305.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// The caller supplies the storage for the count and reads it after return.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_305.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// An independent export. Its binding is checked only when it is first called.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_305.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// The image keeps the 305 managed type before and after the call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_305.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 32-bit binding for version 306, paired with RENVOTIXAnbindung_306. A missing x86 306 library
        /// is reported only at the first call into this class.
        /// </summary>
        internal class RENVOTIX_306_32
        {
            /// <summary>
            /// The x86 library for version 306. It is loaded on the first call to any method in
            /// this class, and then kept.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_306.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Default marshalling of the struct by reference. Native writes come back into the
            /// caller's variable.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_306.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Two 32-bit ints by value, in the order set here.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_306.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Adds nFBParameterNummer after the two numbers used by FBAendern. The order must
            /// match the native prototype.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_306.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Takes only the image, so the result is in the struct after return.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_306.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// The address of a 4-byte int is passed. Initialise it, because the native side can
            /// read it.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_306.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Same signature as RangeVorrangRegelkreisBestimmen. EntryPoint alone decides which
            /// export is called.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_306.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Explicit struct marshalling on the 306 image. It stays typed as 306 after the call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_306.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 64-bit binding for version 306. It shares the RENVOTIXAnbindung_306 struct with the 32-bit
        /// class.
        /// </summary>
        internal class RENVOTIX_306_64
        {
            /// <summary>
            /// The x64 library for version 306. It loads only in a 64-bit process.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_306.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// A ref struct with default marshalling. The caller's variable holds the native result
            /// after return.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_306.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// By-value ints are 32 bits here as on x86, so both declarations agree.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_306.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Four arguments in register order on x64. Keep them in line with the native
            /// prototype.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_306.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// No return value. Inspect the image afterwards.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_306.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// An in/out int through a pointer. The caller reads the count after return.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_306.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// A missing export fails only this method, at its first call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_306.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// The 306 image goes in and out by reference, with the same explicit struct
            /// marshalling as ReglerKaltstart.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_306.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 32-bit binding for version 307, paired with the RENVOTIXAnbindung_307 struct and the x86 307
        /// library.
        /// </summary>
        internal class RENVOTIX_307_32
        {
            /// <summary>
            /// The x86 library for version 307. Cdecl tells the runtime that the caller cleans the
            /// stack after each call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_307.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// The image is marshalled by default as a structure by reference, and native changes
            /// come back to the caller.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_307.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Two int arguments copied by value, so native code cannot alter the caller's values
            /// through them.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_307.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Three ints after the image, in the native order. Swapping them still compiles, but
            /// the wrong values reach the native side.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_307.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Void, with the image as both input and output.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_307.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// ref int gives the native code a pointer to 4 bytes, and it is copied back or pinned,
            /// so the caller sees the written value.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_307.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Bound independently at its first call. An export name typo shows up only here.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_307.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// The 307 image keeps its managed type through the call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_307.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 64-bit binding for version 307. It has the same struct type and export names as
        /// RENVOTIX_307_32.
        /// </summary>
        internal class RENVOTIX_307_64
        {
            /// <summary>
            /// The x64 library for version 307. BadImageFormatException results if it is called
            /// from a 32-bit process.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_307.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Same default by-ref struct marshalling as in the x86 class.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_307.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// 32-bit ints on x64, in the same order as the x86 declaration.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_307.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Four arguments passed in registers, in the order set by this declaration.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_307.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Void return, so any result is only in the image.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_307.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// The caller must pass writable int storage, which is read back after return.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_307.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Separate export, resolved at its own first call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_307.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Explicit struct marshalling on the 307 image, the same in effect as the default
            /// form.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_307.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_307.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 32-bit binding for version 308, paired with RENVOTIXAnbindung_308. As everywhere in this
        /// file, results come back only through the ref struct and the ref int arguments.
        /// </summary>
        internal class RENVOTIX_308_32
        {
            /// <summary>
            /// The x86 library for version 308. It is resolved through the relative .\ path on the
            /// first call into this class.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_308.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Default struct marshalling by reference. Native writes are visible in the caller's
            /// variable after return.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_308.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Two by-value 32-bit ints. Their order follows the native prototype.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_308.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Image plus three ints in native order. The names don't affect marshalling.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_308.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Takes only the image, so read the struct afterwards.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_308.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// An in/out int through a pointer to 4 bytes. Initialise it before the call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_308.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// EntryPoint alone separates this from RangeVorrangRegelkreisBestimmen, because the
            /// signatures are identical.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_308.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// The 308 image goes in and out, keeping the 308 managed type.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_308.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 64-bit binding for version 308. It shares the RENVOTIXAnbindung_308 struct with the 32-bit
        /// class.
        /// </summary>
        internal class RENVOTIX_308_64
        {
            /// <summary>
            /// The x64 library for version 308. It loads only in a 64-bit process, at the first
            /// call into this class.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_308.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// The ref struct is marshalled by default as a structure. Native changes reach the
            /// caller.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_308.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// int is 32 bits on x64 as on x86, so no change is needed between the builds.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_308.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Four register arguments on x64. Their order comes from this declaration.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_308.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// No return value. The outcome is visible only in the image.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_308.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// The caller's int is read and written through a pointer.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_308.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Bound at its own first call, independently of the other entry points.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_308.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Explicit struct marshalling on the 308 image, which stays typed as 308.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_308.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 32-bit binding for version 309, paired with the RENVOTIXAnbindung_309 struct and the x86 309
        /// library.
        /// </summary>
        internal class RENVOTIX_309_32
        {
            /// <summary>
            /// The x86 library for version 309. It uses the Cdecl stack cleanup by the caller, like
            /// every x86 class here.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_309.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Default by-ref struct marshalling, so the caller sees what native code wrote.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_309.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Two 32-bit ints by value, in native order.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_309.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Three ints after the image. Keep the order, because identical types hide a swap.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_309.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// The image is the only input and the only output.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_309.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// ref int must match a 32-bit native int. The caller reads the count afterwards.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_309.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// A missing export fails here only, at the first call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_309.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// The 309 image keeps its managed type after the call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_309.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 64-bit binding for version 309. It has the same struct type and entry points as
        /// RENVOTIX_309_32.
        /// </summary>
        internal class RENVOTIX_309_64
        {
            /// <summary>
            /// The x64 library for version 309. Calling it from a 32-bit process gives
            /// BadImageFormatException.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_309.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// The struct is passed by reference with default marshalling.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_309.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// 32-bit ints on x64 too, matching the x86 declaration.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_309.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Four arguments in x64 registers, in declared order.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_309.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Void. Check the image for the result.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_309.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// The count is in/out through a pointer to the caller's int.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_309.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// A separate export, resolved independently.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_309.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Explicit struct marshalling on the 309 image.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_309.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 32-bit binding for version 310, paired with RENVOTIXAnbindung_310. A further version needs a
        /// new pair of classes like this one and the next, each naming its own library file and
        /// that version's struct type.
        /// </summary>
        internal class RENVOTIX_310_32
        {
            /// <summary>
            /// The x86 library for version 310. It is loaded on the first call into this class, and
            /// a missing file gives DllNotFoundException then.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_310.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Default struct marshalling by reference. Native writes return to the caller's
            /// variable.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_310.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Two by-value 32-bit ints, in the order of the native prototype.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_310.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Image plus three ints in native order. A swap compiles silently.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_310.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Takes only the image, so the result is in the struct after return.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_310.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// A pointer to the caller's 4-byte int. Initialise it before calling.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_310.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// EntryPoint decides which export runs, because the signature equals
            /// RangeVorrangRegelkreisBestimmen.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_310.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// The 310 image goes in and out by reference and keeps its managed type.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x86_310.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// 64-bit binding for version 310. It shares the RENVOTIXAnbindung_310 struct with RENVOTIX_310_32
        /// and can only be loaded in a 64-bit process.
        /// </summary>
        internal class RENVOTIX_310_64
        {
            /// <summary>
            /// The x64 library for version 310. It resolves through the relative .\ path at the
            /// first call.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_310.dll", EntryPoint = "ReglerKaltstart", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// Default by-ref struct marshalling, as in the x86 class.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_310.dll", EntryPoint = "AnlageAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild Regler);
            /// <summary>
            /// int stays 32 bits on x64, so the ints match the x86 declaration.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_310.dll", EntryPoint = "FBAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
            /// <summary>
            /// Four arguments in x64 registers, in the order set here.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_310.dll", EntryPoint = "FBParameterAendern", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
            /// <summary>
            /// Void return. Read the image afterwards.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_310.dll", EntryPoint = "GetVerriegelungen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler);
            /// <summary>
            /// An in/out int via pointer, read by the caller after return.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_310.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Bound at its own first call. A missing export fails only this method.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_310.dll", EntryPoint = "RangeFerienKreisBestimmen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);
            /// <summary>
            /// Explicit struct marshalling on the 310 image, the same in effect as the default used
            /// by the other entry points.
            /// </summary>
            [DllImportAttribute(".\\TV4_RENVOTIX_5578-3G_x64_310.dll", EntryPoint = "Versionskonvertierung", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_310.RENVOTIXAnbindung.Reglerabbild Regler);
        }
    }
}
