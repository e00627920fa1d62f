using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// The add-on's configuration file (a TurboDataSet file), read when the add-ons have started.
/// </summary>
public class CConfigurationFile
{
    public CTurboDataSet Data { get; private set; }

    /// <summary>
    /// Reads the file; a file that does not exist leaves the configuration empty.
    /// </summary>
    public void CreateFromFile(string a_strFileName)
    {
        Data = File.Exists(a_strFileName) ? CTurboDataSet.createFromFile(a_strFileName) : null;
    }
}
