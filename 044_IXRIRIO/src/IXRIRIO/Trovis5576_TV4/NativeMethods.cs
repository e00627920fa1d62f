/*
 * Declares the native entry points of fourteen DLL files as static extern methods, one nested
 * class per file: seven version numbers, each in an x86 and an x64 build. A caller picks a class
 * and calls one of its methods. The runtime then loads that class's DLL on the first call, looks
 * up the named export, and passes the caller's Reglerabbild by reference, so whatever the native
 * code writes into it is visible to the caller afterwards. None of the classes holds fields or
 * managed state. Every export returns void, so all output comes back through the ref struct and,
 * for two exports, a ref int.
 */
using IXRIRIO.RENVOTIXAnbindung_200;
using IXRIRIO.RENVOTIXAnbindung_210;
using IXRIRIO.RENVOTIXAnbindung_220;
using IXRIRIO.RENVOTIXAnbindung_230;
using IXRIRIO.RENVOTIXAnbindung_240;
using IXRIRIO.RENVOTIXAnbindung_250;
using IXRIRIO.RENVOTIXAnbindung_260;

namespace IXRIRIO.Trovis5576_TV4
{
    /// <summary>
    /// Holds one nested class per firmware version and bitness. Every class binds the same eight
    /// exports under the same names, so the class a caller picks is the only thing that decides
    /// which DLL file gets loaded. A 32-bit process can load only the x86 files and a 64-bit
    /// process only the x64 files. Calling through a class of the other bitness fails with
    /// BadImageFormatException on the first call. Reglerabbild is always written with its version
    /// namespace because each imported namespace has its own RENVOTIXAnbindung type, and an unqualified
    /// name would be ambiguous between them.
    /// </summary>
    static class NativeMethods
    {
        /// <summary>
        /// Binds the 220 firmware library for 32-bit processes. Every signature takes
        /// RENVOTIXAnbindung_220's Reglerabbild, and that type has to stay paired with this file name.
        /// Handing the DLL another version's struct would give it a layout it was not built for.
        /// </summary>
        internal class RENVOTIX_220_32
        {

            /// <summary>
            /// TV4_RENVOTIX_5576S_x86_220.dll is loaded at the first call to any method of this
            /// class, not at startup. A missing file raises DllNotFoundException at that call, and
            /// a missing export raises EntryPointNotFoundException. Because of ref, the native code
            /// works on the caller's Reglerabbild, and what it writes is there after return. The
            /// export returns void, so any result has to be read from the struct. MarshalAs(Struct)
            /// is written out here and on Versionskonvertierung, but not on the other six exports.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_220.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// EntryPoint repeats the method name, so the C# method can be renamed without breaking
            /// the binding as long as the EntryPoint string stays the same. The caller must pass an
            /// assigned variable, as C# requires for ref. The export returns void, so the only data
            /// coming back is what it writes into that struct.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_220.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// The two ints follow the struct pointer in the order shown and go by value as 32-bit
            /// integers. Nothing in this binding checks them: zero, negative values or numbers
            /// outside the DLL's range all reach native code unchanged, so any bounds check has to
            /// happen before the call. With Cdecl on x86 the caller removes the arguments from the
            /// stack after the call returns, which has to agree with how the export was built.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_220.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// Three int parameters follow the struct, so the compiler cannot catch swapped
            /// arguments, and the DLL receives them purely by position as nCOEbene, nFBNummer,
            /// nFBParameterNummer. For example, FBParameterAendern(ref r, 1, 2, 3) hands the native
            /// code 1, 2 and 3 in exactly that order, whatever the variables at the call site are
            /// called.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_220.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// Takes only the struct and returns nothing, so whatever this export produces reaches
            /// managed code only through fields of the Reglerabbild the caller passed. SetLastError
            /// is left at its default of false, so Marshal.GetLastWin32Error read after this call
            /// does not reflect anything the DLL did.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_220.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// nRegelkreise is a second ref argument, so the DLL gets the address of the caller's
            /// int and can write a value into it. C# requires the variable to be assigned before
            /// the call, for example to 0. If the DLL writes nothing, that 0 comes back unchanged.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_220.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Has the same shape as RangeVorrangRegelkreisBestimmen: the struct by reference plus
            /// one int by reference. A C# int is 32 bits on both x86 and x64, so this declaration
            /// fits either native build as long as the export takes a 32-bit int.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_220.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Like ReglerKaltstart, it spells out MarshalAs(Struct) and passes the caller's
            /// Reglerabbild by reference. The signature accepts only the RENVOTIXAnbindung_220 type
            /// and has no parameter of another version's type, so everything this export reads or
            /// writes lies in that one struct.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_220.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Same eight exports and signatures as RENVOTIX_220_32, bound to the x64 file. The same managed
        /// Reglerabbild serves both classes, so its marshalled layout has to match what each of the
        /// two DLLs expects. On x64 there is a single calling convention and the Cdecl setting is
        /// ignored.
        /// </summary>
        internal class RENVOTIX_220_64 
        {

