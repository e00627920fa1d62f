using System;
using System.Globalization;
using System.Linq;

namespace IXRIRIO.BaseResourceManager
{
    /// <summary>
    /// Cultures by their ISO 639-2 language code, as the language files and devices name them.
    /// </summary>
    public static class CISOSupport
    {
        /// <summary>
        /// The neutral culture whose three-letter ISO name is the code ("deu", "eng"; case does not
        /// matter); null when there is none.
        /// </summary>
        public static CultureInfo getFromISO(string a_strIso639_2)
        {
            return CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .FirstOrDefault(c => c.Name.Length > 0 && String.Equals(c.ThreeLetterISOLanguageName, a_strIso639_2, StringComparison.OrdinalIgnoreCase));
        }
    }
}
