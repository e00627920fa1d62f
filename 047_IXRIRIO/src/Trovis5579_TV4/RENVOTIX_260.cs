/*
 * Dispatches version 260 controller operations to one of two native bindings depending on process
 * bitness. IsWin64 is called at the start of every public method and keeps its answer in the
 * static bIsWin64, which only this class reads or writes. Every method passes its arguments
 * through unchanged, adds no checks or catches, and returns nothing directly.
 */
using IXRIRIO.RENVOTIXAnbindung_260;
using System;
using static IXRIRIO.Trovis5579_TV4.NativeMethods;
using IXRIRIO.TrovisView4Logic;
namespace IXRIRIO.Trovis5579_TV4
{
  /// <summary>
  /// Version 260 dispatcher. The running process's bitness decides whether RENVOTIX_260_64 or
  /// RENVOTIX_260_32 receives each call.
  /// </summary>
  internal class RENVOTIX_260
  {
    /// <summary>
    /// Null until the first IsWin64 call. After that it is true for a 64-bit process and false
    /// otherwise, for the rest of the run.
    /// </summary>
    private static bool? bIsWin64;

    private static bool IsWin64()
    {
      bool value;
      if (RENVOTIX_260.bIsWin64.HasValue)
      {
        // HasValue is true here, so Convert.ToBoolean returns the stored value; its null case,
        // which yields false, never arises.
        value = Convert.ToBoolean(RENVOTIX_260.bIsWin64);
      }
      else
      {
        // The first call queries the process bitness and stores the result. Later calls read only
        // the field.
        bool? local = RENVOTIX_260.bIsWin64 = new bool?(Environment.Is64BitProcess);
        value = Convert.ToBoolean(local);
      }
      return value;
    }

    /// <summary>
    /// pstRegler is ref, so changes the library makes to it reach the caller.
    /// </summary>
    public static void RENVOTIXReglerKaltstart(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_260.IsWin64())
        RENVOTIX_260_64.ReglerKaltstart(ref pstRegler);
      else
        RENVOTIX_260_32.ReglerKaltstart(ref pstRegler);
    }

    public static void RENVOTIXAnlageAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_260.IsWin64())
        RENVOTIX_260_64.AnlageAendern(ref pstRegler);
      else
        RENVOTIX_260_32.AnlageAendern(ref pstRegler);
    }

    public static void QCAFBAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer)
    {
      if (RENVOTIX_260.IsWin64())
        RENVOTIX_260_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
      else
        RENVOTIX_260_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
    }

    /// <summary>
    /// nCOEbene, nFBNummer and nFBParameterNummer go to the library by value and are not checked
    /// here.
    /// </summary>
    public static void QCAFBParameterAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer,
      int nFBParameterNummer)
    {
      if (RENVOTIX_260.IsWin64())
        RENVOTIX_260_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
      else
        RENVOTIX_260_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
    }

    public static void RENVOTIXGetVerriegelungen(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_260.IsWin64())
        RENVOTIX_260_64.GetVerriegelungen(ref pstRegler);
      else
        RENVOTIX_260_32.GetVerriegelungen(ref pstRegler);
    }

    /// <summary>
    /// nRegelkreis is ref, which is how the library can report a value back.
    /// </summary>
    public static void RENVOTIXRangeVorrangRegelkreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nRegelkreis)
    {
      if (RENVOTIX_260.IsWin64())
        RENVOTIX_260_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
      else
        RENVOTIX_260_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
    }

    public static void RENVOTIXRangeFerienKreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nFerienkreis)
    {
      if (RENVOTIX_260.IsWin64())
        RENVOTIX_260_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
      else
        RENVOTIX_260_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
    }

    /// <summary>
    /// Like the other methods, this one does not catch exceptions, so an exception from the library
    /// reaches the caller.
    /// </summary>
    public static void RENVOTIXVersionskonvertierung(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_260.IsWin64())
        RENVOTIX_260_64.Versionskonvertierung(ref pstRegler);
      else
        RENVOTIX_260_32.Versionskonvertierung(ref pstRegler);
    }
  }
}
