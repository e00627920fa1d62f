using System.Runtime.CompilerServices;

namespace IXRIRIO.Trovis55xx
{
    /// <summary>
    /// Compiled into each 55xx device module: when the module is loaded, its firmware library
    /// imports are handed to CRenvotixLibraryResolver.
    /// </summary>
    internal static class CRenvotixModuleInitializer
    {
        [ModuleInitializer]
        internal static void register()
        {
            CRenvotixLibraryResolver.register(typeof(CRenvotixModuleInitializer).Assembly);
        }
    }
}
