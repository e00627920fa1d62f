namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A communication protocol the module offers.
    /// </summary>
    public interface IBaseSdcTable
    {
        string protocolName { get; }
        string library { get; }
        bool hidden { get; }
        IBaseParameter address { get; }
        bool addressInfobar { get; }

        /// <summary>
        /// A communication setting of the protocol (a further column of its row in "_Protocols",
        /// such as Topic or DatabaseFile); null when the protocol sets none.
        /// </summary>
        string getCommunicationParameterValue(string a_strName);
    }
}
