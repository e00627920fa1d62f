/*
 * Declares a contract for connecting to a device and reading or writing a byte range at an
 * address. A flag selects large EEPROM handling, and a callback reports progress during transfers.
 * Communication parameters are passed as sorted name-value string pairs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace IXRIRIO.SdcMemoryModuleKT
{
    public interface IMemModCommunication
    {
        #region Properties
        string connection { get; set; }
        bool isMempenConnected { get; }
        bool isLargeMempen { get; }
        #endregion

        #region Methods
        void connectToDevice();
        void disconnectFromDevice();
        byte[] read(int a_nAddress, int a_nLength, bool a_bLargeEEprom, progressDelegate a_progressDelegate);
        void write(int a_nAddress, byte[] a_nData, bool a_bLargeEEprom, progressDelegate a_progressDelegate);
        void setCommunicationParameters(SortedList<String, String> a_communicationParameters);
        #endregion
    }

    /// <summary>
    /// The StdCall attribute lets this delegate be marshalled as a native function pointer; each
    /// handler receives a byte count and must assign a_bAbort.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void progressDelegate(int a_nByteProgress, out bool a_bAbort);
}
