/*
 * Routes each version 200 controller operation to RENVOTIX_200_64 or RENVOTIX_200_32, picked by
 * the process's bitness. Every public method first asks IsWin64, which fills the static bIsWin64
 * on first use, then makes exactly one library call. There is no fallback: an exception from the
 * chosen library reaches the caller unchanged, and the other bitness is never tried.
 */
using IXRIRIO.RENVOTIXAnbindung_200;
using System;
using static IXRIRIO.Trovis5579_TV4.NativeMethods;
using IXRIRIO.TrovisView4Logic;
namespace IXRIRIO.Trovis5579_TV4
{
  /// <summary>
  /// Version 200 dispatcher. Each method forwards its arguments unchanged to RENVOTIX_200_64 in a 64-bit
  /// process, otherwise to RENVOTIX_200_32.
  /// </summary>
  internal class RENVOTIX_200
  {
    /// <summary>
    /// Null means the bitness has not been checked yet. After the first IsWin64 call it holds
    /// Environment.Is64BitProcess for the rest of the run, and it belongs to this class alone.
    /// </summary>
    private static bool? bIsWin64;

    private static bool IsWin64()
    {
      bool value;
      if (RENVOTIX_200.bIsWin64.HasValue)
      {
        // HasValue was just checked, so Convert.ToBoolean receives a boxed bool and returns it;
        // the false it would give for null cannot occur here.
        value = Convert.ToBoolean(RENVOTIX_200.bIsWin64);
      }
      else
      {
        // The assignment stores the bitness and also gives that value to local, so the first call
        // reads the property only once.
        bool? local = RENVOTIX_200.bIsWin64 = new bool?(Environment.Is64BitProcess);
        value = Convert.ToBoolean(local);
      }
      return value;
    }

    /// <summary>
    /// pstRegler is passed by ref, so whatever the library writes into it is seen by the caller
    /// after return; the other methods below follow the same pattern.
    /// </summary>
    public static void RENVOTIXReglerKaltstart(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_200.IsWin64())
      {
        RENVOTIX_200_64.ReglerKaltstart(ref pstRegler);
      }
      else
      {
        RENVOTIX_200_32.ReglerKaltstart(ref pstRegler);
      }
    }

    public static void RENVOTIXAnlageAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_200.IsWin64())
        RENVOTIX_200_64.AnlageAendern(ref pstRegler);
      else
        RENVOTIX_200_32.AnlageAendern(ref pstRegler);
    }

    public static void QCAFBAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer)
    {
      if (RENVOTIX_200.IsWin64())
        RENVOTIX_200_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
      else
        RENVOTIX_200_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
    }

    public static void QCAFBParameterAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer,
      int nFBParameterNummer)
    {
      if (RENVOTIX_200.IsWin64())
        RENVOTIX_200_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
      else
        RENVOTIX_200_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
    }

    public static void RENVOTIXGetVerriegelungen(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_200.IsWin64())
        RENVOTIX_200_64.GetVerriegelungen(ref pstRegler);
      else
        RENVOTIX_200_32.GetVerriegelungen(ref pstRegler);
    }

    public static void RENVOTIXRangeVorrangRegelkreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nRegelkreis)
    {
      if (RENVOTIX_200.IsWin64())
        RENVOTIX_200_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
      else
        RENVOTIX_200_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
    }

    public static void RENVOTIXRangeFerienKreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nFerienkreis)
    {
      if (RENVOTIX_200.IsWin64())
        RENVOTIX_200_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
      else
        RENVOTIX_200_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
    }

    public static void RENVOTIXVersionskonvertierung(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_200.IsWin64())
        RENVOTIX_200_64.Versionskonvertierung(ref pstRegler);
      else
        RENVOTIX_200_32.Versionskonvertierung(ref pstRegler);
    }
  }
}
