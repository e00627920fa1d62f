/*
 * Gives version 210 callers one entry point per controller operation and hides whether
 * RENVOTIX_210_64 or RENVOTIX_210_32 does the work. Each method calls IsWin64 and passes pstRegler
 * and any numbers straight through. Arguments are neither checked nor changed here, so ranges and
 * meanings of nCOEbene, nFBNummer and the rest are left to the library.
 */
using IXRIRIO.RENVOTIXAnbindung_210;
using System;
using static IXRIRIO.Trovis5579_TV4.NativeMethods;
using IXRIRIO.TrovisView4Logic;
namespace IXRIRIO.Trovis5579_TV4
{
  /// <summary>
  /// Version 210 dispatcher. The choice between the 64-bit and 32-bit library follows the running
  /// process's bitness, cached once per class in bIsWin64.
  /// </summary>
  internal class RENVOTIX_210
  {
    private static bool? bIsWin64;

    /// <summary>
    /// The first call reads Environment.Is64BitProcess. Later calls reuse the stored value,
    /// which cannot change while running.
    /// </summary>
    private static bool IsWin64()
    {
      bool value;
      if (RENVOTIX_210.bIsWin64.HasValue)
      {
        // The field is already set, so Convert.ToBoolean takes the nullable as a boxed bool and
        // returns it; it would return false only for null, which this branch never sees.
        value = Convert.ToBoolean(RENVOTIX_210.bIsWin64);
      }
      else
      {
        // In a 64-bit process this stores true, so every later call in this class goes to
        // RENVOTIX_210_64. In a 32-bit process it stores false, and calls go to RENVOTIX_210_32.
        bool? local = RENVOTIX_210.bIsWin64 = new bool?(Environment.Is64BitProcess);
        value = Convert.ToBoolean(local);
      }
      return value;
    }

    public static void RENVOTIXReglerKaltstart(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_210.IsWin64())
      {
        RENVOTIX_210_64.ReglerKaltstart(ref pstRegler);
      }
      else
      {
        RENVOTIX_210_32.ReglerKaltstart(ref pstRegler);
      }
    }

    public static void RENVOTIXAnlageAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_210.IsWin64())
        RENVOTIX_210_64.AnlageAendern(ref pstRegler);
      else
        RENVOTIX_210_32.AnlageAendern(ref pstRegler);
    }

    /// <summary>
    /// nCOEbene and nFBNummer are passed by value, so nothing the library does to them reaches the
    /// caller; only pstRegler can carry changes back.
    /// </summary>
    public static void QCAFBAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer)
    {
      if (RENVOTIX_210.IsWin64())
        RENVOTIX_210_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
      else
        RENVOTIX_210_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
    }

    public static void QCAFBParameterAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer,
      int nFBParameterNummer)
    {
      if (RENVOTIX_210.IsWin64())
        RENVOTIX_210_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
      else
        RENVOTIX_210_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
    }

    public static void RENVOTIXGetVerriegelungen(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_210.IsWin64())
        RENVOTIX_210_64.GetVerriegelungen(ref pstRegler);
      else
        RENVOTIX_210_32.GetVerriegelungen(ref pstRegler);
    }

    /// <summary>
    /// nRegelkreis is ref, so a value the library writes into it comes back to the caller along
    /// with any change to pstRegler.
    /// </summary>
    public static void RENVOTIXRangeVorrangRegelkreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nRegelkreis)
    {
      if (RENVOTIX_210.IsWin64())
        RENVOTIX_210_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
      else
        RENVOTIX_210_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
    }

    public static void RENVOTIXRangeFerienKreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nFerienkreis)
    {
      if (RENVOTIX_210.IsWin64())
        RENVOTIX_210_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
      else
        RENVOTIX_210_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
    }

    public static void RENVOTIXVersionskonvertierung(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_210.IsWin64())
        RENVOTIX_210_64.Versionskonvertierung(ref pstRegler);
      else
        RENVOTIX_210_32.Versionskonvertierung(ref pstRegler);
    }
  }
}
