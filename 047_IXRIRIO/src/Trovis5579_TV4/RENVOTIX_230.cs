/*
 * Maps each version 230 controller operation onto a native binding chosen at run time by process
 * bitness. The static bIsWin64 cache is shared by all eight public methods, so the first method
 * called does the bitness read and the rest reuse it. Arguments go through untouched and nothing
 * is returned; any result comes back in ref parameters.
 */
using IXRIRIO.RENVOTIXAnbindung_230;
using System;
using static IXRIRIO.Trovis5579_TV4.NativeMethods;
using IXRIRIO.TrovisView4Logic;
namespace IXRIRIO.Trovis5579_TV4
{
  /// <summary>
  /// Version 230 dispatcher. Every operation goes to RENVOTIX_230_64 when the running process is 64-bit
  /// and to RENVOTIX_230_32 otherwise.
  /// </summary>
  internal class RENVOTIX_230
  {
    /// <summary>
    /// Null before the first IsWin64 call, then fixed at true or false. Because it is static, one
    /// value serves the whole process for this class.
    /// </summary>
    private static bool? bIsWin64;

    /// <summary>
    /// Reads Environment.Is64BitProcess once and caches it in bIsWin64. No lock is taken,
    /// so a concurrent first call just repeats the same read.
    /// </summary>
    private static bool IsWin64()
    {
      bool value;
      if (RENVOTIX_230.bIsWin64.HasValue)
      {
        // Convert.ToBoolean unboxes the value that is already set; the false it returns for null
        // is never reached on this path.
        value = Convert.ToBoolean(RENVOTIX_230.bIsWin64);
      }
      else
      {
        bool? local = RENVOTIX_230.bIsWin64 = new bool?(Environment.Is64BitProcess);
        value = Convert.ToBoolean(local);
      }
      return value;
    }

    /// <summary>
    /// pstRegler is ref, so changes the library makes to the caller's value are visible after
    /// return.
    /// </summary>
    public static void RENVOTIXReglerKaltstart(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_230.IsWin64())
        RENVOTIX_230_64.ReglerKaltstart(ref pstRegler);
      else
        RENVOTIX_230_32.ReglerKaltstart(ref pstRegler);
    }

    public static void RENVOTIXAnlageAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_230.IsWin64())
        RENVOTIX_230_64.AnlageAendern(ref pstRegler);
      else
        RENVOTIX_230_32.AnlageAendern(ref pstRegler);
    }

    public static void QCAFBAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer)
    {
      if (RENVOTIX_230.IsWin64())
        RENVOTIX_230_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
      else
        RENVOTIX_230_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
    }

    public static void QCAFBParameterAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer,
      int nFBParameterNummer)
    {
      // All three numbers are plain ints passed through as given. No range check happens here, so
      // out-of-range values reach the library as they are.
      if (RENVOTIX_230.IsWin64())
        RENVOTIX_230_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
      else
        RENVOTIX_230_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
    }

    public static void RENVOTIXGetVerriegelungen(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_230.IsWin64())
        RENVOTIX_230_64.GetVerriegelungen(ref pstRegler);
      else
        RENVOTIX_230_32.GetVerriegelungen(ref pstRegler);
    }

    public static void RENVOTIXRangeVorrangRegelkreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nRegelkreis)
    {
      if (RENVOTIX_230.IsWin64())
        RENVOTIX_230_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
      else
        RENVOTIX_230_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
    }

    /// <summary>
    /// nFerienkreis is ref, which lets the library hand a value back to the caller through it.
    /// </summary>
    public static void RENVOTIXRangeFerienKreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nFerienkreis)
    {
      if (RENVOTIX_230.IsWin64())
        RENVOTIX_230_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
      else
        RENVOTIX_230_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
    }

    public static void RENVOTIXVersionskonvertierung(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_230.IsWin64())
        RENVOTIX_230_64.Versionskonvertierung(ref pstRegler);
      else
        RENVOTIX_230_32.Versionskonvertierung(ref pstRegler);
    }
  }
}
