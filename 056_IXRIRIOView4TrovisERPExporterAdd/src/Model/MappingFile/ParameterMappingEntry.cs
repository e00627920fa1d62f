using System;
using System.Collections.Generic;
using System.Diagnostics;
using IXRIRIO.Common.TypeExtensions;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile;

/// <summary>
/// Represents additional information for a mapping between a TROVIS-VIEW parameter (ID) and
/// a ERP property.
/// </summary>
[DebuggerDisplay("ERPProperty:{ERPPropertyName} / TV4:{TrovisViewParameterId}")]
public class ParameterMappingEntry
{
	/// <summary>
	/// Trims the names but not the conversion dictionary; null names throw here.
	/// </summary>
	internal ParameterMappingEntry(string a_erpPropertyName, string a_trovisViewParameterId, ParameterMappingEntryFlags a_parameterFlags, Dictionary<string, string> a_erpValueConversion)
	{
		Flags = a_parameterFlags;
		ERPPropertyName = a_erpPropertyName.Trim();
		TrovisViewParameterId = a_trovisViewParameterId.Trim();
		ERPValueConversion = a_erpValueConversion;
	}

	/// <summary>
	/// Represents the available (custom) flags.
	/// </summary>
	public ParameterMappingEntryFlags Flags { get; }

	/// <summary>
	/// Represents the property that will be mapped the TROVIS-VIEW parameter.
	/// </summary>
	public String ERPPropertyName { get; }
	/// <summary>
	/// Contains a mapping for symbolic values (values of the ERP) to TROVIS-VIEW values.
	/// </summary>
	public Dictionary<string, string> ERPValueConversion { get; }

	/// <summary>
	/// Represents the correct TROVIS-VIEW parameter for the sap data item.
	/// </summary>
	public string TrovisViewParameterId { get; }

	/// <summary>
	/// Creates a parameter mapping entry depending on the parameters.
	/// </summary>
	/// <param name="a_erpPropertyName">The ERP property name to map to.</param>
	/// <param name="a_trovisViewParameterId">The TROVIS-VIEW parameter ID to map to.</param>
	/// <param name="a_parameterMappingFlagsString">A '|'-separated string of flags. <see cref="ParameterMappingEntryFlags"/>.</param>
	/// <param name="a_valueMapping">A Dictionary value mapping.</param>
	/// <param name="a_firmwareVersionDependency">A comma separated list of required firmware versions.
	/// For example: "V1.2.4, v.1.2.5".</param>
	internal static ParameterMappingEntry Create(string a_erpPropertyName, string a_trovisViewParameterId, string a_parameterMappingFlagsString = "", Dictionary<string, string> a_valueMapping = null, string a_firmwareVersionDependency = "", string a_firmwareVersion = "")
	{
		ParameterMappingEntryFlags mappingFlags = ParameterMappingEntryFlags.None;
		if (!String.IsNullOrWhiteSpace(a_parameterMappingFlagsString))
		{
			String[] mappingFlagStrings = a_parameterMappingFlagsString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string flagString in mappingFlagStrings)
			{
				// Each flag is parsed ignoring case; an unknown name fails in the parse rather
				// than being skipped.
				mappingFlags |= flagString.ParseToEnum<ParameterMappingEntryFlags>(true);
			}

			//Remove writable flag if it is set.
			mappingFlags &= ~ParameterMappingEntryFlags.Writable;

			// Compare wins over Required: Compare is checked first and strips Required, so the
			// second check only strips Compare when Compare was absent.
			if ((mappingFlags & ParameterMappingEntryFlags.Compare) == ParameterMappingEntryFlags.Compare)
			{
				mappingFlags &= ~ParameterMappingEntryFlags.Required;
			}

			if ((mappingFlags & ParameterMappingEntryFlags.Required) == ParameterMappingEntryFlags.Required)
			{
				mappingFlags &= ~ParameterMappingEntryFlags.Compare;
			}
		}

		// An empty dependency list means the entry applies to every version. Otherwise it applies
		// only when one comma-separated item matches, for example "3, 4" with version "4"; a
		// non-match returns null.
		if (!String.IsNullOrWhiteSpace(a_firmwareVersionDependency))
		{
			bool includeDependency = false;
			foreach(String dependency in a_firmwareVersionDependency.Split(new char[]{ ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if(dependency.Trim().Equals(a_firmwareVersion, StringComparison.InvariantCultureIgnoreCase)) 
				{ 
					includeDependency = true;
					break;
				}
			}

			if (!includeDependency) { return null; }
		}

		return new ParameterMappingEntry(a_erpPropertyName, a_trovisViewParameterId, mappingFlags, a_valueMapping);
	}

	/// <summary>
	/// Returns if the given <paramref name="a_flag"/> is available on the <see cref="Flags"/>.
	/// </summary>
	internal bool IsFlagSet(ParameterMappingEntryFlags a_flag)
	{
		// True only when every bit of the given flag is set; passing None always returns true.
		return (Flags & a_flag) == a_flag;
	}
}
