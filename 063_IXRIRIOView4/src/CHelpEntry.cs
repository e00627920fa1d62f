namespace IXRIRIO.View4
{
    /// <summary>
    /// One document of the help menu: a file to open or a web address.
    /// </summary>
    internal class CHelpEntry
    {
        public CHelpEntry(string a_strName, string a_strPathOrUrl, bool a_bIsHttpLink)
        {
            name = a_strName;
            pathOrUrl = a_strPathOrUrl;
            isHttpLink = a_bIsHttpLink;
        }

        public string name { get; private set; }

        public string pathOrUrl { get; private set; }

        public bool isHttpLink { get; private set; }
    }
}
