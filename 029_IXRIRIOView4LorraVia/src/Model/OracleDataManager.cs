using System;
using System.Collections.Generic;
using IXRIRIO.View4.LorraVia.Resources;
using Oracle.ManagedDataAccess.Client;

namespace IXRIRIO.View4.LorraVia.Model
{
    /// <summary>
    /// Reads the data records from the Oracle database: the row of the credentials' table whose
    /// SERIALNO is the serial number, each column an Oracle value.
    /// </summary>
    public class OracleDataManager : IDataManager, IDisposable
    {
        private readonly OracleDataManagerCredentials m_credentials;
        private OracleConnection m_connection;

        public OracleDataManager(OracleDataManagerCredentials a_credentials)
        {
            m_credentials = a_credentials ?? throw new ArgumentNullException(nameof(a_credentials));
        }

        public bool IsConnected
        {
            // True only while a connection exists and is open; after Disconnect it is false.
            get { return m_connection != null && m_connection.State == System.Data.ConnectionState.Open; }
        }

        public void Connect()
        {
            // Only the data source is checked; user id and password are passed as they are.
            if (string.IsNullOrWhiteSpace(m_credentials.DataSource))
            {
                throw new InvalidOperationException(LorraViaResources.LanguageManager.getString("MissingDatabaseCredentials"));
            }
            OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder
            {
                DataSource = m_credentials.DataSource,
                UserID = m_credentials.UserId,
                Password = m_credentials.Password
            };
            m_connection = new OracleConnection(builder.ConnectionString);
            m_connection.Open();
        }

        public void Disconnect()
        {
            // Close keeps the connection object, so Connect or Dispose may follow.
            m_connection?.Close();
        }

        public IRenvirexExportDataRecord GetDataRecordBySerialNumber(int a_serialNumber)
        {
            // m_connection is null until Connect has run.
            using (OracleCommand command = m_connection.CreateCommand())
            {
                // the table name comes from the credentials file, the serial number is a parameter
                command.CommandText = "SELECT * FROM " + m_credentials.TableName + " WHERE " + RenvirexExportDataRecord.SERIAL_NUMBER_COLUMN_NAME + " = :serialNumber";
                // By default ODP.NET binds by position; BindByName matches ":serialNumber" by
                // name.
                command.BindByName = true;
                command.Parameters.Add(new OracleParameter("serialNumber", a_serialNumber));
                using (OracleDataReader reader = command.ExecuteReader())
                {
                    // No row gives null; of several rows only the first is used.
                    if (!reader.Read())
                    {
                        return null;
                    }
                    // Case-insensitive so column names are found in any case.
                    Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // A database null becomes the empty string; the invariant culture keeps
                        // numbers and dates free of the user's locale.
                        values[reader.GetName(i)] = reader.IsDBNull(i) ? string.Empty : Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    return new RenvirexExportDataRecord(values);
                }
            }
        }

        public void Dispose()
        {
            m_connection?.Dispose();
            m_connection = null;
        }
    }
}
