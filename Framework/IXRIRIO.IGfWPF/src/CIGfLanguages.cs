using System;
using System.IO;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The texts of the graph controls, read from the language file shipped beside this assembly.
    /// </summary>
    internal static class CIGfLanguages
    {
        public const string LANGUAGE_FILE_NAME = "IGfWPFLanguages.xml";

        private static readonly CWPFLanguageResourceManager s_rm = new CWPFLanguageResourceManager(Path.Combine(Path.GetDirectoryName(typeof(CIGfLanguages).Assembly.Location) ?? AppContext.BaseDirectory, LANGUAGE_FILE_NAME));

        public static string getString(string a_strId, string a_strLanguage)
        {
            return s_rm.getString(a_strId, a_strLanguage);
        }
    }
}
