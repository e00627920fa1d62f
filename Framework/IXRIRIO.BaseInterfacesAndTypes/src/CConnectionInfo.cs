namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// A connection a device can be reached through: the string the driver opens and the name shown.
    /// </summary>
    public class CConnectionInfo
    {
        private string m_strConnectionString;
        private string m_strConnectionDisplayName;

        public CConnectionInfo(string a_strConnectionString, string a_strConnectionDisplayName)
        {
            m_strConnectionString = a_strConnectionString;
            m_strConnectionDisplayName = a_strConnectionDisplayName;
        }

        public string connectionString
        {
            get { return m_strConnectionString; }
        }

        public string connectionDisplayName
        {
            get { return m_strConnectionDisplayName; }
        }

        public override string ToString()
        {
            return m_strConnectionDisplayName;
        }
    }
}
