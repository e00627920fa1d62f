/*
 * Gives read-only access to the configuration, extra string settings, recent files, the test
 * directory, the language file and the operation mode.
 */
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

public interface IAppHelper
{
    Config                       Option         { get; }
    Dictionary<string, string>   OtherSettings  { get; }
    RecentFiles                  RecentFilesList { get; }
    string TestDirectory  { get; }
    string LanguageFile   { get; }
    StateOperationMode           OperationMode  { get; } 

    /// <summary>
    /// Normal is declared first, so it has the value 0 and is the default.
    /// </summary>
    public enum StateOperationMode
    {
        Normal,
        Develop,
    }

}
