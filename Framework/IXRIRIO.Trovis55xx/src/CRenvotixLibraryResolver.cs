using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace IXRIRIO.Trovis55xx
{
    /// <summary>
    /// Resolves the device firmware libraries that the 55xx device modules import by their Windows
    /// names (".\TV4_RENVOTIX_&lt;device&gt;_&lt;x86|x64&gt;_&lt;version&gt;.dll"): the library itself
    /// when it is beside the module, else the stand-in of the firmware built from stubs/RENVOTIX
    /// for the device's memory image size (8192 bytes for the 5578, 4096 for the others).
    /// Each device module registers its assembly once, when it is loaded.
    /// </summary>
    public static class CRenvotixLibraryResolver
    {
        private const string LIBRARY_PREFIX = "TV4_RENVOTIX_";

        public static void register(Assembly a_assembly)
        {
            NativeLibrary.SetDllImportResolver(a_assembly, resolve);
        }

        private static IntPtr resolve(string a_strLibraryName, Assembly a_assembly, DllImportSearchPath? a_searchPath)
        {
            string strFileName = Path.GetFileName(a_strLibraryName.Replace('\\', '/'));
            if (!strFileName.StartsWith(LIBRARY_PREFIX, StringComparison.OrdinalIgnoreCase))
            {
                return IntPtr.Zero;
            }
            string strDirectory = Path.GetDirectoryName(a_assembly.Location) ?? AppContext.BaseDirectory;
            if (NativeLibrary.TryLoad(Path.Combine(strDirectory, strFileName), out IntPtr library))
            {
                return library;
            }
            string strStandIn = LIBRARY_PREFIX + (strFileName.Contains("5578") ? "8192" : "4096")
                + (OperatingSystem.IsWindows() ? ".dll" : ".so");
            foreach (string strFolder in new[] { strDirectory, AppContext.BaseDirectory })
            {
                if (NativeLibrary.TryLoad(Path.Combine(strFolder, strStandIn), out library))
                {
                    return library;
                }
            }
            return IntPtr.Zero;
        }
    }
}
