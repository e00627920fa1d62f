using System;
using System.Diagnostics;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile;

/// <summary>
/// Contains information about a firmware version of a device and which TROVIS-VIEW key
/// together with what version number is compatible with those firmware versions.
/// </summary>
[DebuggerDisplay("{FirmwareVersion} [{TrovisViewModuleKey}]")]
public class FirmwareVersionEntry
{
	/// <summary>
	/// Version 0 is allowed; only negative versions are rejected. Whitespace-only firmware versions
	/// and keys count as empty.
	/// </summary>
	internal FirmwareVersionEntry(string a_firmwareVersion, Int32 a_trovisViewModuleVersion, string a_trovisViewModuleKey)
	{
		if (String.IsNullOrWhiteSpace(a_firmwareVersion))
		{ throw new ArgumentNullException("The firmware version may not be null or empty!"); }

		if (a_trovisViewModuleVersion < 0)
		{ throw new ArgumentOutOfRangeException("The TROVIS-VIEW module version may not be negative!"); }

		if (String.IsNullOrWhiteSpace(a_trovisViewModuleKey))
		{ throw new ArgumentNullException("The TROVIS-VIEW module key may not be null or empty!"); }

		FirmwareVersion = a_firmwareVersion;
		TrovisViewModuleKey = a_trovisViewModuleKey;
		TrovisViewModuleVersion = a_trovisViewModuleVersion;
	}

	/// <summary>
	/// Represents the firmware version of the device.
	/// </summary>
	public string FirmwareVersion { get; }
	/// <summary>
	/// Represents the module key of the TROVIS-VIEW module for which this firmware version is compatible with.
	/// </summary>
	public string TrovisViewModuleKey { get; }
	/// <summary>
	/// Represents the minimum TROVIS-VIEW module version for which this firmware version is compatible with.
	/// </summary>
	public Int32 TrovisViewModuleVersion { get; }
}
