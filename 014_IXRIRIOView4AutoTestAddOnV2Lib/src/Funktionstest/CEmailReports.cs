namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest
{
    /// <summary>
    /// The report of a run for one mail address: how many tests failed and the files to attach.
    /// </summary>
    public class CEmailReports
    {
        public CEmailReports(string a_strEmailAdress, string a_strDirectoryPath)
        {
            EmailAdress = a_strEmailAdress;
            DirectoryPath = a_strDirectoryPath;
        }

        public string EmailAdress { get; }
        public string DirectoryPath { get; }
        public int FehlerAnzahl { get; set; } = 1;
        public List<string> Attachmentpaths { get; } = new List<string>();
    }
}
