using System;
using System.Buffers;
using IXRIRIO;
using IXRIRIO.GalvaVio;
using IXRIRIO.CoreObjects;
using Trovis55xxGUIs = IXRIRIO.Trovis55xxGUIs;

namespace IXRIRIO.Trovis5578_3_TV4;

using IXRIRIO.RENVOTIXAnbindung_250;

/// <summary>
/// Anschluss der Berechnung in den QCADLL
/// </summary>
internal class RENVOTIX_250
{
    /// <summary>
    /// Cached after the first call; the field is static and access to it is not synchronised.
    /// </summary>
    private static bool? bIsWin64;
    private static bool IsWin64()
    {
        if (bIsWin64 != null) { return Convert.ToBoolean(bIsWin64); }

        // This checks the bitness of the running process, not of the operating system.
        bIsWin64 = Environment.Is64BitProcess;
        return Convert.ToBoolean(bIsWin64);
    }

    /// <summary>
    /// Neuinitialisieren des Reglerabbildes mit Default-Werten
    /// </summary>
    public static void RENVOTIXReglerKaltstart(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
        // Each wrapper passes the controller image by ref, so the native library changes it in
        // place. The 64-bit or 32-bit entry point is chosen from the cached check.
        if (IsWin64()) { NativeMethods.RENVOTIX_250_64.ReglerKaltstart(ref pstRegler); }
        else { NativeMethods.RENVOTIX_250_32.ReglerKaltstart(ref pstRegler); }
    }

    /// <summary>
    /// Änderung Parameter Anlagenabbild führt zu Veränderung Stellungsberechnung übergeben wird
    /// Reglerabbild der Zentrale
    /// </summary>
    public static void RENVOTIXAnlageAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler)
    {
        if (IsWin64()) { NativeMethods.RENVOTIX_250_64.AnlageAendern(ref pstRegler); }
        else { NativeMethods.RENVOTIX_250_32.AnlageAendern(ref pstRegler); }
    }

    /// <summary>
    /// Änderung von Funktionsbausteinart führt zu Veränderung Stellungsberechnung pstRegler:
    /// Reglerabbild der Zentrale CoEbene:Ebene im CoE-Baum
    /// COe_FuAnwender,COe_FuFachZent,COe_FuFachHW,COe_FuCOEditor,COe_FuMenu
    /// Funktionsbausteinnummer
    /// </summary>
    public static void QCAFBAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer)
    {
        if (IsWin64()) { NativeMethods.RENVOTIX_250_64.FBAendern(ref pstRegler, nCOEbene, nFBNummer); }
        else { NativeMethods.RENVOTIX_250_32.FBAendern(ref pstRegler, nCOEbene, nFBNummer); }
    }

    /// <summary>
    /// Änderung von Funktionsbaustein-Parameter führt zu Veränderung Stellungsberechnung pstRegler:
    /// Reglerabbild der Zentrale CoEbene: Ebene im CoE-Baum:
    /// Funktionsbausteinnummer
    /// Nummer des zu ändernden FB-Parameters
    /// </summary>
    public static void QCAFBParameterAendern(ref RENVOTIXAnbindung.Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
    {
        if (IsWin64()) { NativeMethods.RENVOTIX_250_64.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer); }
        else { NativeMethods.RENVOTIX_250_32.FBParameterAendern(ref pstRegler, nCOEbene, nFBNummer, nFBParameterNummer); }
    }

    /// <summary>
    /// Ermittlung der Bedeutung Menuesperre und Verriegelung für Bedien-/Bypaßfunktionen
    /// </summary>
    public static void RENVOTIXGetVerriegelungen(ref RENVOTIXAnbindung.Reglerabbild pstRegler) {
        if (IsWin64()) { NativeMethods.RENVOTIX_250_64.GetVerriegelungen(ref pstRegler); }
        else { NativeMethods.RENVOTIX_250_32.GetVerriegelungen(ref pstRegler); } 
    }

    /// <summary>
    /// Ermittlung des Vorranges zwischen mehreren Zonen
    /// </summary>
    public static void RENVOTIXRangeVorrangRegelkreisBestimmen(ref RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nRegelkreis) 
    {
        // nRegelkreis is passed by ref, so the native call can return the chosen control circuit
        // through it.
        if (IsWin64()) { NativeMethods.RENVOTIX_250_64.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis); }
        else { NativeMethods.RENVOTIX_250_32.RangeVorrangRegelkreisBestimmen(ref pstRegler, ref nRegelkreis); } 
    }

    /// <summary>
    /// Ermittlung des Ferienkreises
    /// </summary>
    public static void RENVOTIXRangeFerienKreisBestimmen(ref RENVOTIXAnbindung.Reglerabbild pstRegler, ref int nFerienkreis) 
    {
        // nFerienkreis is passed by ref, so the native call can return the holiday circuit through
        // it.
        if (IsWin64()) { NativeMethods.RENVOTIX_250_64.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis); }
        else { NativeMethods.RENVOTIX_250_32.RangeFerienKreisBestimmen(ref pstRegler, ref nFerienkreis); } 
    }

    /// <summary>
    /// Passes the controller image to the native version conversion and takes any changes back by
    /// ref.
    /// </summary>
    public static void RENVOTIXVersionskonvertierung(ref RENVOTIXAnbindung.Reglerabbild pstRegler) 
    {
        if (IsWin64()) { NativeMethods.RENVOTIX_250_64.Versionskonvertierung(ref pstRegler); }
        else { NativeMethods.RENVOTIX_250_32.Versionskonvertierung(ref pstRegler); } 
    }
}
