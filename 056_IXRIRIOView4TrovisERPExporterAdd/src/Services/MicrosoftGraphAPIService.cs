using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.GraphAPIJsonDeserialization;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.MicrosoftGraphAPI;
using Microsoft.Datasync.Client;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
    /// <summary>
    /// Files and folders of the SharePoint site (settings GraphSharePointURL, the Graph address,
    /// and SharepointSiteID) through the Graph API, signed in by the authentication service. Paths
    /// are relative to the root of the site's drive.
    /// </summary>
    public class MicrosoftGraphAPIService : IMicrosoftGraphAPIService
    {
        private static readonly HttpClient s_httpClient = new HttpClient();

        private readonly IMicrosoftAuthenticationService m_authenticationService;

        public MicrosoftGraphAPIService(IMicrosoftAuthenticationService a_authenticationService)
        {
            m_authenticationService = a_authenticationService;
        }

        public async Task<List<MicrosoftGraphFileInfo>> GetFilesInfoAsync(string a_Path)
        {
            return (await getChildrenAsync(a_Path)).Where(v => v.File != null).Select(v => new MicrosoftGraphFileInfo(v.Name, v.DownloadURL)).ToList();
        }

        public async Task<List<string>> GetFolderNamesAsync(string a_Path)
        {
            return (await getChildrenAsync(a_Path)).Where(v => v.Folder != null).Select(v => v.Name).ToList();
        }

        public async Task DownloadFileAsync(string a_downloadDestinationFolderPath, string a_remoteSourceFilePath)
        {
            byte[] content = await getAsync(itemUrl(a_remoteSourceFilePath, "content"), true);
            Directory.CreateDirectory(a_downloadDestinationFolderPath);
            await File.WriteAllBytesAsync(Path.Combine(a_downloadDestinationFolderPath, Path.GetFileName(a_remoteSourceFilePath)), content);
        }

        public async Task DownloadFilesInFolderAsync(string a_downloadDestinationFolderPath, string a_remoteSourceFolderPath)
        {
            Directory.CreateDirectory(a_downloadDestinationFolderPath);
            foreach (MicrosoftGraphFileInfo file in await GetFilesInfoAsync(a_remoteSourceFolderPath))
            {
                // the download address of a file is signed by Graph and needs no token
                await File.WriteAllBytesAsync(Path.Combine(a_downloadDestinationFolderPath, file.Name), await getAsync(file.DownloadURL, false));
            }
        }

        private async Task<MicrosoftGraphAPIValue[]> getChildrenAsync(string a_path)
        {
            MicrosoftGraphAPIJsonResponse response = JsonSerializer.Deserialize<MicrosoftGraphAPIJsonResponse>(await getAsync(itemUrl(a_path, "children"), true));
            return response?.Values ?? new MicrosoftGraphAPIValue[0];
        }

        /// <summary>
        /// &lt;Graph&gt;/sites/&lt;site&gt;/drive/root:/&lt;path&gt;:/&lt;what&gt; (the root itself for an empty path).
        /// </summary>
        private static string itemUrl(string a_path, string a_what)
        {
            ITrovisERPExporterConfiguration configuration = TrovisERPExporterConfigurationManager.Configuration;
            string strRoot = configuration.GraphSharePointURL.TrimEnd('/') + "/sites/" + Uri.EscapeDataString(configuration.SharepointSiteID) + "/drive/root";
            string strPath = string.Join("/", (a_path ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.EscapeDataString));
            return strPath.Length == 0 ? strRoot + "/" + a_what : strRoot + ":/" + strPath + ":/" + a_what;
        }

        private async Task<byte[]> getAsync(string a_url, bool a_bSignedIn)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, a_url))
            {
                if (a_bSignedIn)
                {
                    AuthenticationToken token = await m_authenticationService.GetAuthenticationToken();
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.Token);
                }
                using (HttpResponseMessage response = await s_httpClient.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsByteArrayAsync();
                }
            }
        }
    }
}
