using System.IO;
using System.Text.RegularExpressions;
using IXRIRIO.View4.TrovisERPExporterAddOn.Properties;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// The configuration of the export: the addresses from the add-on's settings, and the mapping
    /// files, kept per configuration version in &lt;LocalConfigFolder&gt;/v&lt;version&gt;/MappingFiles
    /// and updated from the newest version folder on SharePoint.
    /// </summary>
    public class TrovisERPExporterConfigurationManager : ITrovisERPExporterConfiguration
    {
        private const string MAPPING_FILES_FOLDER_NAME = "MappingFiles";

        private readonly IMicrosoftGraphAPIService m_microsoftGraphAPIService;

        private TrovisERPExporterConfigurationManager(IMicrosoftGraphAPIService a_microsoftGraphAPIService)
        {
            m_microsoftGraphAPIService = a_microsoftGraphAPIService;
        }

        public static ITrovisERPExporterConfiguration Configuration { get; } = new TrovisERPExporterConfigurationManager(null);

        /// <summary>
        /// The local folder of the configuration versions (in the user's local application data).
        /// </summary>
        public static string LocalConfigFolder { get; internal set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IXRIRIO AG", "TrovisERPExporterAddOn");

        /// <summary>
        /// The newest configuration version that is kept locally; 0.0.0 without one.
        /// </summary>
        public static Version ConfigVersion
        {
            get
            {
                IEnumerable<Version> versions = Directory.Exists(LocalConfigFolder)
                    ? Directory.GetDirectories(LocalConfigFolder).Select(d => parseVersionFolder(Path.GetFileName(d))).Where(v => v != null)
                    : Enumerable.Empty<Version>();
                return versions.DefaultIfEmpty(new Version("0.0.0")).Max();
            }
        }

        private static Version parseVersionFolder(string a_strName)
        {
            Match match = Regex.Match(a_strName, @"^v(\d+\.\d+(\.\d+)?)$");
            return match.Success ? new Version(match.Groups[1].Value) : null;
        }

        public static TrovisERPExporterConfigurationManager GetConfigurationFileManager(IMicrosoftGraphAPIService a_microsoftGraphAPIService)
        {
            return new TrovisERPExporterConfigurationManager(a_microsoftGraphAPIService);
        }

        /// <summary>
        /// Downloads the mapping files of the newest version on SharePoint when it is newer than the
        /// local one.
        /// </summary>
        public async Task UpdateConfigFiles()
        {
            Version newest = (await m_microsoftGraphAPIService.GetFolderNamesAsync(string.Empty)).Select(parseVersionFolder).Where(v => v != null).DefaultIfEmpty(null).Max();
            if (newest == null || newest <= ConfigVersion)
            {
                return;
            }
            string strLocalFolder = Path.Combine(LocalConfigFolder, "v" + newest + ".download", MAPPING_FILES_FOLDER_NAME);
            Directory.CreateDirectory(strLocalFolder);
            await m_microsoftGraphAPIService.DownloadFilesInFolderAsync(strLocalFolder, "v" + newest + "/" + MAPPING_FILES_FOLDER_NAME);
            // the version counts only once all its files are there
            Directory.Move(Path.GetDirectoryName(strLocalFolder), Path.Combine(LocalConfigFolder, "v" + newest));
        }

        public string GraphSharePointURL => Settings.Default.GraphSharePointURL;

        public string SharepointSiteID => Settings.Default.SharepointSiteID;

        public string AzureADClientID => Settings.Default.AzureADClientID;

        public string AzureADScope => Settings.Default.AzureADScope;

        public string AzureADTenantID => Settings.Default.AzureADTenantID;

        public string IxririoAPISUIDURL => Settings.Default.IxririoAPISUIDURL;

        public string IxririoAPICoreURL => Settings.Default.IxririoAPICoreURL;

        public string IxririoApiCredentials => Settings.Default.IxririoApiCredentials;
    }
}