            /// <summary>
            /// Loads TV4_RENVOTIX_5576S_x64_220.dll on the first call. A 64-bit process on the 220
            /// file calls RENVOTIX_220_64.ReglerKaltstart, and a 32-bit process calls
            /// RENVOTIX_220_32.ReglerKaltstart instead. The address passed for the ref struct is 8
            /// bytes wide here instead of 4.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_220.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// The signature matches the x86 AnlageAendern. Because the export returns nothing, the
            /// caller's struct is the only thing that comes back, holding whatever the x64 DLL
            /// wrote into it.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_220.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Both ints stay 32-bit on x64 because a C# int never changes size; only the pointer
            /// to the struct widens. Any int value, including zero and negatives, reaches the DLL
            /// without a check on this side.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_220.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// All three trailing arguments are int and are matched by position. A swapped pair
            /// compiles without warning and simply hands the DLL different numbers, so the call
            /// site's order has to follow the parameter list.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_220.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// Its only output channel is the struct passed by reference. SetLastError is not set,
            /// so Win32 last-error values read after this call tell nothing about it.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_220.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The DLL can write its value through the ref int. The caller has to assign the
            /// variable first, and if nothing is written, the starting value comes back unchanged.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_220.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Has the same shape as RangeVorrangRegelkreisBestimmen above. The struct and an int
            /// both travel by reference, so both can carry values back out to the caller.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_220.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// MarshalAs(Struct) is written out, as on ReglerKaltstart. The export's only input and
            /// output is the one version-220 struct passed by reference, and there is no return
            /// value to inspect.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_220.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Binds the 210 firmware library for 32-bit processes. Every export takes
        /// RENVOTIXAnbindung_210's Reglerabbild, which has to stay paired with this file name.
        /// </summary>
        internal class RENVOTIX_210_32
        {

            /// <summary>
            /// TV4_RENVOTIX_5576S_x86_210.dll is loaded on the first call to any of this class's
            /// eight methods and then stays loaded for the rest of the process. A missing file
            /// shows up as DllNotFoundException at that first call, not when the application
            /// starts.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_210.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// Takes only the RENVOTIXAnbindung_210 struct, by reference. Passing a struct from
            /// another version namespace is a compile error, which is how the type system keeps
            /// this DLL from being handed another version's layout.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_210.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// The two ints follow the struct in the native argument list in this order. No value
            /// is checked on the managed side, so out-of-range numbers reach the DLL exactly as
            /// passed.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_210.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// EntryPoint names the export explicitly, so renaming the C# method keeps the binding
            /// intact. Changing the EntryPoint string instead makes the first call fail with
            /// EntryPointNotFoundException if the DLL has no export of that name.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_210.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// The export returns void, so the struct the caller passes is the only place its
            /// results can appear after the call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_210.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// nRegelkreise is passed by reference, so the DLL receives the int's address and can
            /// write through it. The caller needs an assigned int variable there; the C# ref rule
            /// rules out a constant or a property.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_210.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Follows the same rules as RangeVorrangRegelkreisBestimmen in this class. An assigned
            /// int variable goes in by reference and, once the call returns, holds whatever the DLL
            /// stored.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_210.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Passes the version-210 struct by reference with MarshalAs(Struct) spelled out.
            /// Changes the DLL makes to it are visible in the caller's variable after return, and
            /// there is no status value to check.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_210.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// x64 twin of RENVOTIX_210_32 with identical signatures. Only the DLL file differs, and Cdecl
        /// has no effect on x64.
        /// </summary>
        internal class RENVOTIX_210_64
        {

