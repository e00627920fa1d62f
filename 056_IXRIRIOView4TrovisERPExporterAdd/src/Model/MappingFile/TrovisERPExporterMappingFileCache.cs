using System;
using System.Collections.Generic;
using System.IO;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile;

/// <summary>
/// Provides faster access to the <see cref="TrovisERPExporterMappingFile"/> instances on the user directory.
/// </summary>
public static class TrovisERPExporterMappingFileCache
{
	/// <summary>
	/// Contains all mapping files associated to their device type key.
	/// </summary>
	private static readonly Dictionary<string, TrovisERPExporterMappingFile> m_mappingFileCache = new(StringComparer.InvariantCultureIgnoreCase);

	/// <summary>
	/// Contains the version of the mapping files that are currently in the cache.
	/// </summary>
	private static Version m_currentMappingFilesVersion = new("0.0.0");

	/// <summary>
	/// Tries to find the <see cref="TrovisERPExporterMappingFile"/> associated with the given device type key.
	/// </summary>
	/// <returns><b>True</b>, if a corresponding <see cref="TrovisERPExporterMappingFile"/> was found, otherwise <b>false</b>.</returns>
	public static bool TryGetMappingFile(string a_deviceType, out TrovisERPExporterMappingFile a_mappingFile)
	{
		// A higher config version clears the whole cache, so files are reloaded from the new
		// version's folder.
		Version currentConfigVersion = TrovisERPExporterConfigurationManager.ConfigVersion;
		if (currentConfigVersion > m_currentMappingFilesVersion)
		{
			//Remove all cached mapping files by resetting it.
			m_mappingFileCache.Clear();
			m_currentMappingFilesVersion = currentConfigVersion;
		}

		if (m_mappingFileCache.TryGetValue(a_deviceType, out a_mappingFile))
		{
			return true;
		}

		//Search for the mapping file.
		string mappingFileName = $"{a_deviceType}.xml";
		// The path depends on the cached version, for example "v1.2.0/MappingFiles/<device>.xml"
		// under the local config folder.
		string mappingFilePath = Path.Combine(TrovisERPExporterConfigurationManager.LocalConfigFolder, $"v{m_currentMappingFilesVersion}", "MappingFiles", mappingFileName);
		if (File.Exists(mappingFilePath))
		{
			a_mappingFile = TrovisERPExporterMappingFile.LoadFromXml(mappingFilePath);

			// Only files that are found are cached; a missing file is searched for again on every
			// call.
			m_mappingFileCache.Add(a_deviceType, a_mappingFile);
			return true;
		}

		return false;
	}
}
