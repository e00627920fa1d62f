namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// The test files opened last, the newest first.
/// </summary>
public class RecentFiles
{
    public const int MAX_FILES = 10;

    public List<string> ListFileName { get; set; } = new List<string>();

    public void Add(string a_strFileName)
    {
        ListFileName.RemoveAll(f => string.Equals(f, a_strFileName, StringComparison.OrdinalIgnoreCase));
        ListFileName.Insert(0, a_strFileName);
        if (ListFileName.Count > MAX_FILES)
        {
            ListFileName.RemoveRange(MAX_FILES, ListFileName.Count - MAX_FILES);
        }
    }
}
