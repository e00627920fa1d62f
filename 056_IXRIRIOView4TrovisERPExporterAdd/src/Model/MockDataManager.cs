using System.IO;
using System.Reflection;
using System.Text.Json;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// Data records without the data API, for trying the export: each JSON file of the folder
    /// TrovisERPExporterAddOn/MockData beside the add-on is a record as the API answers it.
    /// </summary>
    public class MockDataManager : IDataManager
    {
        private readonly string m_strDirectory;

        public MockDataManager()
            : this(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TrovisERPExporterAddOn", "MockData"))
        {
        }

        public MockDataManager(string a_strDirectory)
        {
            m_strDirectory = a_strDirectory;
        }

        /// <summary>
        /// The file of each serial number of the mock data.
        /// </summary>
        public Dictionary<string, string> TestFileNameBySerialNumber
        {
            get
            {
                Dictionary<string, string> files = new Dictionary<string, string>();
                foreach (string strFile in Directory.Exists(m_strDirectory) ? Directory.GetFiles(m_strDirectory, "*.json") : new string[0])
                {
                    using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(strFile)))
                    {
                        if (document.RootElement.TryGetProperty(TrovisERPExporterDataRecord.SERIAL_NUMBER_PROPERTY_NAME, out JsonElement serialNumber))
                        {
                            files[serialNumber.GetString()] = strFile;
                        }
                    }
                }
                return files;
            }
        }

        /// <summary>
        /// Fails (KeyNotFoundException) for a serial number that the mock data lacks.
        /// </summary>
        public Task<ITrovisERPExporterDataRecord> GetDataRecordBySerialNumberAsync(string a_serialNumber)
        {
            string strFile = TestFileNameBySerialNumber[a_serialNumber];
            return Task.FromResult<ITrovisERPExporterDataRecord>(TrovisERPExporterDataRecord.FromJson(File.ReadAllText(strFile)));
        }
    }
}
