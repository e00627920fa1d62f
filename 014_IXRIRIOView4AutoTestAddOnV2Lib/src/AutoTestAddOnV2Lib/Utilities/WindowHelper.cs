/*
 * Brings a process's main window to the front, restoring it first if it is minimised.
 */
using System;
using System.Runtime.InteropServices;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities
{
    public static class WindowHelper
    {
        private const Int32 SW_RESTORE = 9;

        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr handle);

        [DllImport("User32.dll")]
        private static extern bool ShowWindow(IntPtr handle, int nCmdShow);

        [DllImport("User32.dll")]
        private static extern bool IsIconic(IntPtr handle);

        public static void BringProcessToFront(System.Diagnostics.Process process)
        {
            IntPtr handle = process.MainWindowHandle;
            // IsIconic reports a minimised window; SW_RESTORE returns it to its previous size and
            // position before SetForegroundWindow activates it.
            if (IsIconic(handle))
            {
                ShowWindow(handle, SW_RESTORE);
            }

            SetForegroundWindow(handle);
        }
    }
}
