// Stand-in for the native serial interface library of the KT memory module (the SCI functions that
// connect to the memory pen on a COM port and read and write its EEPROM over the IIC bus).
// The native library and the memory pen are not available here: the stand-in plays an expanded
// (8K) memory module. Its EEPROM image is held in memory, all 0 at the start; in 2K mode the lower
// 2K of it are addressed, in 8K mode all of it. Reads give what was written before.
using System;

namespace IXRIRIO.SdcMemoryModuleKT
{
    public static class CSerialPInvoke
    {
        /// <summary>
        /// Status the functions return when no memory pen answers; 0 is success.
        /// </summary>
        public const int SCI_NO_DEVICE = 1;

        private const int SIZE_2K = 2048;
        private const int SIZE_8K = 8192;

        private static readonly object s_lock = new object();
        private static readonly byte[] s_image = new byte[SIZE_8K];
        private static int s_nModeSize = SIZE_2K;
        private static bool s_bConnected;

        public static int SCIConnect(string a_strConnection)
        {
            lock (s_lock)
            {
                s_bConnected = !string.IsNullOrEmpty(a_strConnection);
                return s_bConnected ? 0 : SCI_NO_DEVICE;
            }
        }

        public static int SCIDisconnect()
        {
            lock (s_lock)
            {
                s_bConnected = false;
                return 0;
            }
        }

        /// <summary>
        /// True while the (8K) module is connected.
        /// </summary>
        public static bool SCIIs8KModule()
        {
            lock (s_lock)
            {
                return s_bConnected;
            }
        }

        public static int SCISwitchTo8KModule()
        {
            return switchMode(SIZE_8K);
        }

        public static int SCISwitchTo2KModule()
        {
            return switchMode(SIZE_2K);
        }

        private static int switchMode(int a_nSize)
        {
            lock (s_lock)
            {
                if (!s_bConnected)
                {
                    return SCI_NO_DEVICE;
                }
                s_nModeSize = a_nSize;
                return 0;
            }
        }

        /// <summary>
        /// a_progress is the caller's progress callback (progressDelegate: bytes done, out abort); it
        /// is called after each byte, and an abort ends the transfer.
        /// </summary>
        public static int SCIReadBlock(uint a_nAddress, uint a_nLength, byte[] a_data, bool a_bLargeEEprom, Delegate a_progress)
        {
            return transfer(a_nAddress, a_nLength, a_data, false, a_progress);
        }

        public static int SCIWriteBlock(uint a_nAddress, uint a_nLength, byte[] a_data, bool a_bLargeEEprom, Delegate a_progress)
        {
            return transfer(a_nAddress, a_nLength, a_data, true, a_progress);
        }

        /// <summary>
        /// The addresses wrap within the size of the current mode, as the EEPROM's address counter does.
        /// </summary>
        private static int transfer(uint a_nAddress, uint a_nLength, byte[] a_data, bool a_bWrite, Delegate a_progress)
        {
            for (int i = 0; i < a_nLength; i++)
            {
                lock (s_lock)
                {
                    if (!s_bConnected)
                    {
                        return SCI_NO_DEVICE;
                    }
                    long nCell = (a_nAddress + i) % s_nModeSize;
                    if (a_bWrite)
                    {
                        s_image[nCell] = a_data[i];
                    }
                    else
                    {
                        a_data[i] = s_image[nCell];
                    }
                }
                if (a_progress != null)
                {
                    object[] args = new object[] { i + 1, false };
                    a_progress.DynamicInvoke(args);
                    if ((bool)args[1])
                    {
                        return SCI_NO_DEVICE;
                    }
                }
            }
            return 0;
        }

        public static int SCISendByte(byte a_nByte)
        {
            lock (s_lock)
            {
                return s_bConnected ? 0 : SCI_NO_DEVICE;
            }
        }

        /// <summary>
        /// The acknowledge bit: 0 when the connected module pulls the data line low, 1 without one.
        /// </summary>
        public static int SCIReadAck()
        {
            lock (s_lock)
            {
                return s_bConnected ? 0 : 1;
            }
        }
    }
}
