namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// Receiver of log lines. Priority 0 marks failures, higher values trace output.
    /// </summary>
    public interface ILogging
    {
        void addLogLine(string a_strCategory, string a_strMessage, int a_nPriority);
    }
}
