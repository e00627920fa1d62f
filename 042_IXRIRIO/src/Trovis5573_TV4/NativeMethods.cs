/*
 * Declares platform-invoke bindings to a family of native libraries, one pair of classes for each
 * of thirteen releases from 2.00 to 3.09. Within each pair, one class binds the x86 DLL and the
 * other binds the x64 DLL of that release. Every class exposes the same eight void entry points.
 * All input and output travel through a ref to that release's Reglerabbild struct, plus by-value
 * ints and, for the two Range methods, a ref int. The using aliases give each release's struct its
 * own short name, so every class is tied at compile time to exactly one struct type.
 */
using System.Runtime.InteropServices;
using Reglerabbild_309 = IXRIRIO.RENVOTIXAnbindung_309.RENVOTIXAnbindung.Reglerabbild;
using Reglerabbild_308 = IXRIRIO.RENVOTIXAnbindung_308.RENVOTIXAnbindung.Reglerabbild;
using Reglerabbild_306 = IXRIRIO.RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild;
using Reglerabbild_305 = IXRIRIO.RENVOTIXAnbindung_305.RENVOTIXAnbindung.Reglerabbild;
using Reglerabbild_302 = IXRIRIO.RENVOTIXAnbindung_302.RENVOTIXAnbindung.Reglerabbild;
using Reglerabbild_300 = IXRIRIO.RENVOTIXAnbindung_300.RENVOTIXAnbindung.Reglerabbild;
using Reglerabbild_260 = IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild;
using Reglerabbild_250 = IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild;
using Reglerabbild_240 = IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild;
using Reglerabbild_230 = IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild;
using Reglerabbild_220 = IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild;
using Reglerabbild_210 = IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild;
using Reglerabbild_200 = IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild;

