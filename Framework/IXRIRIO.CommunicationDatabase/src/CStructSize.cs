namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// Size of a struct in bytes; variable sized parameters count with 0.
    /// </summary>
    public class CStructSize
    {
        private int m_nTotalBytes;

        public CStructSize(int a_nTotalBytes)
        {
            m_nTotalBytes = a_nTotalBytes;
        }

        public int totalBytes
        {
            get { return m_nTotalBytes; }
        }
    }
}
