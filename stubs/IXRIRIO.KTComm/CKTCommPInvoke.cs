// Stand-in for the native KT communication library (the EvteRia functions that connect to a KT 55xx
// controller on a COM port and read and write its holding registers and coils).
// The native library and the controller are not available here: the stand-in finds no device, so
// connecting fails, no register or coil is transferred and the buffers stay as they are.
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

        public static int EvteRiaPIConnectToDevice()
        {
            return EVTERIA_NO_DEVICE;
        }

        public static int EvteRiaPIDisconnectFromDevice()
        {
            return 0;
        }

        public static bool EvteRiaPIIsDeviceConnected()
        {
            return false;
        }

        public static int EvteRiaPIResetRegler()
        {
            return EVTERIA_NO_DEVICE;
        }

        public static int EvteRiaSetCommParameter(string a_strName, string a_strValue)
        {
            return 0;
        }

        public static int EvteRiaPIReadHRBlock(UInt32 a_nStart, UInt32 a_nCount, UInt16[] a_data)
        {
            return EVTERIA_NO_DEVICE;
        }

        public static int EvteRiaPIReadCoilBlock(UInt32 a_nStart, UInt32 a_nCount, UInt16[] a_data)
        {
            return EVTERIA_NO_DEVICE;
        }

        public static int EvteRiaPIWriteHRBlock(UInt32 a_nStart, UInt32 a_nCount, UInt16[] a_data)
        {
            return EVTERIA_NO_DEVICE;
        }

        public static int EvteRiaPIWriteCoilBlock(UInt32 a_nStart, UInt32 a_nCount, UInt16[] a_data)
        {
            return EVTERIA_NO_DEVICE;
        }
    }
}
