namespace IXRIRIO.StandardTrovisCommonSIF.EventLogging
{
    /// <summary>
    /// One column of the event log: its name is the id of its header text.
    /// </summary>
    public class CEventLoggingField
    {
        public CEventLoggingField(string a_strName)
        {
            name = a_strName;
        }

        public string name { get; private set; }
    }
}
