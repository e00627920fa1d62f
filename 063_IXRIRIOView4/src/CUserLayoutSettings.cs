using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text.Json;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Layout values of the main window (zoom, dock layout, toolbars, view menu checks), kept per
    /// user in isolated storage. User values apply to every module; module values are stored
    /// apart for each module.
    /// </summary>
    internal class CUserLayoutSettings
    {
        internal enum TSettingType
        {
            User,
            Module
        }

        private const string USER_FILE_NAME = "View4UserLayout.json";

        private Dictionary<string, string> m_userValues = new Dictionary<string, string>();
        private Dictionary<string, string> m_moduleValues = new Dictionary<string, string>();

        /// <summary>
        /// Returns null for a key that was never set or loaded.
        /// </summary>
        public string getValue(string a_strKey, TSettingType a_type)
        {
            string value;
            getDictionary(a_type).TryGetValue(a_strKey, out value);
            return value;
        }

        public void setValue(string a_strKey, string a_strValue, TSettingType a_type)
        {
            getDictionary(a_type)[a_strKey] = a_strValue;
        }

        /// <summary>
        /// Missing or damaged files leave the values empty, so the window keeps its default layout.
        /// </summary>
        public void loadSettings()
        {
            m_userValues = readFile(USER_FILE_NAME);
            m_moduleValues = readFile(getModuleFileName());
        }

        public void saveSettings()
        {
            writeFile(USER_FILE_NAME, m_userValues);
            writeFile(getModuleFileName(), m_moduleValues);
        }

        private Dictionary<string, string> getDictionary(TSettingType a_type)
        {
            return a_type == TSettingType.User ? m_userValues : m_moduleValues;
        }

        /// <summary>
        /// The module key "Family\Module" becomes "View4Layout_Family_Module.json".
        /// </summary>
        private static string getModuleFileName()
        {
            string moduleKey = CProgramm.database.moduleFullKey;
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                moduleKey = moduleKey.Replace(c, '_');
            }
            return "View4Layout_" + moduleKey + ".json";
        }

        private static Dictionary<string, string> readFile(string a_strFileName)
        {
            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
                {
                    if (isoStore.FileExists(a_strFileName))
                    {
                        using (IsolatedStorageFileStream reader = new IsolatedStorageFileStream(a_strFileName, FileMode.Open, FileAccess.Read, isoStore))
                        {
                            Dictionary<string, string> values = JsonSerializer.Deserialize<Dictionary<string, string>>(reader);
                            if (values != null)
                            {
                                return values;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // a damaged layout file only costs the saved layout
            }
            return new Dictionary<string, string>();
        }

        private static void writeFile(string a_strFileName, Dictionary<string, string> a_values)
        {
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
            using (IsolatedStorageFileStream writer = new IsolatedStorageFileStream(a_strFileName, FileMode.Create, FileAccess.Write, isoStore))
            {
                JsonSerializer.Serialize(writer, a_values);
            }
        }
    }
}
