/*
 * Routes operations on a controller image to native code, with one static class per image version
 * (220, 210, 200, 240, 230, 250, 260), each bound to its own Reglerabbild type so a call only
 * reaches the native group of that version. Inside a class, every wrapper first asks that class's
 * IsWin64, which fills a private nullable cache on first use from Environment.Is64BitProcess. It
 * then forwards its arguments unchanged to either the _64 or the _32 group in NativeMethods. No
 * wrapper returns a value: results come back only through the ref image and, for the two Range
 * methods, a ref int. The only state is each class's own cache, and this code enforces no call
 * order.
 */
using System;

namespace IXRIRIO.Trovis5575_TV4
{
/// <summary>
/// Dispatches each calculation call for the 220 controller image to the matching native library,
/// choosing the 64-bit or 32-bit entry points on every call. The image type comes from the
/// RENVOTIXAnbindung_220 namespace, so an image of another version cannot be passed here. Every version
/// class below repeats this shape with its own image type and entry points.
/// </summary>
public class RENVOTIX_220
{
	/// <summary>
	/// Null means the bitness is not yet known; after the first IsWin64 call it holds true or false
	/// for the rest of the process. Because it is static, one value serves every caller of this
	/// class.
	/// </summary>
	private static System.Nullable<bool> bIsWin64 = null;
	/// <summary>
	/// Decides which native library is called: true selects the _64 entry points, false the _32
	/// ones. The answer follows the running process's bitness as reported by
	/// Environment.Is64BitProcess, not the bitness of the operating system.
	/// </summary>
	private static bool IsWin64()
	{
		// Once filled, the cached value is returned for the rest of the process. The process bitness
		// cannot change while the process runs, so the cache never needs resetting.
		if (bIsWin64 != null)
		{
			// Reached only when the field has a value, so Convert.ToBoolean just unboxes that true
			// or false; the false it would give for a null object cannot arise on this path.
			return Convert.ToBoolean(bIsWin64);
		}
		// The check and the store are not locked. Two threads that both see null each store the
		// same Environment.Is64BitProcess result, so whichever write lands last leaves the same
		// answer.
		bIsWin64 = Environment.Is64BitProcess;
		return Convert.ToBoolean(bIsWin64);
	}

	/// <summary>
	/// Takes only a 220 image, passed by ref so that changes made by the native routine reach the
	/// caller's own variable. nIst5575_8 is forwarded as given, with no range check here.
	/// </summary>
	public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	{
		// Evaluated on every call, but after the first call it only reads the cached field, so the
		// branch costs a single null test.
		if (IsWin64())
		{
			// Both branches must pass the same arguments in the same order. A change to a native
			// signature has to be made in the _64 and the _32 declarations alike, or one bitness
			// stops matching.
			NativeMethods.RENVOTIX_220_64.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_220_32.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		}
	}

	/// <summary>
	/// Same shape as the ReglerKaltstart wrapper; only the entry point differs. The caller reads
	/// any outcome from pstRegler after the call returns.
	/// </summary>
	public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_220_64.AnlageAendern5575(ref pstRegler, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_220_32.AnlageAendern5575(ref pstRegler, nIst5575_8);
		}
	}

