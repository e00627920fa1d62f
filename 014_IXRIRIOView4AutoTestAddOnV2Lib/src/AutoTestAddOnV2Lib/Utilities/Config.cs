namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// The options of the add-on: the ReportPortal server (address and key), the web service of the
/// REST client and the test folder.
/// </summary>
public class Config
{
    /// <summary>
    /// Where a test dropped on a control goes.
    /// </summary>
    public enum eInsertPosition
    {
        atEnd,
        atPosition
    }

    /// <summary>
    /// Address of the ReportPortal API, e.g. "http://127.0.0.1:8080/api".
    /// </summary>
    public string Url { get; set; } = "";
    public string ApiKey { get; set; } = "";
    public string DefaultProject { get; set; } = "";
    public bool IsDevelopMode { get; set; }
    public bool AllowMultipleTests { get; set; }
    public string TestDirectory { get; set; } = "";
    public int InsertPosition { get; set; }
    public EOperationModeForTest Mode { get; set; }
    public string HelpWebSite { get; set; } = "";
    /// <summary>
    /// Address of the web service the REST client (CApi) calls.
    /// </summary>
    public string ApiEndpoint { get; set; } = "http://api-host.example:1111";

    public Config Clone()
    {
        return (Config)MemberwiseClone();
    }
}
