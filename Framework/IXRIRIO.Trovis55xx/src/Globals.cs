using System;
using IXRIRIO.CoreObjects;
using IXRIRIO.Trovis5576_TV4;

namespace IXRIRIO.Trovis55xx
{
    /// <summary>
    /// What the 55xx device modules and their dialogs share while a module runs: the module's
    /// translation database (opened by the module's CMain for the program's language), the German
    /// one beside it, the language code, the program's name and the application that the hooks were
    /// last called with; the time step of the time programmes (DEL minutes, FRAC hours).
    /// </summary>
    public static class Globals
    {
        public static Double DEL = 15;

        public static Double FRAC = Globals.DEL / 60;

        public static XMLDBase g_DBase = new XMLDBase();

        public static XMLDBase g_DefaultDBase = new XMLDBase();

        public static String g_strLangCode = String.Empty;

        public static String g_strAppName = "";

        public static IApplicationInfo g_applicationInfo;

        /// <summary>
        /// The log parameter dialog that is open, for its entry validation rule.
        /// </summary>
        public static object logParamDlg;
    }
}