            /// <summary>
            /// Loads TV4_RENVOTIX_5576S_x64_210.dll on the first call. For the 210 file in a 64-bit
            /// process, this class is the one to call, while RENVOTIX_210_32 serves 32-bit
            /// processes.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_210.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// Changes the DLL makes to the struct are in the caller's variable once the call
            /// returns. Nothing else comes back, since the export is declared void.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_210.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Both ints are passed by value as 32-bit values, exactly as on x86, and this binding
            /// does not check them. Only the struct reference widens to 8 bytes.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_210.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// The three int arguments are bound by position, so their order at the call site must
            /// follow nCOEbene, nFBNummer, nFBParameterNummer. The compiler cannot flag a swap
            /// because all three have the same type.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_210.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// The caller's struct is the only channel for what this export returns. SetLastError
            /// is not requested, so GetLastWin32Error says nothing about this call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_210.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The ref int must be an assigned variable before the call. The DLL can overwrite it,
            /// and the caller reads the new value afterwards.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_210.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Has the same parameter shape as RangeVorrangRegelkreisBestimmen: one struct and one
            /// int, both by reference, both possibly updated by the DLL.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_210.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Explicit MarshalAs(Struct) on the version-210 struct passed by reference. The
            /// caller's instance holds whatever the native code wrote once the call returns.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_210.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Binds the 200 firmware library for 32-bit processes. The struct type comes from
        /// RENVOTIXAnbindung_200 and must match this DLL.
        /// </summary>
        internal class RENVOTIX_200_32
        {

            /// <summary>
            /// TV4_RENVOTIX_5576S_x86_200.dll is loaded at the first call into this class, not when
            /// the class is touched or the program starts. A missing or misplaced file therefore
            /// surfaces only then, as DllNotFoundException.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_200.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// Accepts only the RENVOTIXAnbindung_200 struct. Any other version's Reglerabbild is
            /// rejected at compile time, so this DLL cannot be handed a layout from another
            /// namespace.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_200.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Two ints by value after the struct pointer. Cdecl on x86 means the caller cleans up
            /// the stack after the call. Neither int is validated in managed code before it reaches
            /// the DLL.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_200.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// EntryPoint pins the exported name. The three int arguments are matched by position,
            /// so the call site must keep nCOEbene, nFBNummer, nFBParameterNummer in that order.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_200.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// With a void return and a single ref argument, any result of this export can come
            /// back only as changed fields of the struct the caller passed.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_200.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The DLL receives the address of the caller's int and can write through it. C#
            /// demands the variable be assigned first, so the caller's starting value survives if
            /// nothing is written.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_200.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Declared just like RangeVorrangRegelkreisBestimmen: the struct and an int, both by
            /// reference and both open to being written by native code.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_200.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// MarshalAs(Struct) is written out, as on ReglerKaltstart. The version-200 struct goes
            /// in by reference and carries any changes back to the caller.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_200.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// x64 counterpart of RENVOTIX_200_32. It has the same signatures and only the file name
        /// differs.
        /// </summary>
        internal class RENVOTIX_200_64
        {

