/*
 * Names the registry key groups under the current user (Settings, Modules) and under the local
 * machine (Modules, numbered 1).
 */
using Microsoft.Win32;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TrovisView4SettingsManager
{
    internal enum TCurrentUserTrovisRegistryKeys
    {
        Settings,
        Modules
    }

    internal enum TLocalMachineTrovisRegistryKeys
    {
        Modules = 1
    }
}
