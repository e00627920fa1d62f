namespace IXRIRIO.View4.LorraVia.Model
{
    /// <summary>
    /// How to reach the Oracle database: data source, user, password and the table (or view) of the
    /// data records.
    /// </summary>
    public class OracleDataManagerCredentials
    {
        public static OracleDataManagerCredentials Empty { get; } = new OracleDataManagerCredentials();

        public string DataSource { get; set; } = string.Empty;

        public string UserId { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;

        public string TableName { get; set; } = string.Empty;
    }
}
