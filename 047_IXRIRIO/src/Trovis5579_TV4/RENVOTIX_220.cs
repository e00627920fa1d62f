/*
 * Forwards version 220 controller operations to a native binding picked by process bitness:
 * RENVOTIX_220_64 in a 64-bit process, RENVOTIX_220_32 otherwise. The class is public, so code
 * outside this assembly can reach it. Each method makes one IsWin64 check and one library call and
 * returns nothing itself; results travel back only through its ref parameters.
 */
using IXRIRIO.RENVOTIXAnbindung_220;
using System;
using static IXRIRIO.Trovis5579_TV4.NativeMethods;
using IXRIRIO.TrovisView4Logic;
namespace IXRIRIO.Trovis5579_TV4
{
  /// <summary>
  /// Every member is static and no instance state exists, so callers never need to create an object
  /// of this class.
  /// </summary>
  public class RENVOTIX_220
  {
    /// <summary>
    /// Null until the first IsWin64 call. After that it holds the running process's bitness,
    /// cached for this class only.
    /// </summary>
    private static bool? bIsWin64;

    /// <summary>
    /// The library is chosen by the running process's bitness, read once through
    /// Environment.Is64BitProcess.
    /// </summary>
    private static bool IsWin64()
    {
      bool value;
      if (RENVOTIX_220.bIsWin64.HasValue)
      {
        // The field is known to be set here, so Convert.ToBoolean only unboxes the stored value.
        value = Convert.ToBoolean(RENVOTIX_220.bIsWin64);
      }
      else
      {
        // No lock guards this write. Two threads racing on the first call would both store the
        // same Is64BitProcess result.
        bool? local = RENVOTIX_220.bIsWin64 = new bool?(Environment.Is64BitProcess);
        value = Convert.ToBoolean(local);
      }
      return value;
    }

    /// <summary>
    /// The library call is the last step, so any exception it throws passes through this method to
    /// the caller; there is no retry with the other bitness.
    /// </summary>
    public static void RENVOTIXReglerKaltstart(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_220.IsWin64())
        RENVOTIX_220_64.ReglerKaltstart(ref pstRegler);
      else
        RENVOTIX_220_32.ReglerKaltstart(ref pstRegler);
    }

    public static void RENVOTIXAnlageAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_220.IsWin64())
        RENVOTIX_220_64.AnlageAendern(ref pstRegler);
      else
        RENVOTIX_220_32.AnlageAendern(ref pstRegler);
    }

    public static void QCAFBAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer)
    {
      if (RENVOTIX_220.IsWin64())
        RENVOTIX_220_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
      else
        RENVOTIX_220_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
    }

    public static void QCAFBParameterAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer,
      int nFBParameterNummer)
    {
      if (RENVOTIX_220.IsWin64())
        RENVOTIX_220_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
      else
        RENVOTIX_220_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
    }

    public static void RENVOTIXGetVerriegelungen(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_220.IsWin64())
        RENVOTIX_220_64.GetVerriegelungen(ref pstRegler);
      else
        RENVOTIX_220_32.GetVerriegelungen(ref pstRegler);
    }

    /// <summary>
    /// Both pstRegler and nRegelkreis are ref, so the library can write results into either one and
    /// the caller sees them after return.
    /// </summary>
    public static void RENVOTIXRangeVorrangRegelkreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nRegelkreis)
    {
      if (RENVOTIX_220.IsWin64())
        RENVOTIX_220_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
      else
        RENVOTIX_220_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
    }

    public static void RENVOTIXRangeFerienKreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nFerienkreis)
    {
      if (RENVOTIX_220.IsWin64())
        RENVOTIX_220_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
      else
        RENVOTIX_220_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
    }

    public static void RENVOTIXVersionskonvertierung(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_220.IsWin64())
        RENVOTIX_220_64.Versionskonvertierung(ref pstRegler);
      else
        RENVOTIX_220_32.Versionskonvertierung(ref pstRegler);
    }
  }
}
