using System;
using System.Collections.Generic;
using System.IO;

using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Collects the documents of the loaded module for the help menu: PDF files and internet
    /// shortcuts (*.url) in the module directory, and in the further documentation directories
    /// those whose name starts with the module key.
    /// </summary>
    internal class CHelpFileManager
    {
        private CTV4BaseDatabase m_database;

        public CHelpFileManager(CTV4BaseDatabase a_database)
        {
            m_database = a_database;
        }

        /// <summary>
        /// Entries are sorted by name; a document found in several directories is listed once,
        /// from the first directory searched.
        /// </summary>
        public List<CHelpEntry> getHelpEntries()
        {
            SortedDictionary<string, CHelpEntry> entries = new SortedDictionary<string, CHelpEntry>(StringComparer.OrdinalIgnoreCase);
            bool bModuleDirectory = true;
            foreach (string directory in CProgramm.logicProvider.getHelpFileDirectories(m_database))
            {
                if (Directory.Exists(directory))
                {
                    foreach (string fileName in Directory.GetFiles(directory))
                    {
                        string name = Path.GetFileNameWithoutExtension(fileName);
                        // the module directory lists all of its documents, the documentation
                        // directories only those of this module
                        if (entries.ContainsKey(name) || (!bModuleDirectory && !name.StartsWith(m_database.moduleKey, StringComparison.OrdinalIgnoreCase)))
                        {
                            continue;
                        }
                        string extension = Path.GetExtension(fileName).ToLowerInvariant();
                        if (extension == ".pdf" && CProgramm.logicProvider.isHelpFileAvailable(fileName))
                        {
                            entries.Add(name, new CHelpEntry(name, fileName, false));
                        }
                        else if (extension == ".url")
                        {
                            string url = readUrl(fileName);
                            if (url != null)
                            {
                                entries.Add(name, new CHelpEntry(name, url, true));
                            }
                        }
                    }
                }
                bModuleDirectory = false;
            }
            return new List<CHelpEntry>(entries.Values);
        }

        /// <summary>
        /// An internet shortcut holds its address in a line "URL=...".
        /// </summary>
        private static string readUrl(string a_strFileName)
        {
            foreach (string line in File.ReadAllLines(a_strFileName))
            {
                if (line.StartsWith("URL=", StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(4).Trim();
                }
            }
            return null;
        }
    }
}