namespace IXRIRIO.Trovis5573_TV4
{
   /// <summary>
   /// Holds no members of its own. It only groups the nested binding classes, so every call site
   /// names both the release and the bitness, as in NativeMethods.RENVOTIX_305_64.AnlageAendern(ref
   /// abbild). Nothing here picks a class automatically. The caller has to choose the nested class
   /// whose release matches the struct it holds and whose suffix matches the running process.
   /// Because the nested classes are internal, these bindings are reachable only from within this
   /// assembly.
   /// </summary>
   internal static class NativeMethods
   {
   #region RENVOTIX version 3.09
      /// <summary>
      /// Binds release 3.09 through the x86 DLL, so it is usable only from a 32-bit process. A
      /// 64-bit process that calls any method here gets BadImageFormatException, because a 32-bit
      /// DLL cannot be loaded into it. Cdecl matters on x86: the caller removes the arguments from
      /// the stack after the call. If the native functions were built with a different convention,
      /// the stack would be left unbalanced after each call. It shares Reglerabbild_309 with
      /// RENVOTIX_309_64, so one struct instance can be handed to whichever of the two matches the
      /// process.
      /// </summary>
      internal class RENVOTIX_309_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_309 Regler
         );


         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_309 Regler
         );


         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_309 pstRegler,
            int nCOEbene,
            int nFBNummer
         );


         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_309 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );


         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_309 pstRegler
         );


         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_309 pstRegler,
            ref int nRegelkreise
         );


         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_309 pstRegler,
            ref int nRegelkreise
         );


         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_309 Regler
         );
      }
      /// <summary>
      /// Same eight entry points as RENVOTIX_309_32, bound to the x64 DLL and usable only from a 64-bit
      /// process. A 32-bit process that calls here fails with BadImageFormatException on the first
      /// call. On x64 Windows there is one calling convention, so the Cdecl setting has no effect
      /// in this class. The int parameters stay 32 bits wide on both platforms. Only the pointer
      /// the library receives for each ref argument widens to 64 bits.
      /// </summary>
      internal class RENVOTIX_309_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_309 Regler
         );


         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_309 Regler
         );


         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_309 pstRegler,
            int nCOEbene,
            int nFBNummer
         );


         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_309 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );


         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_309 pstRegler
         );


         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_309 pstRegler,
            ref int nRegelkreise
         );


         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_309 pstRegler,
            ref int nRegelkreise
         );


         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_309.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_309 Regler
         );
      }
      #endregion 3.09

      #region RENVOTIX version 3.08
      /// <summary>
      /// Binds release 3.08 through the x86 DLL. Every entry point returns void, so no call here
      /// yields a status code or error value. Whatever the library produces comes back only through
      /// the Reglerabbild_308 passed by ref, or through nRegelkreise for the two Range methods. A
      /// caller that needs to know whether a call succeeded can only inspect the struct afterwards.
      /// A fault inside the native code does not turn into a return value the managed side could
      /// test.
      /// </summary>
      internal class RENVOTIX_308_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_308 Regler
         );


         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_308 Regler
         );


         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_308 pstRegler,
            int nCOEbene,
            int nFBNummer
         );


         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_308 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );


         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_308 pstRegler
         );


         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_308 pstRegler,
            ref int nRegelkreise
         );


         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_308 pstRegler,
            ref int nRegelkreise
         );


         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_308 Regler
         );
      }
      /// <summary>
      /// Binds release 3.08 through the x64 DLL. Platform invoke binds lazily: the DLL is loaded at
      /// the first call to any method of this class, not when the class is first referenced. If the
      /// file is absent, that first call throws DllNotFoundException. Each entry point is also
      /// resolved on its own first call. An export missing from the DLL makes only that one method
      /// throw EntryPointNotFoundException, while the other seven keep working.
      /// </summary>
      internal class RENVOTIX_308_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_308 Regler
         );


         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_308 Regler
         );


         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_308 pstRegler,
            int nCOEbene,
            int nFBNummer
         );


         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_308 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );


         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_308 pstRegler
         );


         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_308 pstRegler,
            ref int nRegelkreise
         );


         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_308 pstRegler,
            ref int nRegelkreise
         );


         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_308.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_308 Regler
         );
      }
      #endregion 3.08

      #region RENVOTIX version 3.06
      /// <summary>
      /// Binds release 3.06 through the x86 DLL. Every struct parameter is declared ref, so the
      /// native function receives the address of the caller's Reglerabbild_306 and can both read
      /// and write it. Anything it writes is what the caller sees in that variable once the call
      /// returns. C# accepts only a variable here, such as a local, field or array element, and
      /// rejects a property. Code that holds the struct behind a property therefore has to copy it
      /// into a local, call, and then assign it back.
      /// </summary>
      internal class RENVOTIX_306_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_306 Regler
         );


         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_306 Regler
         );


         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_306 pstRegler,
            int nCOEbene,
            int nFBNummer
         );


         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_306 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );


         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_306 pstRegler
         );


         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_306 pstRegler,
            ref int nRegelkreise
         );


         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_306 pstRegler,
            ref int nRegelkreise
         );


         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_306 Regler
         );
      }
      /// <summary>
      /// Binds release 3.06 through the x64 DLL. It uses the same managed Reglerabbild_306 type as
      /// RENVOTIX_306_32. Any change to that struct's declaration, whether field order, types or
      /// layout attributes, therefore changes the memory that both the x86 and the x64 DLL of 3.06
      /// receive, and both must still accept it. The methods and parameters match the x86 class
      /// exactly. A caller that switches between the two classes by process bitness can keep the
      /// same call code and swap only the class name.
      /// </summary>
      internal class RENVOTIX_306_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_306 Regler
         );


         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_306 Regler
         );


         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_306 pstRegler,
            int nCOEbene,
            int nFBNummer
         );


         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_306 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );


         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_306 pstRegler
         );


         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_306 pstRegler,
            ref int nRegelkreise
         );


         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_306 pstRegler,
            ref int nRegelkreise
         );


         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_306.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_306 Regler
         );
      }
      #endregion 3.06

      #region RENVOTIX version 3.05
      /// <summary>
      /// Binds release 3.05 through the x86 DLL. FBAendern and FBParameterAendern forward their
      /// ints by value, and no managed code checks them. A call like FBParameterAendern(ref abbild,
      /// 2, 5, 3) hands the library the struct's address followed by 2 as nCOEbene, 5 as nFBNummer
      /// and 3 as nFBParameterNummer, in that order. Negative or out-of-range numbers reach the
      /// native code unchanged. What happens with them depends solely on the library.
      /// </summary>
      internal class RENVOTIX_305_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_305 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_305 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_305 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_305 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_305 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_305 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_305 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_305 Regler
         );
      }

      /// <summary>
      /// Binds release 3.05 through the x64 DLL. RangeVorrangRegelkreisBestimmen and
      /// RangeFerienKreisBestimmen take nRegelkreise by ref, so C# requires the variable to be
      /// assigned before the call. With int n = 0; RangeFerienKreisBestimmen(ref abbild, ref n);
      /// the library receives the address of n. After the call, n holds whatever the library stored
      /// there, or still 0 if it stored nothing. The same int and struct are both visible to the
      /// library during the call.
      /// </summary>
      internal class RENVOTIX_305_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_305 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_305 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_305 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_305 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_305 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_305 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_305 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_305.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_305 Regler
         );
      }
      #endregion 3.05

      #region RENVOTIX version 3.02
      /// <summary>
      /// Binds release 3.02 through the x86 DLL. Only ReglerKaltstart and Versionskonvertierung
      /// mark their struct parameter with MarshalAs(UnmanagedType.Struct). The other six entry
      /// points pass the same Reglerabbild_302 with no MarshalAs attribute. That difference is
      /// repeated identically in every class of this file. An entry point added to this class
      /// should copy the attributes of its counterparts in the other classes, so that all releases
      /// and bitnesses declare it the same way.
      /// </summary>
      internal class RENVOTIX_302_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_302 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_302 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_302 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_302 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_302 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_302 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_302 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_302 Regler
         );
      }

      /// <summary>
      /// Binds release 3.02 through the x64 DLL. CharSet.Unicode governs how string and char
      /// arguments are marshaled. None of the parameters here are strings or chars, since they are
      /// only a struct, ints and an int by ref. The setting therefore does not change how any
      /// argument is converted on the way in or out. Whatever text the Reglerabbild_302 struct may
      /// hold is marshaled according to that struct's own declaration, not according to this
      /// attribute.
      /// </summary>
      internal class RENVOTIX_302_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_302 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_302 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_302 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_302 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_302 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_302 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_302 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_302.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_302 Regler
         );
      }
      #endregion 3.02

      #region RENVOTIX version 3.00
      /// <summary>
      /// Binds release 3.00 through the x86 DLL. Reglerabbild_300 is an alias for a struct in the
      /// release-3.00 namespace, and the struct of every other release is a distinct type. Passing,
      /// for example, a Reglerabbild_302 to a method here is therefore a compile error, not a
      /// runtime mismatch. This matching between struct and DLL holds only as far as these aliases
      /// point to the intended namespaces. A wrong alias at the top of the file would silently pair
      /// a DLL with another release's layout.
      /// </summary>
      internal class RENVOTIX_300_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_300 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_300 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_300 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_300 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_300 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_300 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_300 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_300 Regler
         );
      }

      /// <summary>
      /// Binds release 3.00 through the x64 DLL. The eight method names are identical in every
      /// class of this file. The class name written at the call site is the only thing that decides
      /// which release and bitness are reached. NativeMethods.RENVOTIX_300_64.GetVerriegelungen(ref
      /// abbild) loads the x64 file of 3.00, whereas the same call through RENVOTIX_300_32 loads
      /// the x86 file. Copying call code between releases means changing both the class name and
      /// the struct type.
      /// </summary>
      internal class RENVOTIX_300_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_300 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_300 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_300 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_300 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_300 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_300 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_300 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_300.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_300 Regler
         );
      }
      #endregion 3.00

      #region RENVOTIX version 2.60
      /// <summary>
      /// Binds release 2.60 through the x86 DLL. Each DllImport repeats the full file name. The
      /// names follow one pattern and differ between classes only in the x86 or x64 token and the
      /// three release digits. Renaming or moving the file therefore means editing all eight
      /// attributes of the class, since a single stale attribute leaves that one method pointing at
      /// the old file. The path begins with .\, so it is a relative path and not a bare module
      /// name.
      /// </summary>
      internal class RENVOTIX_260_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_260 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_260 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_260 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_260 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_260 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_260 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_260 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_260 Regler
         );
      }

      /// <summary>
      /// Binds release 2.60 through the x64 DLL. It mirrors RENVOTIX_260_32 method for method. An
      /// entry point added, removed or re-declared in one of the two classes needs the same change
      /// in the other. Otherwise code that chooses the class by process bitness compiles for one
      /// bitness and fails to compile for the other. The pair must also stay in step with the
      /// struct, because both bind Reglerabbild_260.
      /// </summary>
      internal class RENVOTIX_260_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_260 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_260 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_260 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_260 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_260 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_260 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_260 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_260.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_260 Regler
         );
      }
      #endregion 2.60

      #region RENVOTIX version 2.50
      /// <summary>
      /// Binds release 2.50 through the x86 DLL. Every member is a static extern with no managed
      /// body, and the class declares no instance members, so nothing here needs an instance to be
      /// called. Calls go straight from the caller's frame into the DLL, and no managed wrapper
      /// code runs in between. Any logging, validation or error handling around these calls has to
      /// be written by the caller.
      /// </summary>
      internal class RENVOTIX_250_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_250 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_250 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_250 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_250 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_250 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_250 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_250 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_250 Regler
         );
      }

      /// <summary>
      /// Binds release 2.50 through the x64 DLL. Versionskonvertierung takes a single
      /// Reglerabbild_250 by ref and no second struct. Whatever it reads and whatever it produces
      /// therefore live in that one struct instance. After the call, the caller's variable holds
      /// the converted content in place, and no separate copy of the earlier content is kept. A
      /// caller that needs the earlier state has to copy the struct before calling.
      /// </summary>
      internal class RENVOTIX_250_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_250 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_250 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_250 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_250 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_250 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_250 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_250 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_250.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_250 Regler
         );
      }
      #endregion 2.50

      #region RENVOTIX version 2.40
      /// <summary>
      /// Binds release 2.40 through the x86 DLL. Under Cdecl on x86, a call to FBParameterAendern
      /// pushes the struct's address and the three ints. That is four 4-byte values, or 16 bytes,
      /// and the caller pops those 16 bytes after the call returns. RangeVorrangRegelkreisBestimmen
      /// pushes two addresses, or 8 bytes. If the native declaration ever takes a different number
      /// or size of arguments, the 32-bit stack is left misaligned by the difference.
      /// </summary>
      internal class RENVOTIX_240_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_240 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_240 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_240 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_240 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_240 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_240 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_240 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_240 Regler
         );
      }

      /// <summary>
      /// Binds release 2.40 through the x64 DLL. Under the x64 Windows convention, the first four
      /// integer or pointer arguments travel in registers. All four arguments of
      /// FBParameterAendern, the struct's address and three ints, therefore fit in registers, and
      /// every other entry point here has fewer. No argument of this class is passed on the stack.
      /// Calls keep working even if the native side's declared convention differs, as long as the
      /// argument order and types match.
      /// </summary>
      internal class RENVOTIX_240_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_240 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_240 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_240 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_240 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_240 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_240 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_240 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_240.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_240 Regler
         );
      }
      #endregion 2.40

      #region RENVOTIX version 2.30
      /// <summary>
      /// Binds release 2.30 through the x86 DLL. Each class names its own file, so calling into
      /// 2.30 loads only the 2.30 x86 file and none of the other releases. Because the file names
      /// differ, several releases can be loaded into one process side by side, each as a separate
      /// module. The export names are the same in each, and binding through a different class
      /// reaches a different module.
      /// </summary>
      internal class RENVOTIX_230_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_230 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_230 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_230 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_230 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_230 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_230 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_230 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_230 Regler
         );
      }

      /// <summary>
      /// Binds release 2.30 through the x64 DLL. RangeVorrangRegelkreisBestimmen and
      /// RangeFerienKreisBestimmen have identical signatures, a Reglerabbild_230 by ref and an int
      /// by ref. Calling one where the other was meant compiles without any warning, and only the
      /// library's behavior tells them apart. Take care with those two names when editing call
      /// sites, and when adding an entry point with the same signature.
      /// </summary>
      internal class RENVOTIX_230_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_230 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_230 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_230 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_230 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_230 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_230 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_230 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_230.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_230 Regler
         );
      }
      #endregion 2.30

      #region RENVOTIX version 2.20
      /// <summary>
      /// Binds release 2.20 through the x86 DLL. The ints of FBAendern and FBParameterAendern are
      /// positional and all of type int. Swapping nCOEbene and nFBNummer at a call site still
      /// compiles and simply sends each number to the other slot. FBAendern(ref abbild, 4, 1)
      /// passes 4 as nCOEbene and 1 as nFBNummer, while FBAendern(ref abbild, 1, 4) sends the
      /// reverse, which the library sees as a different request.
      /// </summary>
      internal class RENVOTIX_220_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_220 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_220 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_220 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_220 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_220 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_220 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_220 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_220 Regler
         );
      }

      /// <summary>
      /// Binds release 2.20 through the x64 DLL. ReglerKaltstart, AnlageAendern, GetVerriegelungen
      /// and Versionskonvertierung take nothing but the Reglerabbild_220. Any input those calls
      /// need must already be set in the struct before the call, and their only output is what they
      /// write back into it. The same variable can be passed through several of these calls in a
      /// row, each call seeing what the previous ones left in it.
      /// </summary>
      internal class RENVOTIX_220_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_220 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_220 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_220 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_220 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_220 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_220 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_220 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_220.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_220 Regler
         );
      }
      #endregion 2.20

      #region RENVOTIX version 2.10
      /// <summary>
      /// The digits in the class name carry the release without its dot, and the suffix carries the
      /// bitness. RENVOTIX_210_32 binds release 2.10 through the x86 DLL, and RENVOTIX_210_64 binds it
      /// through the x64 DLL.
      /// </summary>
      internal class RENVOTIX_210_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_210 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_210 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_210 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_210 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_210 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_210 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_210 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_210 Regler
         );
      }

      /// <summary>
      /// Counterpart of RENVOTIX_210_32 for a 64-bit process, bound to the x64 DLL of release 2.10 and
      /// the same Reglerabbild_210 struct.
      /// </summary>
      internal class RENVOTIX_210_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_210 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_210 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_210 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_210 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_210 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_210 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_210 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_210.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_210 Regler
         );
      }
      #endregion 2.10

      #region RENVOTIX version 2.00
      /// <summary>
      /// Binds release 2.00, the earliest release in this file, through the x86 DLL. It uses
      /// Reglerabbild_200 and offers the same eight entry points as every later release. Moving
      /// from 2.00 to any later release at a call site changes the DLL, the struct type and the
      /// class name together. A value of one release's struct cannot be handed unchanged to another
      /// release's class; a caller that must move data between releases has to fill the other
      /// release's struct itself.
      /// </summary>
      internal class RENVOTIX_200_32
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_200 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_200 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_200 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_200 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_200 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_200 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_200 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x86_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_200 Regler
         );
      }

      /// <summary>
      /// Counterpart of RENVOTIX_200_32 for a 64-bit process, bound to the x64 DLL of release 2.00 and
      /// the same Reglerabbild_200 struct.
      /// </summary>
      internal class RENVOTIX_200_64
      {
         //Regler Kaltstart
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void ReglerKaltstart
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_200 Regler
         );



         //Anlage ändern
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void AnlageAendern
         (
            ref Reglerabbild_200 Regler
         );



         //Funktionsblock hinzufügen oder löschen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBAendern
         (
            ref Reglerabbild_200 pstRegler,
            int nCOEbene,
            int nFBNummer
         );



         //Funktionsblock parametrieren
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void FBParameterAendern
         (
            ref  Reglerabbild_200 pstRegler,
            int nCOEbene,
            int nFBNummer,
            int nFBParameterNummer
         );



         //Verriegelungen abrufen
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void GetVerriegelungen
         (
            ref Reglerabbild_200 pstRegler
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Vorrang)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeVorrangRegelkreisBestimmen
         (
            ref Reglerabbild_200 pstRegler,
            ref int nRegelkreise
         );



         //Funktionsblöcke nach Range durchsuchen und ordnen (Ferienkreise)
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void RangeFerienKreisBestimmen
         (
            ref Reglerabbild_200 pstRegler,
            ref int nRegelkreise
         );



         //Reglerapplikation versionskonvertierung
         [DllImport(@".\TV4_RENVOTIX_5573S_x64_200.dll",
            CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
         public static extern void Versionskonvertierung
         (
            [MarshalAs(UnmanagedType.Struct)]ref Reglerabbild_200 Regler
         );
      }
      #endregion 2.00
   }
}
