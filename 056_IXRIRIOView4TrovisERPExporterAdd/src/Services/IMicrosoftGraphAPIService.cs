using IXRIRIO.View4.TrovisERPExporterAddOn.Model.MicrosoftGraphAPI;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
    /// <summary>
    /// Requesting files from Microsoft Graph API.
    /// </summary>
    public interface IMicrosoftGraphAPIService
    {
        /// <summary>
        /// Async method to get files info from cloud path
        /// </summary>
        /// <param name="a_Path">cloud file path</param>
        Task<List<MicrosoftGraphFileInfo>> GetFilesInfoAsync(string a_Path);

        /// <summary>
        /// Async method to get folder names from cloud folder path
        /// </summary>
        /// <param name="a_Path">cloud file path</param>
        Task<List<string>> GetFolderNamesAsync(string a_Path);

        /// <summary>
        /// Async method to get file and save it in destination path
        /// </summary>
        /// <param name="a_downloadDestinationFolderPath">save to destination path</param>
        /// <param name="a_remoteSourceFilePath">file source path to get file</param>
        Task DownloadFileAsync(string a_downloadDestinationFolderPath, string a_remoteSourceFilePath);

        /// <summary>
        /// Async method to get folder files and save them their names in destination path
        /// </summary>
        /// <param name="a_downloadDestinationFolderPath">save to destination path</param>
        /// <param name="a_remoteSourceFolderPath">folder path to get files</param>
        Task DownloadFilesInFolderAsync(string a_downloadDestinationFolderPath, string a_remoteSourceFolderPath);
    }
}