            /// <summary>
            /// This class is the one to pick for a 64-bit process on the 200 file. Its first call
            /// loads TV4_RENVOTIX_5576S_x64_200.dll.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_200.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// The struct address is 8 bytes wide on x64. The DLL's writes to it land in the
            /// caller's variable, since the export returns nothing else.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_200.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// A C# int is 32 bits on x64 as well, so both trailing ints keep their size. Values
            /// are forwarded without any range check.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_200.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// The three int arguments are bound by position. A call with the numbers swapped
            /// compiles and silently passes the DLL different values.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_200.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// The only output path is the referenced struct. Because SetLastError stays false, no
            /// Win32 last-error value is captured for this call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_200.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The ref int must be an assigned local or field before the call. Whatever the DLL
            /// stores into it is what the caller reads afterwards.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_200.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Has the same parameter shape as RangeVorrangRegelkreisBestimmen above: the struct
            /// and one int, each by reference.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_200.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Explicit MarshalAs(Struct) on the version-200 struct. The export's effect is visible
            /// only through that struct after the call returns.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_200.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Binds the 240 firmware library for 32-bit processes. Keep RENVOTIXAnbindung_240's
        /// Reglerabbild paired with this file.
        /// </summary>
        internal class RENVOTIX_240_32
        {

            /// <summary>
            /// Loads TV4_RENVOTIX_5576S_x86_240.dll on the first call into any method of this
            /// class. Export lookup uses the EntryPoint string, so a DLL lacking "ReglerKaltstart"
            /// fails with EntryPointNotFoundException at that call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_240.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// Accepts only RENVOTIXAnbindung_240's Reglerabbild, by reference. The native side may
            /// modify it, and the caller sees those changes after return.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_240.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Forwards both ints unchanged and in this order after the struct. Zero or negative
            /// values are passed on as they are, because the managed side performs no range check.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_240.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// The method name matches the export, but only EntryPoint matters for binding. The
            /// three ints are positional, so their order must match nCOEbene, nFBNummer,
            /// nFBParameterNummer.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_240.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// Returns void, so whatever the DLL computes has to be read from the struct
            /// afterwards. No last-error value is captured.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_240.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The DLL can write into the caller's int through the ref. The caller has to assign it
            /// before the call, and it keeps that value if the DLL leaves it alone.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_240.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Has the same contract as RangeVorrangRegelkreisBestimmen in this class: the struct
            /// and one int, both passed by reference.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_240.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// MarshalAs(Struct) is spelled out for the version-240 struct passed by reference.
            /// There is no return value, and the struct carries any result back.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_240.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// x64 twin of RENVOTIX_240_32. It has identical signatures and a different DLL, and Cdecl is
        /// ignored on x64.
        /// </summary>
        internal class RENVOTIX_240_64
        {

            /// <summary>
            /// For the 240 file in a 64-bit process, call this class. Its first call loads
            /// TV4_RENVOTIX_5576S_x64_240.dll, and the ref struct is passed as an 8-byte address.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_240.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// The referenced struct is the only thing that comes back, carrying whatever the x64
            /// DLL wrote into it.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_240.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Both ints stay 32 bits wide on x64. They go to the DLL unchecked and in the order
            /// written.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_240.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// Three same-typed int arguments are bound purely by position, so the caller's
            /// argument order decides which value the DLL sees in each slot.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_240.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// Any output of this export reaches the caller only through the struct. SetLastError
            /// is not set, so last-error values are not captured.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_240.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// Takes an assigned int by reference. The DLL may store a value in it, and the caller
            /// reads that value after the call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_240.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Has the same shape as RangeVorrangRegelkreisBestimmen: the struct and one int, both
            /// by reference.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_240.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// The version-240 struct is passed by reference with MarshalAs(Struct) written out.
            /// Its fields after the call are the export's only output.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_240.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Binds the 230 firmware library for 32-bit processes. The struct must come from
        /// RENVOTIXAnbindung_230.
        /// </summary>
        internal class RENVOTIX_230_32
        {

