using System;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.View4ModuleChooser
{
    /// <summary>
    /// A family node of the module tree; it shows the family name in the language it was made
    /// for.
    /// </summary>
    public class CFamilyItem
    {
        private readonly string m_strLanguage;

        public CFamilyItem(string a_strLanguage)
        {
            m_strLanguage = a_strLanguage;
        }

        public string familyName { get; set; }

        /// <summary>
        /// The translated family name; the family name itself when no translation is known.
        /// </summary>
        public string translatedFamilyName
        {
            get
            {
                try
                {
                    string strName = CWindowsSettingsManagerProvider.getTranslatedFamilyName(familyName, m_strLanguage);
                    return string.IsNullOrEmpty(strName) ? familyName : strName;
                }
                catch (Exception)
                {
                    return familyName;
                }
            }
        }

        public override string ToString()
        {
            return translatedFamilyName;
        }
    }
}
