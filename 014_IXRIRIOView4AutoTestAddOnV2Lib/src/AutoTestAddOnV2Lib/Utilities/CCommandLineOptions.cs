namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// The command line options of the automated test add-on, e.g.
/// "/StartAutoTests test1.tc test2.xml /LogDirectory C:\Logs /CloseAfterTests".
/// </summary>
public class CCommandLineOptions
{
    /// <summary>
    /// Test files run once the program has started; "/startAutoTest:file" is the older form.
    /// </summary>
    [CCommandLineArgumentParser.CommandLineArgument("StartAutoTests", Default = null, LegacyArgText = "startAutoTest")]
    public IEnumerable<string> StartAutoTests { get; set; }

    [CCommandLineArgumentParser.CommandLineArgument("CloseAfterTests", Default = false)]
    public bool CloseAfterTests { get; set; }

    [CCommandLineArgumentParser.CommandLineArgument("LogDirectory", Default = "")]
    public string LogDirectory { get; set; } = string.Empty;

    [CCommandLineArgumentParser.CommandLineArgument("LogIncludeTestData", Default = false)]
    public bool LogIncludeTestData { get; set; }

    [CCommandLineArgumentParser.CommandLineArgument("SaveExecutionTime", Default = false)]
    public bool SaveExecutionTime { get; set; }

    [CCommandLineArgumentParser.CommandLineArgument("SaveDataLoggerAsXml", Default = false)]
    public bool SaveDataLoggerAsXml { get; set; }

    [CCommandLineArgumentParser.CommandLineArgument("SaveDataLoggerAsImage", Default = false)]
    public bool SaveDataLoggerAsImage { get; set; }

    [CCommandLineArgumentParser.CommandLineArgument("SaveTroFile", Default = false)]
    public bool SaveTroFile { get; set; }

    [CCommandLineArgumentParser.CommandLineArgument("SaveTroFileIfFailed", Default = false)]
    public bool SaveTroFileIfFailed { get; set; }

    [CCommandLineArgumentParser.CommandLineArgument("CreateTestDocumentation", Default = false)]
    public bool CreateTestDocumentation { get; set; }

    /// <summary>
    /// Set when the program runs the tests of the command line, not by the parser.
    /// </summary>
    public bool StartedByCommandLine { get; set; }
}
