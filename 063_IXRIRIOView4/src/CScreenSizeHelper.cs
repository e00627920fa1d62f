using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Finds the working area (screen without task bar) of the monitor that shows a window, in
    /// device independent units.
    /// </summary>
    internal static class CScreenSizeHelper
    {
        private const int MONITOR_DEFAULTTONEAREST = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr a_hwnd, int a_nFlags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr a_hMonitor, ref MONITORINFO a_info);

        /// <summary>
        /// A window without a handle yet (not shown so far) gets the working area of the primary
        /// screen.
        /// </summary>
        public static Rect getClientRect(Window a_window)
        {
            IntPtr hwnd = new WindowInteropHelper(a_window).Handle;
            if (hwnd == IntPtr.Zero)
            {
                return SystemParameters.WorkArea;
            }
            MONITORINFO info = new MONITORINFO();
            info.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            if (!GetMonitorInfo(MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST), ref info))
            {
                return SystemParameters.WorkArea;
            }
            Rect workArea = new Rect(info.rcWork.left, info.rcWork.top, info.rcWork.right - info.rcWork.left, info.rcWork.bottom - info.rcWork.top);
            // the monitor reports device pixels; WPF places windows in device independent units
            PresentationSource source = PresentationSource.FromVisual(a_window);
            if (source != null && source.CompositionTarget != null)
            {
                Matrix m = source.CompositionTarget.TransformFromDevice;
                workArea = new Rect(m.Transform(workArea.TopLeft), m.Transform(workArea.BottomRight));
            }
            return workArea;
        }
    }
}