            /// <summary>
            /// TV4_RENVOTIX_5576S_x86_230.dll is resolved and loaded on the first call through this
            /// class. From then on it stays loaded for the process, and later calls into the class
            /// reuse it.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_230.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// Takes only RENVOTIXAnbindung_230's struct. The compiler rejects a struct from any
            /// other version namespace, which keeps this DLL paired with one layout.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_230.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// The two ints are appended after the struct pointer, in this order, by value. No
            /// validation happens here, so zero and negative values pass straight through.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_230.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// All three trailing ints are positional and of one type. Swapping them at the call
            /// site compiles but changes what the DLL receives.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_230.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// Its only argument is the struct by reference, and nothing is returned, so any result
            /// appears only in that struct's fields.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_230.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The DLL gets the caller's int by address and may write it. C# requires the variable
            /// to hold a value before the call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_230.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Declared the same way as RangeVorrangRegelkreisBestimmen above: the struct and one
            /// int, each by reference.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_230.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// MarshalAs(Struct) is explicit here, as on ReglerKaltstart. The version-230 struct
            /// carries the export's effect back to the caller.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_230.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// x64 counterpart of RENVOTIX_230_32. It has the same signatures and only the file differs.
        /// </summary>
        internal class RENVOTIX_230_64
        {

            /// <summary>
            /// A 64-bit process on the 230 file calls RENVOTIX_230_64.ReglerKaltstart, which loads
            /// TV4_RENVOTIX_5576S_x64_230.dll on first use. A 32-bit process uses RENVOTIX_230_32
            /// instead.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_230.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// Returns nothing, so only the caller's struct, passed here as an 8-byte address,
            /// comes back changed.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_230.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// A C# int stays 32 bits on x64, so both trailing arguments keep their native size.
            /// They are passed without checks.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_230.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// The three ints are matched by position. A swap compiles without warning and sends
            /// the DLL different values.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_230.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// The struct is the only output channel, and no last-error value is captured after
            /// this call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_230.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The caller passes an assigned int by reference. The DLL may overwrite it, and the
            /// new value is visible once the call returns.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_230.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Has the same shape as RangeVorrangRegelkreisBestimmen: the struct and one int, each
            /// by reference and each writable by the DLL.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_230.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Explicit MarshalAs(Struct) on the version-230 struct, which is the export's single
            /// argument and its only channel for output.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_230.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Binds the 250 firmware library for 32-bit processes. Keep RENVOTIXAnbindung_250's
        /// Reglerabbild paired with this file.
        /// </summary>
        internal class RENVOTIX_250_32
        {

            /// <summary>
            /// Loads TV4_RENVOTIX_5576S_x86_250.dll on the first call to any method here.
            /// DllNotFoundException or EntryPointNotFoundException appear at that call if the file
            /// or the export cannot be found.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_250.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// Accepts RENVOTIXAnbindung_250's Reglerabbild only. The native code may change it in
            /// place, and the caller sees those changes after return.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_250.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Both ints go by value after the struct, in this order. Out-of-range values are not
            /// stopped by this binding.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_250.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// EntryPoint fixes the export name independently of the C# method name. The three ints
            /// must be given in the order nCOEbene, nFBNummer, nFBParameterNummer, because the DLL
            /// matches them by position.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_250.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// Returns void, so whatever this export yields shows up only in the struct the caller
            /// passed.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_250.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The DLL may write the caller's int through the ref argument. The variable must be
            /// assigned before the call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_250.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Has the same parameter shape as RangeVorrangRegelkreisBestimmen in this class: the
            /// struct and one int, both passed by reference.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_250.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// MarshalAs(Struct) is spelled out for the version-250 struct. That struct is the only
            /// carrier of results back to the caller.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_250.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// x64 twin of RENVOTIX_250_32. It has identical signatures and a different DLL file.
        /// </summary>
        internal class RENVOTIX_250_64
        {

