/*
 * Chooses, on each call, between the two native version 240 bindings and forwards the request.
 * IsWin64 caches the process bitness in a static nullable the first time any method runs, so every
 * later call costs one field read plus the library call. The dispatcher adds no validation or
 * error handling of its own.
 */
using IXRIRIO.RENVOTIXAnbindung_240;
using System;
using static IXRIRIO.Trovis5579_TV4.NativeMethods;
using IXRIRIO.TrovisView4Logic;
namespace IXRIRIO.Trovis5579_TV4
{
  /// <summary>
  /// Version 240 dispatcher. Both libraries take the same arguments, and only the bitness of the
  /// running process picks between them.
  /// </summary>
  internal class RENVOTIX_240
  {
    /// <summary>
    /// Null until the first check, then the stored result of Environment.Is64BitProcess.
    /// </summary>
    private static bool? bIsWin64;

    /// <summary>
    /// Returns the cached bitness and reads Environment.Is64BitProcess only while the cache is
    /// still empty. For example, in a 64-bit process the first call stores true and returns true,
    /// and each later call returns true from the field.
    /// </summary>
    private static bool IsWin64()
    {
      bool value;
      if (RENVOTIX_240.bIsWin64.HasValue)
      {
        value = Convert.ToBoolean(RENVOTIX_240.bIsWin64);
      }
      else
      {
        bool? local = RENVOTIX_240.bIsWin64 = new bool?(Environment.Is64BitProcess);
        value = Convert.ToBoolean(local);
      }
      return value;
    }

    /// <summary>
    /// Any exception from the chosen library propagates out of this method, since nothing here
    /// catches it.
    /// </summary>
    public static void RENVOTIXReglerKaltstart(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_240.IsWin64())
        RENVOTIX_240_64.ReglerKaltstart(ref pstRegler);
      else
        RENVOTIX_240_32.ReglerKaltstart(ref pstRegler);
    }

    public static void RENVOTIXAnlageAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_240.IsWin64())
        RENVOTIX_240_64.AnlageAendern(ref pstRegler);
      else
        RENVOTIX_240_32.AnlageAendern(ref pstRegler);
    }

    /// <summary>
    /// nCOEbene and nFBNummer are copies; only pstRegler, passed by ref, can carry changes back to
    /// the caller.
    /// </summary>
    public static void QCAFBAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer)
    {
      if (RENVOTIX_240.IsWin64())
        RENVOTIX_240_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
      else
        RENVOTIX_240_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
    }

    public static void QCAFBParameterAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer,
      int nFBParameterNummer)
    {
      if (RENVOTIX_240.IsWin64())
        RENVOTIX_240_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
      else
        RENVOTIX_240_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
    }

    public static void RENVOTIXGetVerriegelungen(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_240.IsWin64())
        RENVOTIX_240_64.GetVerriegelungen(ref pstRegler);
      else
        RENVOTIX_240_32.GetVerriegelungen(ref pstRegler);
    }

    /// <summary>
    /// nRegelkreis is ref, so whatever the library writes to it is returned to the caller.
    /// </summary>
    public static void RENVOTIXRangeVorrangRegelkreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nRegelkreis)
    {
      if (RENVOTIX_240.IsWin64())
        RENVOTIX_240_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
      else
        RENVOTIX_240_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
    }

    public static void RENVOTIXRangeFerienKreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nFerienkreis)
    {
      if (RENVOTIX_240.IsWin64())
        RENVOTIX_240_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
      else
        RENVOTIX_240_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
    }

    public static void RENVOTIXVersionskonvertierung(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_240.IsWin64())
        RENVOTIX_240_64.Versionskonvertierung(ref pstRegler);
      else
        RENVOTIX_240_32.Versionskonvertierung(ref pstRegler);
    }
  }
}
