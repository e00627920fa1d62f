using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// What kind of process the program runs in.
    /// </summary>
    public static class CPlatformDetection
    {
        private const int APPMODEL_ERROR_NO_PACKAGE = 15700;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetCurrentPackageFullName(ref int a_nLength, StringBuilder a_name);

        /// <summary>
        /// True when the process runs as a packaged (store) app, which may not watch files
        /// outside its package.
        /// </summary>
        public static bool IsUwp
        {
            get
            {
                if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return false;
                }
                try
                {
                    int nLength = 0;
                    return GetCurrentPackageFullName(ref nLength, null) != APPMODEL_ERROR_NO_PACKAGE;
                }
                catch (EntryPointNotFoundException)
                {
                    return false;
                }
            }
        }
    }
}
