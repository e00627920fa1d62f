using Newtonsoft.Json;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// The add-on's settings: its options, read from and written to "Options.json" in the add-on's
/// folder of the user's application data, and the settings the program hands the add-on.
/// </summary>
public static class AppHelper
{
    /// <summary>
    /// The settings as the add-on holds them.
    /// </summary>
    public class CAppData : IAppHelper
    {
        public Config Option { get; set; } = new Config();
        public Dictionary<string, string> OtherSettings { get; set; } = new Dictionary<string, string>();
        public RecentFiles RecentFilesList { get; set; } = new RecentFiles();
        public string TestDirectory => Option.TestDirectory;
        public string LanguageFile { get; set; } = "";
        public IAppHelper.StateOperationMode OperationMode => Option.IsDevelopMode ? IAppHelper.StateOperationMode.Develop : IAppHelper.StateOperationMode.Normal;
    }

    public class CSettings
    {
        public CAppData DATA { get; } = new CAppData();
    }

    public static CSettings SETTINGS { get; } = new CSettings();

    /// <summary>
    /// Folder of the add-on's own files in the user's application data.
    /// </summary>
    public static string SettingsDirectory { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IXRIRIO", "AutoTestAddOnV2");

    private static string OptionFile => Path.Combine(SettingsDirectory, "Options.json");

    /// <summary>
    /// A folder of the add-on's own files, e.g. "ErrorLogs".
    /// </summary>
    public static string GetSpecialPaths(string a_strName)
    {
        string path = Path.Combine(SettingsDirectory, a_strName);
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// Reads the options; without an options file they stay as they are.
    /// </summary>
    public static Config ReadOptionCfg()
    {
        if (File.Exists(OptionFile))
        {
            SETTINGS.DATA.Option = JsonConvert.DeserializeObject<Config>(File.ReadAllText(OptionFile)) ?? new Config();
        }
        return SETTINGS.DATA.Option;
    }

    public static void WriteOptionCfg(Config a_Option)
    {
        SETTINGS.DATA.Option = a_Option;
        Directory.CreateDirectory(SettingsDirectory);
        File.WriteAllText(OptionFile, JsonConvert.SerializeObject(a_Option, Formatting.Indented));
    }
}
