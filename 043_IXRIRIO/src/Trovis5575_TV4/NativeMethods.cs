/*
 * Declares platform-invoke bindings to seven numbered versions of one native library, _200 to
 * _260, each in an x86 and an x64 build, as fourteen nested classes of static extern methods.
 * Every class exposes the same eight exports with the same argument order. Only the DLL file name
 * and the RENVOTIXAnbindung_nnn struct type differ between classes. No entry returns a value, so
 * results come back only through the caller's Reglerabbild and, for the two Range entries, through
 * a ref int. Nothing here chooses among the classes: a caller picks the pair by struct version and
 * the class within it by process bitness, then keeps using the struct type that class names.
 */
using System;
using System.Runtime.InteropServices;

namespace IXRIRIO.Trovis5575_TV4
{
	/// <summary>
	/// Static, so it can't be instantiated and only groups the nested binding classes. It has no
	/// access modifier, so like the nested classes it is internal and reachable only from this
	/// assembly. The runtime resolves each DLL and each export the first time a given extern method
	/// is called, not when this type is first touched.
	/// </summary>
	static class NativeMethods
	{
		/// <summary>
		/// Binds the x86 build of the _220 library to RENVOTIXAnbindung_220 structs. A 64-bit process
		/// cannot load an x86 DLL and fails with BadImageFormatException on the first call. The
		/// caller must therefore choose the _32 or _64 class that matches the bitness of the
		/// running process, and the _220 pair that matches the struct it holds.
		/// </summary>
		internal class RENVOTIX_220_32
		{
			/// <summary>
			/// Each Reglerabbild is passed by ref so the native code can write its results back
			/// into the caller's struct. The struct type must come from the RENVOTIXAnbindung namespace
			/// with the same number as the DLL. Its managed layout must match what that library
			/// build expects. The runtime cannot check this, and a mismatch makes the native side
			/// read and write at the wrong offsets. MarshalAs(UnmanagedType.Struct) is already the
			/// default for a value type, so these entries marshal the same as the ones without it.
			/// Int32 and int are the same type.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			/// <summary>
			/// EntryPoint is set explicitly, so renaming this managed method keeps it bound to the
			/// same export. Cdecl means the caller removes the arguments from the stack after the
			/// call. In a 32-bit process, a declaration that disagrees with the export's real
			/// convention leaves the stack unbalanced after every call.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			/// <summary>
			/// Takes two more ints by value than AnlageAendern5575, placed ahead of nIst5575_8. All
			/// of them are plain Int32, so the compiler can't catch swapped arguments: passing
			/// nFBNummer where nCOEbene belongs compiles and delivers the values to the wrong
			/// native parameters.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			/// <summary>
			/// Same leading arguments as FBAendern5575, with nFBParameterNummer inserted just
			/// before nIst5575_8. A call site moved from one entry to the other must add or drop
			/// that argument in exactly this position.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			/// <summary>
			/// Declared void like every entry here, so the call itself reports no status. Whatever
			/// it produces has to be read out of the struct after it returns.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			/// <summary>
			/// nRegelkreise is passed by ref, so it goes both in and out. C# requires the caller to
			/// assign it before the call, and the native code may overwrite it. For example, a
			/// caller that sets it to 0 and reads it afterwards sees what the DLL wrote, or still 0
			/// if the DLL wrote nothing.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// Has exactly the same parameter list as RangeVorrangRegelkreisBestimmen5575, so
			/// calling one in place of the other compiles without any warning. Only the EntryPoint
			/// string and the method name tell the two apart.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// Works in place on the struct passed. The result is laid out as this class's
			/// RENVOTIXAnbindung_220 type, so the caller must hold the struct for the version it is
			/// converting to.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x64 build of the _220 library. It has the same entry points and signatures as
		/// RENVOTIX_220_32, and only the DLL file differs. Both classes share the RENVOTIXAnbindung_220
		/// struct type, so a struct prepared for one can be passed to the other.
		/// </summary>
		internal class RENVOTIX_220_64
		{
			/// <summary>
			/// In a 64-bit Windows process there is a single native calling convention and Cdecl is
			/// ignored, so the value only matters in the x86 classes. The same export names as in
			/// RENVOTIX_220_32 are looked up in a different file, so the two declarations coexist
			/// without clashing.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			/// <summary>
			/// A ref argument must be a variable, so a Reglerabbild held in a property can't be
			/// passed here directly. The caller needs a local or field, and must assign it back to
			/// the property if that property is where the struct lives.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			/// <summary>
			/// Int32 is four bytes in both 32- and 64-bit processes, so the integer parameters keep
			/// the same declaration here as in RENVOTIX_220_32.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			/// <summary>
			/// If Reglerabbild is not blittable, the marshaller copies it to native memory before
			/// the call and back into the caller's variable afterwards. Changes made by the DLL
			/// then become visible only once the call has returned.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			/// <summary>
			/// If the DLL file can't be found when this or any other member is first called, the
			/// runtime throws DllNotFoundException. A file that loads but doesn't export this name
			/// gives EntryPointNotFoundException instead.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			/// <summary>
			/// CharSet.Unicode has nothing to act on in these signatures, because no parameter is a
			/// string or char. Any string fields inside Reglerabbild follow the struct's own
			/// StructLayout and MarshalAs settings, not this attribute.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// The method is declared void, so its result comes back through nRegelkreise and the
			/// struct rather than a return value, exactly as in the x86 twin.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// If Reglerabbild contains IntPtr or pointer fields, its native size and offsets
			/// differ between 32- and 64-bit processes, even though this class and RENVOTIX_220_32
			/// name the same managed type.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_220.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x86 build of the _210 library, bound to RENVOTIXAnbindung_210 structs. It has the same eight
		/// entry points and argument order as the other classes.
		/// </summary>
		internal class RENVOTIX_210_32
		{
			/// <summary>
			/// Binds the same export name as the _220 classes, but in
			/// TV4_RENVOTIX_5575S_x86_210.dll. Each file loads as its own module, so this DLL and
			/// the _220 x86 DLL can both be loaded in one 32-bit process without their identical
			/// export names colliding.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			/// <summary>
			/// The parameter is the _210 Reglerabbild, so the compiler rejects a struct of any
			/// other version here. That type check is what keeps a struct paired with its matching
			/// library build.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			/// <summary>
			/// nCOEbene, nFBNummer and nIst5575_8 are copied by value, so nothing the DLL does to
			/// them reaches the caller's variables.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			/// <summary>
			/// The four ints follow the struct in the order nCOEbene, nFBNummer,
			/// nFBParameterNummer, nIst5575_8. The native side reads them by position, so only
			/// their order matters at run time, not the names given here.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			/// <summary>
			/// Shares its two-argument shape with ReglerKaltstart5575, AnlageAendern5575 and
			/// Versionskonvertierung5575. A call aimed at the wrong one of these four compiles and
			/// runs against the struct.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			/// <summary>
			/// Because the int is passed by ref, it must be a variable, not a constant or
			/// expression. A caller that only wants the struct result still has to supply one.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// Each extern method binds to its export the first time it is called. A missing export
			/// here surfaces only when this method runs, even if the other _210 x86 entries already
			/// work.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// Declared void, so the call gives no sign of whether the conversion changed anything.
			/// Only the struct's contents afterwards show the result.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x64 build of the _210 library. It has the same entry points as RENVOTIX_210_32 and takes the
		/// same RENVOTIXAnbindung_210 struct.
		/// </summary>
		internal class RENVOTIX_210_64
		{
			/// <summary>
			/// IntPtr.Size reads 8 in a 64-bit process, the only kind that can load this x64 file,
			/// and 4 in a 32-bit process, which needs RENVOTIX_210_32 instead.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			/// <summary>
			/// The argument list matches the x86 class exactly, so the same call site works with
			/// either class once the class name is switched.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			/// <summary>
			/// nCOEbene, nFBNummer and nFBParameterNummer are passed unchanged. No managed check
			/// sits between caller and export, so any Int32, including zero and negatives, reaches
			/// the DLL as given.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			/// <summary>
			/// Apart from nIst5575_8 by value, only the struct carries data in or out. Any state
			/// this call needs must already be in the struct the caller passes.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			/// <summary>
			/// Uses the _210 struct and the x64 file. Switching to RENVOTIX_210_32 changes nothing
			/// in the arguments, only which file is loaded.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// ref passes the caller's variable itself. If the native code leaves nRegelkreise
			/// untouched, the caller's value is still there after the call.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// The conversion overwrites the caller's variable with no separate output argument.
			/// The pre-call contents survive only if the caller first copies the struct, for
			/// example with var before = regler, which copies the whole value type.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_210.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x86 build of the _200 library, bound to RENVOTIXAnbindung_200 structs. It has the same eight
		/// entry points and argument order as the other classes.
		/// </summary>
		internal class RENVOTIX_200_32
		{
			/// <summary>
			/// This is a 32-bit file, so here Cdecl decides that the managed caller removes the
			/// arguments from the stack after each call returns.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			/// <summary>
			/// Takes the _200 struct. Each RENVOTIXAnbindung namespace defines its own Reglerabbild
			/// type, and these types don't convert into one another implicitly, even when their
			/// fields look alike.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			/// <summary>
			/// The three leading ints are the same as in every other class, so call sites can move
			/// between versions with only the class name and the struct type changed.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			/// <summary>
			/// nFBParameterNummer sits third among the ints. No shorter overload of this name
			/// exists in the class, so a call with only three ints does not compile.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			/// <summary>
			/// As with every entry here, a file missing at run time surfaces only when a method is
			/// first called, not when the class is merely referenced.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			/// <summary>
			/// Both Range entries write through nRegelkreise. If one int variable is reused for
			/// both calls, the second call can overwrite the first result unless it is copied out
			/// between them.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// After the call the struct holds data in the _200 layout. Nothing in these
			/// declarations records which conversion was run, so the caller has to keep track of
			/// it.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x64 build of the _200 library. It has the same entry points as RENVOTIX_200_32 and takes the
		/// same RENVOTIXAnbindung_200 struct.
		/// </summary>
		internal class RENVOTIX_200_64
		{
			/// <summary>
			/// Matches RENVOTIX_200_32 in every detail except the file name. An edit to one class's
			/// signatures must be carried over to the other, or the pair stops being
			/// interchangeable.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			/// <summary>
			/// The struct is passed by reference rather than by value. A by-value declaration would
			/// hand the DLL a copy, and its changes would be lost on return.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			/// <summary>
			/// The struct parameter is named pstRegler here but Regler in AnlageAendern5575. The
			/// names make no difference to marshalling or to callers that use positional arguments.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			/// <summary>
			/// nRegelkreise is still marshalled as the address of a four-byte int in this 64-bit
			/// build. Only the address itself is eight bytes.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// In a 64-bit process this is the only _200 conversion entry that can be called.
			/// Versionskonvertierung5575 in RENVOTIX_200_32 binds the x86 file instead.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_200.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x86 build of the _240 library, bound to RENVOTIXAnbindung_240 structs. It has the same eight
		/// entry points and argument order as the other classes.
		/// </summary>
		internal class RENVOTIX_240_32
		{
			/// <summary>
			/// The classes are not in numeric order: _240 follows _200 and precedes _230. Each
			/// class is found by its numeric suffix, not by its position in the file.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			/// <summary>
			/// Because the struct is passed by ref, a caller holding it in an array element can
			/// pass that element directly, and the DLL writes into the array slot itself.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			/// <summary>
			/// Every int here is passed by value. Across all eight entries, only the struct and the
			/// Range entries' nRegelkreise ever carry data back to the caller.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			/// <summary>
			/// Export names are matched exactly, including case, because Windows export lookup is
			/// case-sensitive. A typo in the EntryPoint string compiles and fails only at the first
			/// call.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// Data held in a struct of another version can't be passed here directly, because the
			/// compiler rejects any struct but the _240 type. It must first be put into a _240
			/// value.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x64 build of the _240 library. It has the same entry points as RENVOTIX_240_32 and takes the
		/// same RENVOTIXAnbindung_240 struct.
		/// </summary>
		internal class RENVOTIX_240_64
		{
			/// <summary>
			/// Each of the eight entries names TV4_RENVOTIX_5575S_x64_240.dll separately. Renaming
			/// the file means changing all eight strings, or the unchanged ones keep asking for the
			/// old name.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			/// <summary>
			/// nRegelkreise is passed by address and is pinned or copied only for the duration of
			/// the call. The DLL must not keep that address after returning, because the runtime
			/// may move or free the managed variable.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_240.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x86 build of the _230 library, bound to RENVOTIXAnbindung_230 structs. It has the same eight
		/// entry points and argument order as the other classes.
		/// </summary>
		internal class RENVOTIX_230_32
		{
			/// <summary>
			/// Every extern here is static, so calls are written as
			/// RENVOTIX_230_32.ReglerKaltstart5575(ref regler, n) and need no instance of the
			/// class.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			/// <summary>
			/// nIst5575_8 is the final argument of every entry in every class, so it is always the
			/// last value at a call site, whatever the entry.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// A plain synchronous call: the managed thread waits until the DLL returns before it
			/// can read the converted struct.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x64 build of the _230 library. It has the same entry points as RENVOTIX_230_32 and takes the
		/// same RENVOTIXAnbindung_230 struct.
		/// </summary>
		internal class RENVOTIX_230_64
		{
			/// <summary>
			/// Opens TV4_RENVOTIX_5575S_x64_230.dll on first use. These declarations offer no way
			/// to unload it, so it stays loaded for the rest of the process.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			/// <summary>
			/// Passing the same struct variable to several calls in a row accumulates their
			/// effects, because each call works on the caller's variable rather than on a fresh
			/// copy.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			/// <summary>
			/// Five arguments in all. The struct address and the first three ints go in registers
			/// under the Windows x64 convention and nIst5575_8 goes on the stack, but the managed
			/// declaration is the same as in the x86 class.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_230.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x86 build of the _250 library, bound to RENVOTIXAnbindung_250 structs. It has the same eight
		/// entry points and argument order as the other classes.
		/// </summary>
		internal class RENVOTIX_250_32
		{
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			/// <summary>
			/// Takes the _250 struct. A ref to a value type can never be null, so these
			/// declarations have no way to hand the DLL a null struct pointer.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			/// <summary>
			/// Apart from nFBParameterNummer, the ints match FBAendern5575 in name and order, so
			/// both calls can share the same nCOEbene and nFBNummer values.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			/// <summary>
			/// nRegelkreise is a ref argument, so it can't be a property or a readonly field. It
			/// must be a local, a writable field or an array element.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// Works in a 32-bit process against the _250 file. The struct passed must be the _250
			/// type, whatever version its data was read in.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x64 build of the _250 library. It has the same entry points as RENVOTIX_250_32 and takes the
		/// same RENVOTIXAnbindung_250 struct.
		/// </summary>
		internal class RENVOTIX_250_64
		{
			/// <summary>
			/// Same eight exports as RENVOTIX_250_32, looked up in TV4_RENVOTIX_5575S_x64_250.dll.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			/// <summary>
			/// Values outside the Int32 range can't be passed. A uint from elsewhere must be cast,
			/// and an unchecked cast wraps, so 4294967295 arrives at the DLL as -1.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			/// <summary>
			/// Shares the two-argument shape of the struct plus nIst5575_8 with three other entries
			/// here. Which export runs depends only on the method name used at the call site.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// The only other ref int entry besides RangeVorrangRegelkreisBestimmen5575. Both leave
			/// their result in the caller's variable, not in a return value.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// The x64 _250 conversion writes into the caller's struct in place. Anything that
			/// needs the data before conversion must be read or copied before this call.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_250.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x86 build of the _260 library, bound to RENVOTIXAnbindung_260 structs. It has the same eight
		/// entry points and argument order as the other classes.
		/// </summary>
		internal class RENVOTIX_260_32
		{
			/// <summary>
			/// Every DllImport stands on its own. A typo in this file name would compile and show
			/// up only as DllNotFoundException on the first call of this one method, while the
			/// other _260 x86 entries keep working.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			/// <summary>
			/// Runs against the _260 x86 file with the _260 struct. A struct from
			/// RENVOTIXAnbindung_250 or earlier is rejected at compile time.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			/// <summary>
			/// The three ints come straight from the caller and the DLL reads them by position.
			/// Keeping nCOEbene, nFBNummer in that order at every call site is the only thing that
			/// routes each value correctly.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			/// <summary>
			/// The caller initializes nRegelkreise and reads it back after the call. The same int
			/// can't be passed as a literal because of ref.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// A 32-bit process converts into the _260 layout through this entry. The DLL works on
			/// the struct in place and returns nothing.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x86_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}

