using System;
using System.Collections.Generic;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile
{
    /// <summary>
    /// Provides a cache that stores all valid <see cref="RenvirexExportMappingFile"/>s for fast access.
    /// </summary>
    public static class RenvirexExportMappingFileCache
    {
        /// <summary>
        /// Stores all loaded mapping files as a dictionary for easier access.
        /// </summary>
        private static Dictionary<string, RenvirexExportMappingFile> m_mappingFileCache = new Dictionary<string, RenvirexExportMappingFile>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Gets a <see cref="RenvirexExportMappingFile"/> from the mapping files passed by <paramref name="a_mappingFileName"/>
        /// and adds it to cache if not already loaded.
        /// </summary>
        /// <param name="a_mappingFileName">The mapping file name match the returned <see cref="RenvirexExportMappingFile"/></param>
        /// <returns>The corresponding <see cref="RenvirexExportMappingFile"/> file.</returns>
        /// <exception cref="ArgumentNullException">If the file name is null or empty.</exception>
        public static RenvirexExportMappingFile GetMappingFile(string a_mappingFileName)
        {
            // Keys compare without regard to case, so paths differing only in case share one cache
            // entry.
            if (string.IsNullOrWhiteSpace(a_mappingFileName))
                throw new ArgumentNullException($"The mapping file name may not be null or empty!");

            // The cache is a plain dictionary without locking, so concurrent first loads of the
            // same name can make Add throw.
            if (m_mappingFileCache.ContainsKey(a_mappingFileName))
                return m_mappingFileCache[a_mappingFileName];

            // A file that fails to load is never cached and is loaded again on the next call.
            RenvirexExportMappingFile mappingFile = RenvirexExportMappingFile.LoadFromXml(a_mappingFileName);
            m_mappingFileCache.Add(a_mappingFileName, mappingFile);
            return mappingFile;
        }
    }
}