	/// <summary>
	/// nCOEbene and nFBNummer are both int and go out in this order. Swapping them at a call site
	/// still compiles and would hand the native routine the values reversed.
	/// </summary>
	public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_220_64.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_220_32.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		}
	}

	/// <summary>
	/// Adds nFBParameterNummer between nFBNummer and nIst5575_8. The ints are matched by position
	/// only, so this order must stay in step with the native declaration.
	/// </summary>
	public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_220_64.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_220_32.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		}
	}

	/// <summary>
	/// Nothing is returned, so whatever the native routine writes into pstRegler is the only
	/// outcome a caller can observe.
	/// </summary>
	public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_220_64.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_220_32.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		}
	}

	/// <summary>
	/// nRegelkreis is ref: the native routine can read the caller's current value, and the caller
	/// sees whatever value is left after return. The wrapper neither sets nor checks it, and C#
	/// requires the caller to pass an assigned variable.
	/// </summary>
	public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_220_64.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_220_32.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		}
	}

	/// <summary>
	/// nFerienkreis is handled like nRegelkreis above. It is neither cleared nor validated before
	/// forwarding, so a caller cannot rely on the wrapper to reset it.
	/// </summary>
	public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_220_64.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_220_32.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		}
	}

	/// <summary>
	/// Forwards the one 220-typed image by ref. No second image is passed, so any change happens in
	/// the caller's variable itself.
	/// </summary>
	public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_220_64.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_220_32.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		}
	}
}

  /// <summary>
  /// 210 counterpart of RENVOTIX_220. The cache, dispatch and ref rules described there hold unchanged;
  /// only the image type and entry points differ.
  /// </summary>
  public class RENVOTIX_210
  {
	/// <summary>
	/// Declared separately from RENVOTIX_220's field, so each class fills its own cache on first
	/// use, even though both end up holding the same value within one process.
	/// </summary>
	private static System.Nullable<bool> bIsWin64 = null;
	/// <summary>
	/// Separate cache from RENVOTIX_220's, filled on the first call into this class. The choice is still
	/// based on the process bitness alone.
	/// </summary>
	private static bool IsWin64()
	{
		// Non-null after the first call, so later calls never read Environment again.
		if (bIsWin64 != null)
		{
			return Convert.ToBoolean(bIsWin64);
		}
		// An unsynchronized first fill leaves the same result here as in RENVOTIX_220, because
		// every writer stores the same value.
		bIsWin64 = Environment.Is64BitProcess;
		return Convert.ToBoolean(bIsWin64);
	}

	/// <summary>
	/// Accepts only a RENVOTIXAnbindung_210 image. Passing a 220 image here is a compile error,
	/// which keeps each image away from the other versions' native groups.
	/// </summary>
	public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	{
		// Dispatch mirrors RENVOTIX_220 but targets the RENVOTIX_210 groups. Editing one class
		// does not update the others, so each copy must be changed on its own.
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_210_64.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_210_32.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		}
	}

	public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_210_64.AnlageAendern5575(ref pstRegler, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_210_32.AnlageAendern5575(ref pstRegler, nIst5575_8);
		}
	}

	/// <summary>
	/// The argument order nCOEbene, nFBNummer, nIst5575_8 matches the 220 wrapper. A caller
	/// switching versions changes only the class and the image type.
	/// </summary>
	public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_210_64.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_210_32.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		}
	}

	/// <summary>
	/// The three numbering ints go out in the same positions as in every other version's
	/// FBParameterAendern wrapper.
	/// </summary>
	public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_210_64.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_210_32.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		}
	}

	/// <summary>
	/// Only the image and nIst5575_8 cross to native code. Any result lands in pstRegler.
	/// </summary>
	public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_210_64.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_210_32.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		}
	}

	/// <summary>
	/// After return, nRegelkreis holds whatever the 210 native routine left in it. The wrapper adds
	/// no default and no check.
	/// </summary>
	public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_210_64.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_210_32.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		}
	}

	/// <summary>
	/// nFerienkreis follows the same ref rule as nRegelkreis in this class.
	/// </summary>
	public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_210_64.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_210_32.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		}
	}

	/// <summary>
	/// Works on the caller's 210 image in place. The image type stays RENVOTIXAnbindung_210 after
	/// the call, whatever the native routine writes.
	/// </summary>
	public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_210.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_210_64.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_210_32.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		}
	}
  }

  /// <summary>
  /// 200 counterpart of RENVOTIX_220, with the same cache, dispatch and ref rules over its own image
  /// type.
  /// </summary>
  public class RENVOTIX_200
  {
	/// <summary>
	/// A third independent cache. A process reads Environment.Is64BitProcess once per class it
	/// uses, or more only if threads race on the first fill.
	/// </summary>
	private static System.Nullable<bool> bIsWin64 = null;
	/// <summary>
	/// Gives the same answer as every other class's IsWin64 in the same process, since all of them
	/// read the same Environment property. The version classes therefore never disagree on bitness.
	/// </summary>
	private static bool IsWin64()
	{
		if (bIsWin64 != null)
		{
			return Convert.ToBoolean(bIsWin64);
		}
		bIsWin64 = Environment.Is64BitProcess;
		return Convert.ToBoolean(bIsWin64);
	}

	/// <summary>
	/// Requires a RENVOTIXAnbindung_200 image and reaches only RENVOTIX_200_64 or RENVOTIX_200_32.
	/// </summary>
	public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_200_64.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_200_32.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		}
	}

	public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_200_64.AnlageAendern5575(ref pstRegler, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_200_32.AnlageAendern5575(ref pstRegler, nIst5575_8);
		}
	}

	/// <summary>
	/// Same positional forwarding of nCOEbene and nFBNummer as in the 220 and 210 classes.
	/// </summary>
	public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_200_64.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_200_32.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		}
	}

	/// <summary>
	/// Four ints plus the image are forwarded untouched. Any range rule for the numbers is left to
	/// the native side.
	/// </summary>
	public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_200_64.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_200_32.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		}
	}

	public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_200_64.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_200_32.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		}
	}

	/// <summary>
	/// nRegelkreis is passed through by ref. Its value after the call is whatever the RENVOTIX_200
	/// routine leaves in it.
	/// </summary>
	public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_200_64.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_200_32.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		}
	}

	/// <summary>
	/// As with nRegelkreis, the caller's nFerienkreis is handed over directly, with no local copy.
	/// </summary>
	public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_200_64.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_200_32.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		}
	}

	/// <summary>
	/// Changes the 200 image in place through ref, like every other wrapper in this class.
	/// </summary>
	public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	{
		if (IsWin64())
		{
			NativeMethods.RENVOTIX_200_64.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		}
		else
		{
			NativeMethods.RENVOTIX_200_32.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		}
	}
  }


	/// <summary>
	/// 240 counterpart of RENVOTIX_220. Unlike the 220, 210 and 200 classes it is internal, so only code
	/// inside this assembly can call it.
	/// </summary>
	internal class RENVOTIX_240
	{
	  /// <summary>
	  /// Holds the bitness for RENVOTIX_240 only. It is null until the first wrapper in this class
	  /// runs.
	  /// </summary>
	  private static System.Nullable<bool> bIsWin64 = null;
	  /// <summary>
	  /// Own cache, independent of the other version classes. The same process-based choice applies.
	  /// </summary>
	  private static bool IsWin64()
	  {
		  // Once set, this test short-circuits and the Environment read below is skipped.
		  if (bIsWin64 != null)
		  {
			  return Convert.ToBoolean(bIsWin64);
		  }
		  bIsWin64 = Environment.Is64BitProcess;
		  return Convert.ToBoolean(bIsWin64);
	  }

	  /// <summary>
	  /// Takes a RENVOTIXAnbindung_240 image. A call through this class can reach only the 240
	  /// native groups.
	  /// </summary>
	  public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_240_64.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_240_32.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		  }
	  }

	  public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_240_64.AnlageAendern5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_240_32.AnlageAendern5575(ref pstRegler, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// nCOEbene and nFBNummer are forwarded in the same order as in the public version classes.
	  /// </summary>
	  public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_240_64.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_240_32.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// nFBParameterNummer sits third among the ints, as in every version; keep this order if the
	  /// native declaration changes.
	  /// </summary>
	  public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_240_64.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_240_32.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		  }
	  }

	  public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_240_64.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_240_32.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// The caller's nRegelkreis is read and may be overwritten by the 240 routine. The wrapper
	  /// itself does neither.
	  /// </summary>
	  public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_240_64.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_240_32.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// nFerienkreis is treated the same way, passed by ref with no initial value imposed here.
	  /// </summary>
	  public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_240_64.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_240_32.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// Alters the caller's 240 image in place. Nothing else is returned.
	  /// </summary>
	  public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_240_64.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_240_32.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		  }
	  }
	}

	/// <summary>
	/// 230 counterpart of RENVOTIX_220, internal like RENVOTIX_240. The image type comes from
	/// RENVOTIXAnbindung_230 and is not interchangeable with the others.
	/// </summary>
	internal class RENVOTIX_230
	{
	  /// <summary>
	  /// The 230 cache, independent of the 240 cache above it.
	  /// </summary>
	  private static System.Nullable<bool> bIsWin64 = null;
	  /// <summary>
	  /// Same null-check-then-fill logic as RENVOTIX_220.IsWin64, so the first call fixes the
	  /// branch for later calls into this class.
	  /// </summary>
	  private static bool IsWin64()
	  {
		  if (bIsWin64 != null)
		  {
			  return Convert.ToBoolean(bIsWin64);
		  }
		  bIsWin64 = Environment.Is64BitProcess;
		  return Convert.ToBoolean(bIsWin64);
	  }

	  /// <summary>
	  /// Only a RENVOTIXAnbindung_230 image compiles here, so this call can reach only the 230
	  /// native groups.
	  /// </summary>
	  public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_230_64.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_230_32.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		  }
	  }

	  public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_230_64.AnlageAendern5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_230_32.AnlageAendern5575(ref pstRegler, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// The two numbering ints go through in fixed order; because they share a type, the compiler
	  /// cannot catch a swap at the call site.
	  /// </summary>
	  public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_230_64.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_230_32.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// Same four-int layout as every other FBParameterAendern wrapper.
	  /// </summary>
	  public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_230_64.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_230_32.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		  }
	  }

	  public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_230_64.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_230_32.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// nRegelkreis keeps whatever value the 230 routine leaves in it. No default is set here
	  /// first.
	  /// </summary>
	  public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_230_64.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_230_32.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// nFerienkreis is forwarded by ref under the same rule as nRegelkreis.
	  /// </summary>
	  public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_230_64.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_230_32.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// The 230 image is changed in place through ref.
	  /// </summary>
	  public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_230_64.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_230_32.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		  }
	  }
	}

	/// <summary>
	/// 250 counterpart of RENVOTIX_220, internal. Same cache, dispatch and ref rules over the
	/// RENVOTIXAnbindung_250 image type.
	/// </summary>
	internal class RENVOTIX_250
	{
	  /// <summary>
	  /// The 250 cache. It is filled on the first call into RENVOTIX_250, separately from the other
	  /// classes.
	  /// </summary>
	  private static System.Nullable<bool> bIsWin64 = null;
	  /// <summary>
	  /// Returns the process bitness, cached after the first call, exactly like the other versions'
	  /// IsWin64.
	  /// </summary>
	  private static bool IsWin64()
	  {
		  if (bIsWin64 != null)
		  {
			  return Convert.ToBoolean(bIsWin64);
		  }
		  bIsWin64 = Environment.Is64BitProcess;
		  return Convert.ToBoolean(bIsWin64);
	  }

	  /// <summary>
	  /// Requires a RENVOTIXAnbindung_250 image and reaches only RENVOTIX_250_64 or
	  /// RENVOTIX_250_32.
	  /// </summary>
	  public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_250_64.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_250_32.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		  }
	  }

	  public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_250_64.AnlageAendern5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_250_32.AnlageAendern5575(ref pstRegler, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// Forwards nCOEbene then nFBNummer. Swapping them at a call site would go unnoticed by the
	  /// compiler.
	  /// </summary>
	  public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_250_64.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_250_32.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// Argument positions match the other versions, so moving a caller between classes needs no
	  /// reordering.
	  /// </summary>
	  public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_250_64.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_250_32.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		  }
	  }

	  public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_250_64.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_250_32.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// nRegelkreis is passed by ref. Its value after return comes from the 250 routine.
	  /// </summary>
	  public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_250_64.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_250_32.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// Same ref rule for nFerienkreis; the wrapper neither resets nor checks it.
	  /// </summary>
	  public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_250_64.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_250_32.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// Modifies the caller's 250 image in place.
	  /// </summary>
	  public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_250.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_250_64.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_250_32.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		  }
	  }
	}

	/// <summary>
	/// 260 counterpart of RENVOTIX_220, internal. Same cache, dispatch and ref rules over the
	/// RENVOTIXAnbindung_260 image type.
	/// </summary>
	internal class RENVOTIX_260
	{
	  /// <summary>
	  /// The 260 cache, null until this class's IsWin64 first runs.
	  /// </summary>
	  private static System.Nullable<bool> bIsWin64 = null;
	  /// <summary>
	  /// After the first fill, the 260 class takes the same branch for the life of the process,
	  /// since the process bitness cannot change.
	  /// </summary>
	  private static bool IsWin64()
	  {
		  if (bIsWin64 != null)
		  {
			  return Convert.ToBoolean(bIsWin64);
		  }
		  bIsWin64 = Environment.Is64BitProcess;
		  return Convert.ToBoolean(bIsWin64);
	  }

	  /// <summary>
	  /// Only a RENVOTIXAnbindung_260 image is accepted, so this call can reach only the 260 native
	  /// groups.
	  /// </summary>
	  public static void RENVOTIXReglerKaltstart(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_260_64.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_260_32.ReglerKaltstart5575(ref pstRegler, nIst5575_8);
		  }
	  }

	  public static void RENVOTIXAnlageAendern(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_260_64.AnlageAendern5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_260_32.AnlageAendern5575(ref pstRegler, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// nCOEbene and nFBNummer are forwarded positionally, in the same order as in every other
	  /// version class.
	  /// </summary>
	  public static void QCAFBAendern(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_260_64.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_260_32.FBAendern5575(ref pstRegler, nCOEbene, nFBNummer, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// nFBParameterNummer stays third among the ints, in step with the other versions.
	  /// </summary>
	  public static void QCAFBParameterAendern(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_260_64.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_260_32.FBParameterAendern5575(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer, nIst5575_8);
		  }
	  }

	  public static void RENVOTIXGetVerriegelungen(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_260_64.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_260_32.GetVerriegelungen5575(ref pstRegler, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// nRegelkreis is shared with the native routine by ref. The caller must pass an assigned
	  /// variable, and it reads the result afterwards.
	  /// </summary>
	  public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_260_64.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_260_32.RangeVorrangRegelkreisBestimmen5575(ref pstRegler, ref nRegelkreis, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// nFerienkreis follows the same ref rule as nRegelkreis.
	  /// </summary>
	  public static void RENVOTIXRangeFerienKreisBestimmen(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis, int nIst5575_8)
	  {
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_260_64.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_260_32.RangeFerienKreisBestimmen5575(ref pstRegler, ref nFerienkreis, nIst5575_8);
		  }
	  }

	  /// <summary>
	  /// Changes the 260 image in place, like every other wrapper.
	  /// </summary>
	  public static void RENVOTIXVersionskonvertierung(ref IXRIRIO.RENVOTIXAnbindung_260.RENVOTIXAnbindung.Reglerabbild pstRegler, int nIst5575_8)
	  {
		  // The last dispatch in the file. Adding a version means adding another class with its
		  // own cache, image type and _64/_32 groups; no shared dispatcher exists to extend.
		  if (IsWin64())
		  {
			  NativeMethods.RENVOTIX_260_64.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		  }
		  else
		  {
			  NativeMethods.RENVOTIX_260_32.Versionskonvertierung5575(ref pstRegler, nIst5575_8);
		  }
	  }
	}

}
