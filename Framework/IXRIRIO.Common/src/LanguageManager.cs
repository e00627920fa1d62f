using System.Collections.Generic;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Common.Languages
{
    /// <summary>
    /// The language resource managers of the language files, one per file name.
    /// </summary>
    public static class LanguageManager
    {
        private static readonly Dictionary<string, CBaseLanguageResourceManager> s_managers = new Dictionary<string, CBaseLanguageResourceManager>();

        public static CBaseLanguageResourceManager GetLanguageResourceManager(string a_strFileName)
        {
            lock (s_managers)
            {
                CBaseLanguageResourceManager manager;
                if (!s_managers.TryGetValue(a_strFileName, out manager))
                {
                    manager = new CBaseLanguageResourceManager(a_strFileName);
                    s_managers[a_strFileName] = manager;
                }
                return manager;
            }
        }
    }
}
