// Stand-in for the native serial interface library of the KT memory module (the SCI functions that
// connect to the memory pen on a COM port and read and write its EEPROM over the IIC bus).
// The native library and the memory pen are not available here: the stand-in finds no pen, so
// connecting fails, no transfer takes place and no byte is acknowledged.
using System;

namespace IXRIRIO.SdcMemoryModuleKT
{
    public static class CSerialPInvoke
    {
        /// <summary>
        /// Status the functions return when no memory pen answers; 0 is success.
        /// </summary>
        public const int SCI_NO_DEVICE = 1;

        public static int SCIConnect(string a_strConnection)
        {
            return SCI_NO_DEVICE;
        }

        public static int SCIDisconnect()
        {
            return 0;
        }

        public static bool SCIIs8KModule()
        {
            return false;
        }

        public static int SCISwitchTo8KModule()
        {
            return SCI_NO_DEVICE;
        }

        public static int SCISwitchTo2KModule()
        {
            return SCI_NO_DEVICE;
        }

        /// <summary>
        /// a_progress is the caller's progress callback (progressDelegate); without a pen it is never called.
        /// </summary>
        public static int SCIReadBlock(uint a_nAddress, uint a_nLength, byte[] a_data, bool a_bLargeEEprom, Delegate a_progress)
        {
            return SCI_NO_DEVICE;
        }

        public static int SCIWriteBlock(uint a_nAddress, uint a_nLength, byte[] a_data, bool a_bLargeEEprom, Delegate a_progress)
        {
            return SCI_NO_DEVICE;
        }

        public static int SCISendByte(byte a_nByte)
        {
            return SCI_NO_DEVICE;
        }

        /// <summary>
        /// The acknowledge bit: 1 (no acknowledge), since no device pulls the data line low.
        /// </summary>
        public static int SCIReadAck()
        {
            return 1;
        }
    }
}