            /// <summary>
            /// For the 250 file in a 64-bit process, this class is the one to call. The first call
            /// loads TV4_RENVOTIX_5576S_x64_250.dll.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_250.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// Only the referenced struct returns data. The pointer passed for it is 8 bytes on
            /// x64.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_250.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// Both ints keep 32 bits on x64 and reach the DLL unchecked, in the order written.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_250.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// The trailing ints are bound purely by position. Swapping two of them compiles but
            /// changes what the DLL sees.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_250.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// With no return value and SetLastError off, the struct's fields after the call are
            /// the only trace of what the export did.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_250.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// An assigned int goes in by reference, and the DLL may store a new value that the
            /// caller reads afterwards.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_250.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Has the same shape as RangeVorrangRegelkreisBestimmen: the struct and one int, both
            /// by reference.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_250.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// The version-250 struct is passed by reference with MarshalAs(Struct) explicit. Its
            /// contents after the call are the result.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_250.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// Binds the 260 firmware library for 32-bit processes. The struct must come from
        /// RENVOTIXAnbindung_260.
        /// </summary>
        internal class RENVOTIX_260_32
        {

            /// <summary>
            /// TV4_RENVOTIX_5576S_x86_260.dll is loaded on the first call to this class. A missing
            /// file fails at that point with DllNotFoundException rather than at program start.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_260.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// The parameter type is RENVOTIXAnbindung_260's Reglerabbild. A struct from another
            /// version namespace will not compile here.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_260.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// The two ints follow the struct by value and in this order. No managed-side range
            /// check runs before the DLL gets them.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_260.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// The DLL reads the three ints by position: nCOEbene, then nFBNummer, then
            /// nFBParameterNummer. The call site must keep that order, because the compiler cannot
            /// tell them apart.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_260.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// The export is void and takes only the struct, so that struct is where any result
            /// appears.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_260.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// The ref int must be assigned before the call, and the DLL can replace its value
            /// through the pointer it receives.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_260.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Has the same shape as RangeVorrangRegelkreisBestimmen here: the struct and one int,
            /// both by reference.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_260.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// MarshalAs(Struct) is explicit for the version-260 struct. The struct carries the
            /// export's results back to the caller.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x86_260.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);
        }

        /// <summary>
        /// x64 counterpart of RENVOTIX_260_32. It has the same signatures and only the file differs, and
        /// Cdecl has no effect on x64.
        /// </summary>
        internal class RENVOTIX_260_64
        {

            /// <summary>
            /// For the 260 file in a 64-bit process, call this class. Its first call loads
            /// TV4_RENVOTIX_5576S_x64_260.dll and passes the struct as an 8-byte address.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_260.dll", EntryPoint = "ReglerKaltstart"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void ReglerKaltstart([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);


            /// <summary>
            /// Only the caller's struct comes back changed, since the export returns void.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_260.dll", EntryPoint = "AnlageAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void AnlageAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);

            /// <summary>
            /// A C# int is 32 bits on x64 too, so both trailing arguments are forwarded at their
            /// usual size and without checks.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_260.dll", EntryPoint = "FBAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer);

            /// <summary>
            /// The three ints are positional and share one type, so their order at the call site
            /// alone decides what the DLL receives.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_260.dll", EntryPoint = "FBParameterAendern"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void FBParameterAendern(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);

            /// <summary>
            /// The struct is the only output, and no Win32 last error is recorded for this call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_260.dll", EntryPoint = "GetVerriegelungen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetVerriegelungen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler);

            /// <summary>
            /// Takes an assigned int by reference. The DLL may overwrite it, and the caller reads
            /// the new value after the call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_260.dll", EntryPoint = "RangeVorrangRegelkreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// Has the same shape as RangeVorrangRegelkreisBestimmen: the struct and one int, both
            /// by reference.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_260.dll", EntryPoint = "RangeFerienKreisBestimmen"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void RangeFerienKreisBestimmen(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise);


            /// <summary>
            /// The version-260 struct is passed by reference with MarshalAs(Struct) spelled out.
            /// Its fields after return are the export's only output.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(@".\TV4_RENVOTIX_5576S_x64_260.dll", EntryPoint = "Versionskonvertierung"
                                                                                    , CharSet = System.Runtime.InteropServices.CharSet.Unicode
                                                                                    , CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void Versionskonvertierung([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler);
        }

    }



}
