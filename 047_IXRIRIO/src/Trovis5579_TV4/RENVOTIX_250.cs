/*
 * Forwards version 250 controller operations to RENVOTIX_250_64 or RENVOTIX_250_32. IsWin64 makes
 * the choice from a static cache of Environment.Is64BitProcess. Each public method is one check
 * plus one call with identical arguments, so both libraries must offer matching method signatures
 * for this code to compile. Results come back only through ref parameters.
 */
using IXRIRIO.RENVOTIXAnbindung_250;
using System;
using static IXRIRIO.Trovis5579_TV4.NativeMethods;
using IXRIRIO.TrovisView4Logic;
namespace IXRIRIO.Trovis5579_TV4
{
  /// <summary>
  /// Version 250 dispatcher. It forwards each call unchanged to the 64-bit or 32-bit library
  /// according to the running process's bitness.
  /// </summary>
  internal class RENVOTIX_250
  {
    /// <summary>
    /// Starts as null. IsWin64 sets it once and never clears it, so afterwards it holds only true
    /// or false.
    /// </summary>
    private static bool? bIsWin64;

    private static bool IsWin64()
    {
      bool value;
      if (RENVOTIX_250.bIsWin64.HasValue)
      {
        // Reached on every call after the first. Convert.ToBoolean unboxes the stored value, and
        // its false-for-null case does not apply because HasValue is true.
        value = Convert.ToBoolean(RENVOTIX_250.bIsWin64);
      }
      else
      {
        // Both threads of a racing first call write the same value here, since the running
        // process's bitness is constant while running.
        bool? local = RENVOTIX_250.bIsWin64 = new bool?(Environment.Is64BitProcess);
        value = Convert.ToBoolean(local);
      }
      return value;
    }

    /// <summary>
    /// pstRegler is ref, so what the library writes into it is in the caller's variable after
    /// return.
    /// </summary>
    public static void RENVOTIXReglerKaltstart(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_250.IsWin64())
        RENVOTIX_250_64.ReglerKaltstart(ref pstRegler);
      else
        RENVOTIX_250_32.ReglerKaltstart(ref pstRegler);
    }

    public static void RENVOTIXAnlageAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_250.IsWin64())
        RENVOTIX_250_64.AnlageAendern(ref pstRegler);
      else
        RENVOTIX_250_32.AnlageAendern(ref pstRegler);
    }

    public static void QCAFBAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer)
    {
      if (RENVOTIX_250.IsWin64())
        RENVOTIX_250_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
      else
        RENVOTIX_250_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer);
    }

    /// <summary>
    /// The three int arguments are passed by value and are not checked here; the library receives
    /// them exactly as given.
    /// </summary>
    public static void QCAFBParameterAendern(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      int nCOEbene,
      int nFBNummer,
      int nFBParameterNummer)
    {
      if (RENVOTIX_250.IsWin64())
        RENVOTIX_250_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
      else
        RENVOTIX_250_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer);
    }

    public static void RENVOTIXGetVerriegelungen(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_250.IsWin64())
        RENVOTIX_250_64.GetVerriegelungen(ref pstRegler);
      else
        RENVOTIX_250_32.GetVerriegelungen(ref pstRegler);
    }

    public static void RENVOTIXRangeVorrangRegelkreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nRegelkreis)
    {
      if (RENVOTIX_250.IsWin64())
        RENVOTIX_250_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
      else
        RENVOTIX_250_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis);
    }

    /// <summary>
    /// nFerienkreis is ref, so it can return a value from the library to the caller, alongside
    /// pstRegler.
    /// </summary>
    public static void RENVOTIXRangeFerienKreisBestimmen(
      ref RENVOTIXAnbindung.Reglerabbild pstRegler,
      ref int nFerienkreis)
    {
      if (RENVOTIX_250.IsWin64())
        RENVOTIX_250_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
      else
        RENVOTIX_250_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis);
    }

    /// <summary>
    /// There is no return value; like the other methods, its effect reaches the caller only through
    /// pstRegler.
    /// </summary>
    public static void RENVOTIXVersionskonvertierung(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
      if (RENVOTIX_250.IsWin64())
        RENVOTIX_250_64.Versionskonvertierung(ref pstRegler);
      else
        RENVOTIX_250_32.Versionskonvertierung(ref pstRegler);
    }
  }
}
