using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.LorraVia.Model
{
    /// <summary>
    /// Data records without the Oracle database, for trying the export: each row of the table
    /// "_MockDataRecords" of LorraVia/MockData.xml is a record (column Description and the Oracle
    /// columns).
    /// </summary>
    public class MockDataManager : IDataManager
    {
        private const string MOCK_DATA_TABLE_NAME = "_MockDataRecords";
        private const string DESCRIPTION_COLUMN_NAME = "Description";

        private readonly string m_strFileName;

        /// <summary>
        /// By default MockData.xml in the LorraVia folder beside this assembly.
        /// </summary>
        public MockDataManager()
            : this(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "LorraVia", "MockData.xml"))
        {
        }

        public MockDataManager(string a_strFileName)
        {
            m_strFileName = a_strFileName;
        }

        /// <summary>
        /// Connect and Disconnect only set this flag; the records are read whether or not it is
        /// set.
        /// </summary>
        public bool IsConnected { get; private set; }

        public void Connect()
        {
            IsConnected = true;
        }

        public void Disconnect()
        {
            IsConnected = false;
        }

        /// <summary>
        /// The records of the mock data file, each made anew.
        /// </summary>
        public IEnumerable<MockDataRecord> MockDataRecords
        {
            get
            {
                // The file is read again on every get, so edits show at once, and each serial
                // number lookup reads it in full.
                CTurboDataSet dataSet = new CTurboDataSet();
                dataSet.readXml(m_strFileName);
                CTurboDataTable table = dataSet.getTable(MOCK_DATA_TABLE_NAME);
                List<MockDataRecord> records = new List<MockDataRecord>();
                table.foreachRowDo(row =>
                {
                    // Keyed by column name without Description; two columns of the same name would
                    // make ToDictionary throw.
                    Dictionary<string, string> values = table.columns.Select((c, i) => new KeyValuePair<string, string>(c, row[i]))
                        .Where(v => v.Key != DESCRIPTION_COLUMN_NAME).ToDictionary(v => v.Key, v => v.Value);
                    records.Add(new MockDataRecord(row[table.indexOfColumn(DESCRIPTION_COLUMN_NAME)], values));
                });
                return records;
            }
        }

        public IRenvirexExportDataRecord GetDataRecordBySerialNumber(int a_serialNumber)
        {
            // Serial numbers that don't parse as int never match; the first match wins.
            return MockDataRecords.FirstOrDefault(r => int.TryParse(r.SerialNumber, out int nSerialNumber) && nSerialNumber == a_serialNumber);
        }
    }
}
