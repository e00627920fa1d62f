/*
 * Reads a device mapping data set and answers which ERP properties map to which TROVIS-VIEW
 * parameters for a given firmware version. LoadFromXml builds an instance through the private
 * constructor and loads the file, and the Load override fills the firmware version list from the
 * firmware versions table. GetMappingData picks the one entry for a firmware version and uses its
 * module version to filter the parameters table, attaching any value conversion table that a row
 * names. GetActivitySpecificMappingData hands the same loaded data set to an activity-specific
 * reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.Common;
using IXRIRIO.TurboDataSet;
using IXRIRIO.Common.TypeExtensions;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile;

public class TrovisERPExporterMappingFile : TurboDataSetFileBase
{
	#region Constants
	private const string ID_COLUMN_NAME = "ID";
	private const string FIRMWARE_VERSION_DEPENDENCY_COLUMN_NAME = "FirmwareVersionDependency";
	private const string FLAGS_COLUMN_NAME = "Flags";
	private const string ERP_PROPERTY_NAME_COLUMN_NAME = "ERPPropertyName";
	private const string CONVERSION_KEY_COLUMN_NAME = "ConversionKey";
	private const string ERP_VALUE_Conversion_COLUMN_NAME = "ERPValueConversion";
	private const string TROVIS_VIEW_MODULE_KEY_COLUMN_NAME = "TV4ModuleKey";
	private const string TROVIS_VIEW_MODULE_VERSION_COLUMN_NAME = "TV4Version";
	private const string TROVIS_VIEW_PARAMETER_ID_COLUMN_NAME = "TV4ParameterId";
	private const string CONVERSION_VALUE_COLUMN_NAME = "ConversionValue";

	private const string FIRMWARE_VERSION_TABLE_NAME = "_FirmwareVersions";

	internal const string PARAMETERS_TABLE_NAME = "_Parameters";
	#endregion

	#region Properties
	/// <summary>
	/// Contains all firmware version and the TROVIS-VIEW module versions for which those are compatible.
	/// </summary>
	public IEnumerable<FirmwareVersionEntry> FirmwareVersionEntries { get { return m_firmwareVersionEntries; } }
	#endregion

	#region Fields
	/// <summary>
	/// Filled by Load and searched by GetMappingData; Load clears it first, so a repeated load
	/// replaces the entries.
	/// </summary>
	private List<FirmwareVersionEntry> m_firmwareVersionEntries = new();
	#endregion

	#region Constructors & Destructor
	/// <summary>
	/// It is forbidden to construct a TrovisERPMappingFile with the new syntax. 
	/// To construct a valid instance, use the static methods defined in this class.
	/// </summary>
	private TrovisERPExporterMappingFile()
	{

	}
	#endregion

	#region Methods
	/// <summary>
	/// A missing firmware versions table is rejected with InvalidDataException. Each row must carry
	/// a non-blank ID, an integer module version of zero or more and a non-blank module key, or
	/// else the FirmwareVersionEntry constructor or Int32.Parse throws.
	/// </summary>
	protected override void Load(CTurboDataSet a_turboDataSet)
	{
		CTurboDataTable firmwareVersionTable = a_turboDataSet.getTable(FIRMWARE_VERSION_TABLE_NAME);
		if (firmwareVersionTable == null)
		{
			throw new InvalidDataException($"Missing table '{FIRMWARE_VERSION_TABLE_NAME}'!");
		}

		int idColumnIndex = firmwareVersionTable.indexOfColumn(ID_COLUMN_NAME);
		int trovisViewModuleVersionColumnIndex = firmwareVersionTable.indexOfColumn(TROVIS_VIEW_MODULE_VERSION_COLUMN_NAME);
		int trovisViewModuleKeyColumnIndex = firmwareVersionTable.indexOfColumn(TROVIS_VIEW_MODULE_KEY_COLUMN_NAME);

		m_firmwareVersionEntries.Clear();
		firmwareVersionTable.foreachRowDo(delegate (string[] row)
		{
			m_firmwareVersionEntries.Add(
				new FirmwareVersionEntry(
					row[idColumnIndex].Trim(), 
					System.Int32.Parse(row[trovisViewModuleVersionColumnIndex]), 
					row[trovisViewModuleKeyColumnIndex].Trim()
				)
			);
		}, false);
	}

	/// <summary>
	/// Writing is not offered; any save attempt ends in NotSupportedException.
	/// </summary>
	protected override void Save(CTurboDataSet a_newTurboDataSet)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// The only way to get an instance from outside, since the constructor is private.
	/// </summary>
	public static TrovisERPExporterMappingFile LoadFromXml(String a_fileName)
	{
		TrovisERPExporterMappingFile mappingFile = new TrovisERPExporterMappingFile();
		mappingFile.Load(a_fileName);
		return mappingFile;
	}

	/// <summary>
	/// Gets a specific subtype of the <see cref="ActivitySpecificMappingData.ActivitySpecificMappingData"/> that contains mapping related data.
	/// For example, for a parameter configuration activity, this method will search for a 
	/// parameter flags mapping entry with the parameter configuration specific information.
	/// </summary>
	public ActivitySpecififcMappingDataType GetActivitySpecificMappingData<ActivitySpecififcMappingDataType>(Int32 a_trovisViewModuleVersion = 0)
	where ActivitySpecififcMappingDataType : ActivitySpecificMappingData.ActivitySpecificMappingData, new()
	{
		ActivitySpecififcMappingDataType mappingData = new ActivitySpecififcMappingDataType();
		mappingData.TrovisViewModuleVersion = a_trovisViewModuleVersion;
		mappingData.LoadFromTurboDataSet(TurboDataSet);

		return mappingData;
	}

	/// <summary>
	/// Returns a Dictionary containing parameter specific value mappings on the given <paramref name="a_sapValueMapping"/> if possible.
	/// </summary>
	private Dictionary<string, string> GetParameterSpecificValueMappingData(string a_sapValueMapping)
	{
		// A blank conversion cell gives null instead of an empty dictionary.
		if (String.IsNullOrWhiteSpace(a_sapValueMapping))
		{ return null; }

		// The cell value is used directly as the name of the table holding that parameter's
		// key/value pairs.
		CTurboDataTable valueMappingTable = TurboDataSet.getTable(a_sapValueMapping);
		int sapValueColumnIndex = valueMappingTable.indexOfColumn(CONVERSION_KEY_COLUMN_NAME);
		int tv4ValueColumnIndex = valueMappingTable.indexOfColumn(CONVERSION_VALUE_COLUMN_NAME);

		Dictionary<string, string> sapValueMappings = new();

		valueMappingTable.foreachRowDo(delegate (string[] a_rowData)
		{
			// Rows with a blank key are skipped, and a key repeated in the table makes Add throw
			// ArgumentException.
			if (String.IsNullOrWhiteSpace(a_rowData[sapValueColumnIndex]))
			{
				//Ignoring because empty entries are not allowed and will be taken care of.
				return;
			}
			sapValueMappings.Add(a_rowData[sapValueColumnIndex], a_rowData[tv4ValueColumnIndex]);
		});

		return sapValueMappings;
	}

	public FirmwareDependingMappingData GetMappingData(String a_firmwareVersion)
	{
		if (String.IsNullOrWhiteSpace(a_firmwareVersion))
		{ throw new ArgumentNullException("The firmware version may not be null or empty!"); }

		//Try to find fitting firmware version entry.
		FirmwareVersionEntry fittingEntry = m_firmwareVersionEntries.SingleOrDefault(a_firmwareVersionEntry => a_firmwareVersionEntry.FirmwareVersion.Equals(a_firmwareVersion, StringComparison.InvariantCultureIgnoreCase));
		// Null means no entry matched the firmware version case-insensitively; SingleOrDefault
		// throws InvalidOperationException when two entries match it.
		if (fittingEntry == null) 
		{ 
			return null; 
		}

		CTurboDataTable erpParameterDefinitionTable = TurboDataSet.getTable("_Parameters");
		if (erpParameterDefinitionTable == null) 
		{ 
			throw new Exception($"Missing table '{PARAMETERS_TABLE_NAME}' in TurboDataSet '{FileName}'!"); 
		}

		// The cells of this column are compared with the matched entry's TrovisViewModuleVersion
		// as text, so they list module versions, not firmware versions.
		int firmwareVersion = erpParameterDefinitionTable.indexOfColumn(FIRMWARE_VERSION_DEPENDENCY_COLUMN_NAME);
		int flagsColumnIndex = erpParameterDefinitionTable.indexOfColumn(FLAGS_COLUMN_NAME);
		int erpPropertyNameColumnIndex = erpParameterDefinitionTable.indexOfColumn(ERP_PROPERTY_NAME_COLUMN_NAME);
		int trovisViewParamterIdColumnIndex = erpParameterDefinitionTable.indexOfColumn(TROVIS_VIEW_PARAMETER_ID_COLUMN_NAME);
		int sapValueMappingColumnIndex = erpParameterDefinitionTable.indexOfColumn(ERP_VALUE_Conversion_COLUMN_NAME);

		Dictionary<string, ParameterMappingEntry> parameterMappingEntries = new();

		erpParameterDefinitionTable.foreachRowDo(delegate (string[] a_rowData)
		{
			// An empty property name aborts the whole lookup with InvalidDataException rather than
			// skipping the row.
			if (String.IsNullOrWhiteSpace(a_rowData[erpPropertyNameColumnIndex]))
			{
				throw new InvalidDataException("The value in the 'ERPPropertyName' may not be null or empty!");
			}

			Dictionary<string, string> valueConversion = GetParameterSpecificValueMappingData(a_rowData[sapValueMappingColumnIndex]);

			// Create returns null when the row's dependency list does not name the module version.
			// For example, dependency "2,3" with module version 4 drops the row.
			ParameterMappingEntry mappingEntry = ParameterMappingEntry.Create(a_rowData[erpPropertyNameColumnIndex], a_rowData[trovisViewParamterIdColumnIndex], a_rowData[flagsColumnIndex], valueConversion, a_rowData[firmwareVersion], fittingEntry.TrovisViewModuleVersion.ToString());
			if (mappingEntry == null)
			{ return; }

			// Keyed by trimmed ERP property name, so two kept rows for the same property make Add
			// throw, while rows filtered out by version do not collide.
			parameterMappingEntries.Add(mappingEntry.ERPPropertyName, mappingEntry);
		}, false);

		// The entries are handed over as the dictionary's value collection.
		return new FirmwareDependingMappingData(fittingEntry, parameterMappingEntries.Values);
	}
	#endregion
}
