using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.MappingFile;
using IXRIRIO.View4.LorraVia.Resources;

namespace IXRIRIO.View4.LorraVia.Model
{
    /// <summary>
    /// The Oracle values of one device (column name to value) joined with the mapping file of its
    /// device type (MappingFiles/&lt;DEVICE_TYPE&gt;.xml): the mapping of its firmware names the
    /// module, its version and the parameter of each value.
    /// </summary>
    public class RenvirexExportDataRecord : IRenvirexExportDataRecord
    {
        internal const string SERIAL_NUMBER_COLUMN_NAME = "SERIALNO";
        internal const string FIRMWARE_COLUMN_NAME = "FIRMWARE";
        internal const string DEVICE_TYPE_COLUMN_NAME = "DEVICE_TYPE";
        internal const string ORDER_NUMBER_COLUMN_NAME = "ORDERNO";

        private readonly List<RenvirexExportDataRecordItem> m_sourceItems = new List<RenvirexExportDataRecordItem>();

        /// <summary>
        /// The folder of the mapping files: LorraVia/MappingFiles beside the add-on.
        /// </summary>
        internal static string MappingFilesDirectory { get; set; } = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "LorraVia", "MappingFiles");

        public RenvirexExportDataRecord(IDictionary<string, string> a_oracleValues)
        {
            Protocol = new RenvirexExportDataRecordProtocol();
            // Column names match in any case; a missing column gives null.
            SerialNumber = valueOf(a_oracleValues, SERIAL_NUMBER_COLUMN_NAME);
            FirmwareVersion = valueOf(a_oracleValues, FIRMWARE_COLUMN_NAME);
            DeviceType = valueOf(a_oracleValues, DEVICE_TYPE_COLUMN_NAME);
            OrderNumber = valueOf(a_oracleValues, ORDER_NUMBER_COLUMN_NAME);

            FirmwareDependingMappingData mappingData = null;
            // A null DeviceType gives ".xml", which the check below rejects before any lookup.
            string strMappingFile = Path.Combine(MappingFilesDirectory, DeviceType + ".xml");
            if (string.IsNullOrWhiteSpace(DeviceType) || !File.Exists(strMappingFile))
            {
                InternalErrorMessage = string.Format(LorraViaResources.LanguageManager.getString("MissingMappingFile"), DeviceType);
            }
            else
            {
                ExportMappingFile = RenvirexExportMappingFileCache.GetMappingFile(strMappingFile);
                // A blank firmware is treated like a firmware with no mapping.
                mappingData = string.IsNullOrWhiteSpace(FirmwareVersion) ? null : ExportMappingFile.GetMappingData(FirmwareVersion);
                if (mappingData == null)
                {
                    // ExportMappingFile stays set although no mapping fits the firmware.
                    InternalErrorMessage = string.Format(LorraViaResources.LanguageManager.getString("MissingFirmwareMapping"), FirmwareVersion, DeviceType);
                }
                else
                {
                    TrovisViewModuleKey = mappingData.TrovisViewModuleKey;
                    TrovisViewModuleVersion = mappingData.TrovisViewModuleVersion;
                }
            }

            // Without mapping data every Oracle value becomes an item with no mapping entry.
            IEnumerable<ParameterMappingEntry> entries = mappingData?.ParameterMappingEntries ?? Enumerable.Empty<ParameterMappingEntry>();
            foreach (ParameterMappingEntry entry in entries)
            {
                // Mapped items come first, in mapping order; a column missing from the values
                // gives a null value.
                m_sourceItems.Add(new RenvirexExportDataRecordItem(this, entry.OracleParameterId, valueOf(a_oracleValues, entry.OracleParameterId), entry));
            }
            // Every column not named by an entry (in any case) is added unmapped. E.g. columns
            // SERIALNO, X with an entry for x give X (mapped), then SERIALNO.
            foreach (KeyValuePair<string, string> value in a_oracleValues.Where(v => entries.All(e => !e.OracleParameterId.Equals(v.Key, StringComparison.InvariantCultureIgnoreCase))))
            {
                m_sourceItems.Add(new RenvirexExportDataRecordItem(this, value.Key, value.Value, null));
            }
        }

        private static string valueOf(IDictionary<string, string> a_values, string a_key)
        {
            // With no match, FirstOrDefault yields the default pair, whose Value is null.
            return a_values.FirstOrDefault(v => v.Key.Equals(a_key, StringComparison.InvariantCultureIgnoreCase)).Value;
        }

        public string DeviceType { get; }

        public string FirmwareVersion { get; }

        public string OrderNumber { get; }

        public string SerialNumber { get; }

        public string TrovisViewModuleKey { get; }

        public int TrovisViewModuleVersion { get; }

        public RenvirexExportMappingFile ExportMappingFile { get; }

        /// <summary>
        /// Why the record can't be exported (no mapping for its device type or firmware); null if it can.
        /// </summary>
        public string InternalErrorMessage { get; }

        public RenvirexExportDataRecordProtocol Protocol { get; }

        public IEnumerable<RenvirexExportDataRecordItem> SourceItems
        {
            get { return m_sourceItems; }
        }

        public IEnumerable<RenvirexExportDataRecordItem> ExportItems
        {
            // ExportState is a set of flags; an item is exported if ReadyForExport is among them.
            get { return m_sourceItems.Where(i => (i.ExportState & RenvirexExportDataRecordItemStates.ReadyForExport) != 0); }
        }

        public bool HasError
        {
            get { return m_sourceItems.Any(i => (i.ExportState & RenvirexExportDataRecordItemStates.Error) != 0); }
        }

        public bool HasWarning
        {
            get { return m_sourceItems.Any(i => (i.ExportState & RenvirexExportDataRecordItemStates.Warning) != 0); }
        }

        public bool HasMessage
        {
            get { return m_sourceItems.Any(i => (i.ExportState & RenvirexExportDataRecordItemStates.Message) != 0); }
        }

        public string MountingFileNameWithoutExtension { get; private set; }

        /// <summary>
        /// "&lt;order number&gt;_&lt;serial number&gt;", with "_&lt;tag&gt;" where the device has a tag;
        /// characters that no file name may hold become '_'.
        /// </summary>
        public void CreateMountingFileNameWithoutExtension(string a_tagNumber)
        {
            // Blank parts are left out and the rest trimmed, e.g. "123", "456", " T1 " gives
            // "123_456_T1", and "123", "", null gives "123".
            string strName = string.Join("_", new[] { OrderNumber, SerialNumber, a_tagNumber }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
            // E.g. "A/B" becomes "A_B".
            MountingFileNameWithoutExtension = string.Concat(strName.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
        }

        public event EventHandler StatusInfoInvalidated;

        public void InvalidateStatusInfo()
        {
            StatusInfoInvalidated?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<StatusInfo> GetStatusInfo()
        {
            // ToList takes a snapshot of the items' status at the time of the call.
            return m_sourceItems.SelectMany(i => i.GetStatusInfo()).ToList();
        }

        public void Dispose()
        {
            // Only drops the subscribers of StatusInfoInvalidated.
            StatusInfoInvalidated = null;
        }
    }
}
