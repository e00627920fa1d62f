using System.IO;
using System.Text.Json;
using IXRIRIO.Common;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// The ERP properties of one device (name to value, as the data API gives them in one JSON
    /// object) joined with the mapping file of its device type: the mapping of its firmware names the
    /// module, its version and the parameter of each property.
    /// </summary>
    public class TrovisERPExporterDataRecord : ITrovisERPExporterDataRecord
    {
        internal const string SERIAL_NUMBER_PROPERTY_NAME = "serialNumber";
        internal const string FIRMWARE_PROPERTY_NAME = "firmware";
        internal const string DEVICE_TYPE_PROPERTY_NAME = "deviceType";
        internal const string SALES_ORDER_PROPERTY_NAME = "salesOrder";
        internal const string SALES_ORDER_ITEM_PROPERTY_NAME = "salesOrderItem";

        private readonly List<TrovisERPExporterDataRecordItem> m_sourceItems = new List<TrovisERPExporterDataRecordItem>();

        /// <summary>
        /// a_erpProperties must not be null. Every lookup and the filter below read from it.
        /// </summary>
        public TrovisERPExporterDataRecord(IDictionary<string, string> a_erpProperties)
        {
            Protocol = new TrovisERPExporterDataRecordProtocol();
            SerialNumber = valueOf(a_erpProperties, SERIAL_NUMBER_PROPERTY_NAME);
            FirmwareVersion = valueOf(a_erpProperties, FIRMWARE_PROPERTY_NAME);
            DeviceType = valueOf(a_erpProperties, DEVICE_TYPE_PROPERTY_NAME);
            SalesOrder = valueOf(a_erpProperties, SALES_ORDER_PROPERTY_NAME);
            SalesOrderItem = valueOf(a_erpProperties, SALES_ORDER_ITEM_PROPERTY_NAME);

            FirmwareDependingMappingData mappingData = null;
            // A blank device type skips the cache lookup. In that case, and when no mapping file
            // is found, the record keeps an error message, ExportMappingFile stays null, the
            // module key stays null and the version stays 0.
            if (string.IsNullOrWhiteSpace(DeviceType) || !TrovisERPExporterMappingFileCache.TryGetMappingFile(DeviceType, out TrovisERPExporterMappingFile mappingFile))
            {
                InternalErrorMessage = string.Format(TrovisERPExporterAddOnResources.LanguageManager.getString("MissingMappingFile"), DeviceType);
            }
            else
            {
                ExportMappingFile = mappingFile;
                // A blank firmware version gives no mapping data without asking the file. It ends
                // in the same error as an unknown firmware.
                mappingData = string.IsNullOrWhiteSpace(FirmwareVersion) ? null : mappingFile.GetMappingData(FirmwareVersion);
                if (mappingData == null)
                {
                    InternalErrorMessage = string.Format(TrovisERPExporterAddOnResources.LanguageManager.getString("MissingFirmwareMapping"), FirmwareVersion, DeviceType);
                }
                else
                {
                    TrovisViewModuleKey = mappingData.TrovisViewModuleKey;
                    TrovisViewModuleVersion = mappingData.TrovisViewModuleVersion;
                }
            }

            // Without mapping data there are no entries. Every property then becomes an unmapped
            // item below, and none is ready for export.
            IEnumerable<ParameterMappingEntry> entries = mappingData?.ParameterMappingEntries ?? Enumerable.Empty<ParameterMappingEntry>();
            foreach (ParameterMappingEntry entry in entries)
            {
                // Mapped items come first, in mapping order. An entry whose property the record
                // lacks still gets an item, with a null value.
                m_sourceItems.Add(new TrovisERPExporterDataRecordItem(this, entry.ERPPropertyName, valueOf(a_erpProperties, entry.ERPPropertyName), entry));
            }
            // Properties that no entry names follow, without a mapping entry. The entries are
            // scanned once for each property.
            foreach (KeyValuePair<string, string> property in a_erpProperties.Where(p => entries.All(e => e.ERPPropertyName != p.Key)))
            {
                m_sourceItems.Add(new TrovisERPExporterDataRecordItem(this, property.Key, property.Value, null));
            }
        }

        /// <summary>
        /// The record of a JSON object of the data API: each property a name and its value as text.
        /// </summary>
        public static TrovisERPExporterDataRecord FromJson(string a_json)
        {
            using (JsonDocument document = JsonDocument.Parse(a_json))
            {
                // Strings are unwrapped and JSON null stays null. Any other value keeps its raw
                // JSON text: 42 becomes "42", true becomes "true", and {"a":1} stays "{\"a\":1}".
                // A property name that occurs twice makes ToDictionary throw.
                Dictionary<string, string> properties = document.RootElement.EnumerateObject().ToDictionary(p => p.Name,
                    p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.ValueKind == JsonValueKind.Null ? null : p.Value.GetRawText());
                return new TrovisERPExporterDataRecord(properties);
            }
        }

        private static string valueOf(IDictionary<string, string> a_values, string a_key)
        {
            return a_values.TryGetValue(a_key, out string value) ? value : null;
        }

        public string DeviceType { get; }

        public string FirmwareVersion { get; }

        public string SalesOrder { get; }

        public string SalesOrderItem { get; }

        public string SerialNumber { get; }

        public string TrovisViewModuleKey { get; }

        public int TrovisViewModuleVersion { get; }

        public TrovisERPExporterMappingFile ExportMappingFile { get; }

        /// <summary>
        /// Why the record can't be exported (no mapping for its device type or firmware); null if it can.
        /// </summary>
        public string InternalErrorMessage { get; }

        public TrovisERPExporterDataRecordProtocol Protocol { get; }

        public IEnumerable<TrovisERPExporterDataRecordItem> SourceItems
        {
            get { return m_sourceItems; }
        }

        public IEnumerable<TrovisERPExporterDataRecordItem> ExportItems
        {
            // ReadyForExport is tested as a flag, so combined states count too. The filter runs
            // anew at each enumeration and sees later state changes.
            get { return m_sourceItems.Where(i => (i.ExportState & TrovisERPExporterDataRecordItemStates.ReadyForExport) != 0); }
        }

        public bool HasError
        {
            get { return m_sourceItems.Any(i => (i.ExportState & TrovisERPExporterDataRecordItemStates.Error) != 0); }
        }

        public bool HasWarning
        {
            get { return m_sourceItems.Any(i => (i.ExportState & TrovisERPExporterDataRecordItemStates.Warning) != 0); }
        }

        public bool HasMessage
        {
            get { return m_sourceItems.Any(i => (i.ExportState & TrovisERPExporterDataRecordItemStates.Message) != 0); }
        }

        public string MountingFileNameWithoutExtension { get; private set; }

        /// <summary>
        /// "&lt;sales order&gt;-&lt;item&gt;_&lt;serial number&gt;", with "_&lt;tag&gt;" where the device has a
        /// tag; characters that no file name may hold become '_'.
        /// </summary>
        public void CreateMountingFileNameWithoutExtension(string tag)
        {
            // With SalesOrder " 4711 ", SalesOrderItem "10", serial number "S1" and no tag, the
            // name is "4711-10_S1". A blank part is left out together with its separator, so
            // without an item the name is "4711_S1".
            string strOrder = string.Join("-", new[] { SalesOrder, SalesOrderItem }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
            string strName = string.Join("_", new[] { strOrder, SerialNumber, tag }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
            // Only the characters themselves are replaced, so a tag "A/B" becomes "A_B". The name
            // can still be empty if every part is blank.
            MountingFileNameWithoutExtension = string.Concat(strName.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
        }

        public event EventHandler StatusInfoInvalidated;

        public void InvalidateStatusInfo()
        {
            StatusInfoInvalidated?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<StatusInfo> GetStatusInfo()
        {
            // ToList takes a snapshot, so later state changes don't alter a list already handed
            // out.
            return m_sourceItems.SelectMany(i => i.GetStatusInfo()).ToList();
        }

        public void Dispose()
        {
            // Only the subscribers are dropped. The items and their states stay.
            StatusInfoInvalidated = null;
        }
    }
}
