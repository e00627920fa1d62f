using System;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.SdcMemoryModuleKT
{
    /// <summary>
    /// Byte access to the IIC bus of the memory module through the serial interface library:
    /// sends one byte and reads the acknowledge bit that the addressed EEPROM answers with.
    /// </summary>
    class CSerialCommunication
    {
        /// <summary>
        /// Language resource manager for the error messages
        /// </summary>
        CBaseLanguageResourceManager m_rm = null;
        public CBaseLanguageResourceManager rm { get { return m_rm; } set { m_rm = value; } }

        /// <summary>
        /// Sends one byte on the bus; throws when the interface does not take it.
        /// </summary>
        public void sendByte(byte a_nByte)
        {
            if (CSerialPInvoke.SCISendByte(a_nByte) != 0)
                throw new Exception(m_rm.getString("strConnectionNotOpen")); //Connection is not open
        }

        /// <summary>
        /// Reads the acknowledge bit: true when the device did not acknowledge (data line high).
        /// </summary>
        public bool readACK()
        {
            return CSerialPInvoke.SCIReadAck() != 0;
        }

        /// <summary>
        /// Throws when the device did not acknowledge the last byte.
        /// </summary>
        public void checkAck()
        {
            if (readACK())
                throw new Exception(m_rm.getString("strNoAcknowledge")); //Device did not acknowledge
        }
    }
}
