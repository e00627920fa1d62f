// Stand-in for the FTDI D2XX driver (ftd2xx.dll) that the USB transport of the SSP driver calls.
// The native driver and its devices are not available here: the stand-in lists no device, and
// opening or using a device fails with the driver's own status codes.
using System;
using System.Text;

namespace IXRIRIO.BR
{
    public static class CFT232RPInvoke
    {
        public enum FT_STATUS : uint
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER
        }

        public const FT_STATUS FT_OK = FT_STATUS.FT_OK;

        public const byte FT_DATA_BITS_7 = 7;
        public const byte FT_DATA_BITS_8 = 8;
        public const byte FT_STOP_BITS_1 = 0;
        public const byte FT_STOP_BITS_2 = 2;
        public const byte FT_PARITY_NONE = 0;
        public const uint FT_PURGE_RX = 1;
        public const uint FT_PURGE_TX = 2;

        /// <summary>
        /// Always reports zero devices, whereas the D2XX driver counts the devices attached.
        /// </summary>
        public static FT_STATUS FT_CreateDeviceInfoList(out uint a_nDeviceCount)
        {
            a_nDeviceCount = 0;
            return FT_STATUS.FT_OK;
        }

        public static FT_STATUS FT_GetDeviceInfoDetail(uint a_nIndex, out uint a_nFlags, out uint a_nType, out uint a_nID, out uint a_nLocID,
            StringBuilder a_strSerialNumber, StringBuilder a_strDescription, out IntPtr a_hDevice)
        {
            a_nFlags = 0;
            a_nType = 0;
            a_nID = 0;
            a_nLocID = 0;
            a_hDevice = IntPtr.Zero;
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        public static FT_STATUS FT_Open(int a_nIndex, out IntPtr a_hDevice)
        {
            a_hDevice = IntPtr.Zero;
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        /// <summary>
        /// This call and those below fail with FT_INVALID_HANDLE for any handle, whereas the driver
        /// acts on a handle that FT_Open returned.
        /// </summary>
        public static FT_STATUS FT_Close(IntPtr a_hDevice)
        {
            return FT_STATUS.FT_INVALID_HANDLE;
        }

        public static FT_STATUS FT_SetBaudRate(IntPtr a_hDevice, int a_nBaud)
        {
            return FT_STATUS.FT_INVALID_HANDLE;
        }

        public static FT_STATUS FT_SetDtr(IntPtr a_hDevice)
        {
            return FT_STATUS.FT_INVALID_HANDLE;
        }

        public static FT_STATUS FT_SetDataCharacteristics(IntPtr a_hDevice, byte a_nWordLength, byte a_nStopBits, byte a_nParity)
        {
            return FT_STATUS.FT_INVALID_HANDLE;
        }

        public static FT_STATUS FT_Purge(IntPtr a_hDevice, uint a_nMask)
        {
            return FT_STATUS.FT_INVALID_HANDLE;
        }

        public static FT_STATUS FT_SetTimeouts(IntPtr a_hDevice, uint a_nReadTimeout, uint a_nWriteTimeout)
        {
            return FT_STATUS.FT_INVALID_HANDLE;
        }

        public static FT_STATUS FT_GetQueueStatus(IntPtr a_hDevice, out uint a_nRxBytes)
        {
            a_nRxBytes = 0;
            return FT_STATUS.FT_INVALID_HANDLE;
        }

        public static FT_STATUS FT_Write(IntPtr a_hDevice, byte[] a_nBuffer, uint a_nBytesToWrite, out uint a_nBytesWritten)
        {
            a_nBytesWritten = 0;
            return FT_STATUS.FT_INVALID_HANDLE;
        }

        public static FT_STATUS FT_Read(IntPtr a_hDevice, byte[] a_nBuffer, uint a_nBytesToRead, out uint a_nBytesReturned)
        {
            a_nBytesReturned = 0;
            return FT_STATUS.FT_INVALID_HANDLE;
        }
    }
}
