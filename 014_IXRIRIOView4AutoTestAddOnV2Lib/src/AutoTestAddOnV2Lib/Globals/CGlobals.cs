namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Globals;

/// <summary>
/// Values the whole add-on shares.
/// </summary>
public static class CGlobals
{
    /// <summary>
    /// Folder of the add-on's program files, which holds its "Data" folder.
    /// </summary>
    public static readonly Lazy<string> CProjectSourcePath = new Lazy<string>(() => Path.GetDirectoryName(typeof(CGlobals).Assembly.Location));
}