		/// <summary>
		/// x64 build of the _260 library. It has the same entry points as RENVOTIX_260_32 and takes the
		/// same RENVOTIXAnbindung_260 struct. A further library needs a new pair of classes like this
		/// one, each naming its own DLL file and its own RENVOTIXAnbindung struct type.
		/// </summary>
		internal class RENVOTIX_260_64
		{
			/// <summary>
			/// The x64 _260 build, looked up in TV4_RENVOTIX_5575S_x64_260.dll. Its eight entries
			/// mirror RENVOTIX_260_32 one for one.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ReglerKaltstart5575", CharSet = CharSet.Unicode)]
			static public extern void ReglerKaltstart5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AnlageAendern5575", CharSet = CharSet.Unicode)]
			static public extern void AnlageAendern5575(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler, int nIst5575_8);
			/// <summary>
			/// Every call made through this class loads the x64 file, so it can only run in a
			/// process where IntPtr.Size is 8.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBAendern5575(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8);
			/// <summary>
			/// Like its counterparts in the other classes, this takes four ints after the struct.
			/// nFBParameterNummer must stay between nFBNummer and nIst5575_8.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FBParameterAendern5575", CharSet = CharSet.Unicode)]
			static public extern void FBParameterAendern5575(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8);
			/// <summary>
			/// Any output of this entry is left in the struct the caller passed. The caller reads
			/// it from its own variable once the call returns.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVerriegelungen5575", CharSet = CharSet.Unicode)]
			static public extern void GetVerriegelungen5575(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8);
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeVorrangRegelkreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeVorrangRegelkreisBestimmen5575(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// Same signature as RangeVorrangRegelkreisBestimmen5575 in this class. The caller's
			/// ref int holds the result afterwards, or its old value if the DLL did not write it.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RangeFerienKreisBestimmen5575", CharSet = CharSet.Unicode)]
			static public extern void RangeFerienKreisBestimmen5575(ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreise, int nIst5575_8);
			/// <summary>
			/// The last conversion entry in the file: it converts in place into the _260 layout in
			/// a 64-bit process, with the _260 struct as the only accepted type.
			/// </summary>
			[DllImport(@".\TV4_RENVOTIX_5575S_x64_260.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Versionskonvertierung5575", CharSet = CharSet.Unicode)]
			static public extern void Versionskonvertierung5575([MarshalAs(UnmanagedType.Struct)] ref RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild Regler, Int32 nIst5575_8);
		}
	}
}
