using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SdcWPFGUI
{
    /// <summary>
    /// A protocol library of a memory pen or memory module: its connection reaches the memory on
    /// a serial port, COM1 until the parameter "Connection" names another.
    /// </summary>
    public abstract class CSdcMemoryGUI : CSdcLocalGUI
    {
        public const string DEFAULT_CONNECTION = "COM1";

        protected CSdcMemoryGUI(CMemoryClientConnection a_connection)
        {
            m_remoteClientConnection = a_connection;
        }

        public override string getParameterErrorEnumText(RWParameterErrorEnum a_error)
        {
            CMemoryClientConnection connection = (CMemoryClientConnection)m_remoteClientConnection;
            return connection.errorText(a_error);
        }
    }
}
