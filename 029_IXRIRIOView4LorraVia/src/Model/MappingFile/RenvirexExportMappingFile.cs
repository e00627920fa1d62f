using IXRIRIO.Common;
using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile
{
    /// <summary>
    /// Is used for mapping Oracle RENVIREX data to TROVIS-VIEW and vice versa
    /// </summary>
    public class RenvirexExportMappingFile: TurboDataSetFileBase
    {
        #region COLUMN_NAMES
        /// <summary>
        /// These names must match the column headers in the mapping file tables.
        /// </summary>
        private const string ID_COLUMN_NAME = "ID";
        private const string FIRMWARE_VERSION_DEPENDENCY_COLUMN_NAME = "FirmwareVersionDependency";
        private const string FLAGS_COLUMN_NAME = "Flags";
        private const string ORACLE_ID_COLUMN_NAME = "OracleId";
        private const string SAP_VALUE_COLUMN_NAME = "SapValue";
        private const string SAP_VALUE_MAPPING_COLUMN_NAME = "SapValueMapping";
        private const string TROVIS_VIEW_MODULE_KEY_COLUMN_NAME = "TV4ModuleKey";
        private const string TROVIS_VIEW_MODULE_VERSION_COLUMN_NAME = "TV4Version";
        private const string TROVIS_VIEW_PARAMETER_ID_COLUMN_NAME = "TV4ParameterId";
        private const string TROVIS_VIEW_VALUE_COLUMN_NAME = "TV4Value";
        #endregion

        #region TABLE_NAMES
        /// <summary>
        /// The firmware version table must exist, or Load throws InvalidDataException.
        /// </summary>
        private const string FIRMWARE_VERSION_TABLE_NAME = "_FirmwareVersions";

        internal const string PARAMETERS_TABLE_NAME = "_Parameters";
        #endregion

        #region FIELDS
        /// <summary>
        /// Stores firmware to TROVIS-VIEW version map
        /// </summary>
        private List<FirmwareVersionEntry> m_firmwareVersionEntries = new List<FirmwareVersionEntry>();
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Gets all <see cref="FirmwareVersionEntry"/> items.
        /// </summary>
        public IEnumerable<FirmwareVersionEntry> FirmwareVersionEntries => m_firmwareVersionEntries;
        #endregion

        #region CONSTRUCTION
        /// <summary>
        /// Disables ability to create a new instance of <see cref="RenvirexExportMappingFile"/>.
        /// </summary>
        private RenvirexExportMappingFile()
        {
        }
        #endregion

        #region METHODS
        /// <inheritdoc/>
        protected override void Load(CTurboDataSet a_turboDataSet)
        {
            // Get all firmware versions
            CTurboDataTable firmwareVersionTurboDataTable = a_turboDataSet.getTable(FIRMWARE_VERSION_TABLE_NAME);
            // Only the table is checked; a missing column is not caught here and fails later
            // during row access.
            if (firmwareVersionTurboDataTable == null)
                throw new InvalidDataException("Missing table '_FirmwareVersions'!");

            #region VALIDATE COLUMNS
            int idColumnIndex = firmwareVersionTurboDataTable.indexOfColumn(ID_COLUMN_NAME);
            int trovisViewModuleVersionColumnIndex = firmwareVersionTurboDataTable.indexOfColumn(TROVIS_VIEW_MODULE_VERSION_COLUMN_NAME);
            int trovisViewModuleKeyColumnIndex = firmwareVersionTurboDataTable.indexOfColumn(TROVIS_VIEW_MODULE_KEY_COLUMN_NAME);
            #endregion

            // Parse tables and store entries
            m_firmwareVersionEntries.Clear();
            // Each row must carry a non-empty id and key and an integer version, otherwise parsing
            // or construction throws and loading stops.
            firmwareVersionTurboDataTable.foreachRowDo((string[] row) =>
            {
                m_firmwareVersionEntries.Add(new FirmwareVersionEntry(row[idColumnIndex].Trim(),
                    int.Parse(row[trovisViewModuleVersionColumnIndex]),
                    row[trovisViewModuleKeyColumnIndex].Trim()));
            }, false);
        }

        /// <inheritdoc/>
        protected override void Save(CTurboDataSet a_newTurboDataSet)
        {
            // Mapping files are read-only here; saving always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Loads a Mapping file.
        /// </summary>
        /// <param name="a_fileName">The name of the file to load</param>
        /// <returns>The mapping file</returns>
        public static RenvirexExportMappingFile LoadFromXml(string a_fileName)
        {
            // The private constructor forces loading through this method, so an instance always
            // holds loaded data.
            RenvirexExportMappingFile newMappingFile = new RenvirexExportMappingFile();
            newMappingFile.Load(a_fileName);
            return newMappingFile;
        }

        /// <summary>
        /// Loads and returns activity specific mapping data for the given TROVIS-VIEW module version.
        /// </summary>
        /// <param name="a_trovisViewModuleVersion">The corresponding TROVIS-VIEW module version</param>
        /// <returns>The resulting activity specific mapping data</returns>
        public ActivitySpecififcMappingDataType GetActivitySpecificMappingData<ActivitySpecififcMappingDataType>(int a_trovisViewModuleVersion = 0) where ActivitySpecififcMappingDataType : ActivitySpecificMappingData.ActivitySpecificMappingData, new()
        {
            ActivitySpecififcMappingDataType mappingData = new ActivitySpecififcMappingDataType();
            mappingData.TrovisViewModuleVersion = a_trovisViewModuleVersion;
            mappingData.LoadFromTurboDataSet(TurboDataSet);
            return mappingData;
        }

        /// <summary>
        /// Gets the mapping of a parameters for different values.
        /// </summary>
        /// <param name="a_sapValueMapping">The SAP value mapping</param>
        /// <returns>The dictionary of value mappings</returns>
        private Dictionary<string, string> GetParameterSpecificValueMappingData(string a_sapValueMapping)
        {
            if (string.IsNullOrWhiteSpace(a_sapValueMapping))
                return null;

            // The value names a table in the same file; that table must exist, or the column
            // lookup dereferences null.
            CTurboDataTable sapValueMappingTable = TurboDataSet.getTable(a_sapValueMapping);
            int sapValueColumnIndex = sapValueMappingTable.indexOfColumn(SAP_VALUE_COLUMN_NAME);
            int tv4ValueColumnIndex = sapValueMappingTable.indexOfColumn(TROVIS_VIEW_VALUE_COLUMN_NAME);
            Dictionary<string, string> sapValueMappings = new Dictionary<string, string>();
            sapValueMappingTable.foreachRowDo((string[] a_rowData) =>
            {
                // Rows without a SAP value are skipped; a repeated SAP value makes Add throw.
                if (string.IsNullOrWhiteSpace(a_rowData[sapValueColumnIndex]))
                    return;

                sapValueMappings.Add(a_rowData[sapValueColumnIndex], a_rowData[tv4ValueColumnIndex]);
            });
            return sapValueMappings;
        }

        /// <summary>
        /// Loads and returns mapping information specific to the given <paramref name="a_firmwareVersion"/> for the input module.
        /// </summary>
        /// <param name="a_firmwareVersion">The RENVIREX firmware version</param>
        /// <returns>The resulting <see cref="FirmwareDependingMappingData"/></returns>
        public FirmwareDependingMappingData GetMappingData(string a_firmwareVersion)
        {
            //Validate input
            if (string.IsNullOrWhiteSpace(a_firmwareVersion))
                throw new ArgumentNullException("The firmware version may not be null or empty!");

            //Get fitting firmware version entry
            FirmwareVersionEntry fittingEntry = m_firmwareVersionEntries.SingleOrDefault((a_firmwareVersionEntry) =>
                    a_firmwareVersionEntry.FirmwareVersion.Equals(a_firmwareVersion, StringComparison.InvariantCultureIgnoreCase));

            // No mapping available
            if (fittingEntry == null)
                return null;

            // Parameters are read on every call rather than cached, so each firmware version gets
            // its own filtered entry set.
            CTurboDataTable parametersTable = TurboDataSet.getTable(PARAMETERS_TABLE_NAME);
            if (parametersTable == null)
                throw new Exception($"Missing table '{PARAMETERS_TABLE_NAME}' in TurboDataSet '{FileName}'!");

            #region GET COLUMN INDEXES
            int firmwareVersionDependencyColumnIndex = parametersTable.indexOfColumn(FIRMWARE_VERSION_DEPENDENCY_COLUMN_NAME);
            int flagsColumnIndex = parametersTable.indexOfColumn(FLAGS_COLUMN_NAME);
            int oracleIdColumnIndex = parametersTable.indexOfColumn(ORACLE_ID_COLUMN_NAME);
            int trovisViewParamterIdColumnIndex = parametersTable.indexOfColumn(TROVIS_VIEW_PARAMETER_ID_COLUMN_NAME);
            int sapValueMappingColumnIndex = parametersTable.indexOfColumn(SAP_VALUE_MAPPING_COLUMN_NAME);
            #endregion

            // Iterate over all _Parameters entries
            Dictionary<string, ParameterMappingEntry> parameterMappingEntries = new Dictionary<string, ParameterMappingEntry>();
            // Every row needs an Oracle id; an empty one aborts the whole mapping with
            // InvalidDataException.
            parametersTable.foreachRowDo((string[] a_rowData) =>
            {
                // Check oracle parameter id
                if (string.IsNullOrWhiteSpace(a_rowData[oracleIdColumnIndex]))
                    throw new InvalidDataException("The value in the 'OracleId' may not be null or empty!");

                // Retrieve sap value mappings, if exist
                Dictionary<string, string> sapValueMappings = GetParameterSpecificValueMappingData(a_rowData[sapValueMappingColumnIndex]);

                // Apply filtering and construct mapping entry, if constraints are met
                ParameterMappingEntry mappingEntry = ParameterMappingEntry.Create(a_oracleParameterId: a_rowData[oracleIdColumnIndex],
                                                                                    a_trovisViewParameterId : a_rowData[trovisViewParamterIdColumnIndex],
                                                                                    a_parameterMappingFlagsString: a_rowData[flagsColumnIndex],
                                                                                    a_valueMapping: sapValueMappings,
                                                                                    a_firmwareVersionDependency: a_rowData[firmwareVersionDependencyColumnIndex],
                                                                                    a_firmwareVersion: fittingEntry.TrovisViewModuleVersion.ToString());
                // Only add mapping entry if constraints are met
                if (mappingEntry == null)
                    return;

                // Add newly created mapping entry data
                parameterMappingEntries.Add(mappingEntry.OracleParameterId, mappingEntry);
            }, false);

            // Null is returned earlier when no firmware entry matches, so callers must handle a
            // missing mapping.
            return new FirmwareDependingMappingData(fittingEntry, parameterMappingEntries.Values);
        }
        #endregion
    }
}
