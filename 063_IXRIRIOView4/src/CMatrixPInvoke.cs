/*
 * Wraps four native functions, each imported twice (once from matrix32.dll and once from
 * matrix64.dll), behind internal methods that choose the import matching the process bitness at
 * call time. IntPtr.Size is 4 in a 32-bit process, so those calls go to matrix32.dll, and any
 * other size goes to matrix64.dll. The runtime loads a library only when one of its imports is
 * first called. Native return codes are passed back unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace IXRIRIO.View4
{
    internal static class CMatrixPInvoke
    {
        /// <summary>
        /// The 32-bit and 64-bit imports share EntryPoint names, so the C# method names differ by
        /// their 32 or 64 suffix.
        /// </summary>
        [DllImport("matrix32.dll", EntryPoint = "Init_MatrixAPI")]
        static extern short Init_MatrixAPI32();

        [DllImport("matrix32.dll", EntryPoint = "Release_MatrixAPI")]
        static extern short Release_MatrixAPI32();

        [DllImport("matrix32.dll", EntryPoint = "Dongle_Count")]
        static extern short Dongle_Count32(
          Int16 a_nPort
        );

        [DllImport("matrix32.dll", EntryPoint = "Dongle_ReadData")]
        static extern short Dongle_ReadData32(
          Int32 a_nUserCode, [In, Out]int[] a_nData, Int16 a_nCount, Int16 a_nDongleNr, Int16 a_nPortNr
        );

        [DllImport("matrix64.dll", EntryPoint = "Init_MatrixAPI")]
        static extern short Init_MatrixAPI64();

        [DllImport("matrix64.dll", EntryPoint = "Release_MatrixAPI")]
        static extern short Release_MatrixAPI64();

        [DllImport("matrix64.dll", EntryPoint = "Dongle_Count")]
        static extern short Dongle_Count64(
          Int16 a_nPort
        );

        [DllImport("matrix64.dll", EntryPoint = "Dongle_ReadData")]
        static extern short Dongle_ReadData64(
          Int32 a_nUserCode, [In, Out]int[] a_nData, Int16 a_nCount, Int16 a_nDongleNr, Int16 a_nPortNr
        );

        internal static Int16 Init_MatrixAPI()
        {
            if (IntPtr.Size == 4)
                return Init_MatrixAPI32();

            return Init_MatrixAPI64();
        }

        internal static Int16 Release_MatrixAPI()
        {
            if (IntPtr.Size == 4)
                return Release_MatrixAPI32();

            return Release_MatrixAPI64();
        }

        internal static Int16 Dongle_Count(Int16 a_nPort)
        {
            if (IntPtr.Size == 4)
                return Dongle_Count32(a_nPort);

            return Dongle_Count64(a_nPort);
        }

        /// <summary>
        /// The array is marshalled [In, Out], so values the native function writes into it are
        /// visible in the caller's array after the call.
        /// </summary>
        internal static Int16 Dongle_ReadData(Int32 a_nUserCode, int[] a_nData, Int16 a_nCount, Int16 a_nDongleNr, Int16 a_nPortNr)
        {
            if (IntPtr.Size == 4)
                return Dongle_ReadData32(a_nUserCode, a_nData, a_nCount, a_nDongleNr, a_nPortNr);

            return Dongle_ReadData64(a_nUserCode, a_nData, a_nCount, a_nDongleNr, a_nPortNr);
        }
    }
}
