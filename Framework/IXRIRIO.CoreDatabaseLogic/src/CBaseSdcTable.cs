using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A communication protocol that the module offers (a row of table "_Protocols": Name,
    /// Library, Address, AddressInfobar, Hidden).
    /// </summary>
    public class CBaseSdcTable : IBaseSdcTable
    {
        public CBaseSdcTable(string a_strProtocolName, string a_strLibrary, IBaseParameter a_address, bool a_bAddressInfobar, bool a_bHidden)
        {
            protocolName = a_strProtocolName;
            library = a_strLibrary;
            address = a_address;
            addressInfobar = a_bAddressInfobar;
            hidden = a_bHidden;
        }

        public string protocolName { get; }

        /// <summary>
        /// The communication library that serves the protocol.
        /// </summary>
        public string library { get; }

        /// <summary>
        /// The parameter holding the device address, or null.
        /// </summary>
        public IBaseParameter address { get; }

        public bool addressInfobar { get; }

        public bool hidden { get; }

        /// <summary>
        /// The communication settings of the protocol by name.
        /// </summary>
        public IDictionary<string, string> communicationParameters { get; } = new Dictionary<string, string>();

        public string getCommunicationParameterValue(string a_strName)
        {
            return communicationParameters.TryGetValue(a_strName, out string strValue) && strValue.Length > 0 ? strValue : null;
        }
    }
}
