namespace IXRIRIO.TroFileManager
{
    /// <summary>
    /// A file stored inside a parameter file: its name and its content.
    /// </summary>
    public class CAdditionalFileEntry
    {
        public CAdditionalFileEntry(string a_strFileName, byte[] a_data)
        {
            fileName = a_strFileName;
            data = a_data;
        }

        public string fileName { get; }

        public byte[] data { get; }
    }
}
