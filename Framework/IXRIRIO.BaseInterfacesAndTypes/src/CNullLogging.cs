namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// Logging that drops every line.
    /// </summary>
    public class CNullLogging : ILogging
    {
        public void addLogLine(string a_strCategory, string a_strMessage, int a_nPriority)
        {
        }
    }
}
