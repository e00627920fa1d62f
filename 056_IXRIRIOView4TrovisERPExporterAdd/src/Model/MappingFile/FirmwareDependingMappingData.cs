using System.Collections.Generic;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile;

/// <summary>
/// Inherits of the <see cref="FirmwareVersionEntry"/> class and adds the mapping information
/// for the described firmware version.
/// </summary>
public class FirmwareDependingMappingData : FirmwareVersionEntry
{
	/// <summary>
	/// Copies the firmware fields from the given entry and keeps the mapping entries as the same
	/// enumerable, not a copy.
	/// </summary>
	public FirmwareDependingMappingData(FirmwareVersionEntry a_firmwareVersionEntry, IEnumerable<ParameterMappingEntry> a_parameterMappingEntries)
		:base(a_firmwareVersionEntry.FirmwareVersion, a_firmwareVersionEntry.TrovisViewModuleVersion, a_firmwareVersionEntry.TrovisViewModuleKey)
	{
		ParameterMappingEntries = a_parameterMappingEntries;
	}

	/// <summary>
	/// Contains all parameter mapping entries represented as their description entries.
	/// They will later be instantiated by the TrovisERPMappingFile class.
	/// </summary>
	public IEnumerable<ParameterMappingEntry> ParameterMappingEntries { get; }
}
