// Stand-in for the native KT communication library (the EvteRia functions that connect to a KT 55xx
// controller on a COM port and read and write its holding registers and coils).
// The native library and the controller are not available here: the stand-in plays the controller.
// Its holding registers and coils are held in memory, all 0 at the start; a connect succeeds once a
// port is configured (communication parameter "Port"); reads give what was written before.
using System;

namespace IXRIRIO.FENTELOR
{
    public static class CKTCommPInvoke
    {
        /// <summary>
        /// Status the functions return when no controller answers. Connect and the reads report 0
        /// on success, the writes 1; -1 to -3 are the controller's exception codes.
        /// </summary>
        public const int EVTERIA_NO_DEVICE = -10;

        /// <summary>
        /// The controller's exception code for an address outside its register range.
        /// </summary>
        public const int EVTERIA_ILLEGAL_DATA_ADDRESS = -2;

        private const int REGISTER_COUNT = 65536;

        private static readonly object s_lock = new object();
        private static readonly UInt16[] s_holdingRegisters = new UInt16[REGISTER_COUNT];
        private static readonly UInt16[] s_coils = new UInt16[REGISTER_COUNT];
        private static string s_strPort;
        private static bool s_bConnected;

        public static int EvteRiaPIConnectToDevice()
        {
            lock (s_lock)
            {
                s_bConnected = !string.IsNullOrEmpty(s_strPort);
                return s_bConnected ? 0 : EVTERIA_NO_DEVICE;
            }
        }

        public static int EvteRiaPIDisconnectFromDevice()
        {
            lock (s_lock)
            {
                s_bConnected = false;
                return 0;
            }
        }

        public static bool EvteRiaPIIsDeviceConnected()
        {
            lock (s_lock)
            {
                return s_bConnected;
            }
        }

        /// <summary>
        /// The controller restarts; its registers keep their content.
        /// </summary>
        public static int EvteRiaPIResetRegler()
        {
            lock (s_lock)
            {
                return s_bConnected ? 0 : EVTERIA_NO_DEVICE;
            }
        }

        public static int EvteRiaSetCommParameter(string a_strName, string a_strValue)
        {
            lock (s_lock)
            {
                if (a_strName == "Port")
                {
                    s_strPort = a_strValue;
                }
                return 0;
            }
        }

        public static int EvteRiaPIReadHRBlock(UInt32 a_nStart, UInt32 a_nCount, UInt16[] a_data)
        {
            return transfer(s_holdingRegisters, a_nStart, a_nCount, a_data, false, 0);
        }

        public static int EvteRiaPIReadCoilBlock(UInt32 a_nStart, UInt32 a_nCount, UInt16[] a_data)
        {
            return transfer(s_coils, a_nStart, a_nCount, a_data, false, 0);
        }

        public static int EvteRiaPIWriteHRBlock(UInt32 a_nStart, UInt32 a_nCount, UInt16[] a_data)
        {
            return transfer(s_holdingRegisters, a_nStart, a_nCount, a_data, true, 1);
        }

        public static int EvteRiaPIWriteCoilBlock(UInt32 a_nStart, UInt32 a_nCount, UInt16[] a_data)
        {
            return transfer(s_coils, a_nStart, a_nCount, a_data, true, 1);
        }

        /// <summary>
        /// Copies a_nCount registers from a_nStart on between the controller's memory and a_data; a
        /// coil holds 1 when a non-zero value is written to it.
        /// </summary>
        private static int transfer(UInt16[] a_memory, UInt32 a_nStart, UInt32 a_nCount, UInt16[] a_data, bool a_bWrite, int a_nSuccess)
        {
            lock (s_lock)
            {
                if (!s_bConnected)
                {
                    return EVTERIA_NO_DEVICE;
                }
                if ((ulong)a_nStart + a_nCount > REGISTER_COUNT || a_nCount > a_data.Length)
                {
                    return EVTERIA_ILLEGAL_DATA_ADDRESS;
                }
                for (int i = 0; i < a_nCount; i++)
                {
                    if (!a_bWrite)
                    {
                        a_data[i] = a_memory[a_nStart + i];
                    }
                    else if (a_memory == s_coils)
                    {
                        a_memory[a_nStart + i] = (UInt16)(a_data[i] != 0 ? 1 : 0);
                    }
                    else
                    {
                        a_memory[a_nStart + i] = a_data[i];
                    }
                }
                return a_nSuccess;
            }
        }
    }
}
