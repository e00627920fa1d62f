using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// The vendor's data API: the SUID service (setting IxririoAPISUIDURL) gives the unique id of a
    /// serial number ({"suid": "..."} for GET ?serialNumber=...), the core service (setting
    /// IxririoAPICoreURL) the ERP data of that id (GET &lt;core&gt;/&lt;suid&gt;), both with the
    /// credentials "user:password" of the setting IxririoApiCredentials.
    /// </summary>
    public static class IxririoAPIManager
    {
        private static readonly HttpClient s_httpClient = new HttpClient();

        /// <summary>
        /// The JSON object of the ERP data of the device.
        /// </summary>
        public static async Task<string> GetDataAPIResponseAsync(string a_serialNumber)
        {
            ITrovisERPExporterConfiguration configuration = TrovisERPExporterConfigurationManager.Configuration;
            if (string.IsNullOrWhiteSpace(configuration.IxririoAPISUIDURL) || string.IsNullOrWhiteSpace(configuration.IxririoAPICoreURL))
            {
                throw new InvalidOperationException(TrovisERPExporterAddOnResources.LanguageManager.getString("MissingDataAPIAddress"));
            }
            string strSuidResponse = await getAsync(configuration, configuration.IxririoAPISUIDURL + "?serialNumber=" + Uri.EscapeDataString(a_serialNumber));
            string strSuid;
            using (JsonDocument document = JsonDocument.Parse(strSuidResponse))
            {
                strSuid = document.RootElement.GetProperty("suid").GetString();
            }
            return await getAsync(configuration, configuration.IxririoAPICoreURL.TrimEnd('/') + "/" + Uri.EscapeDataString(strSuid));
        }

        private static async Task<string> getAsync(ITrovisERPExporterConfiguration a_configuration, string a_strUrl)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, a_strUrl))
            {
                if (!string.IsNullOrEmpty(a_configuration.IxririoApiCredentials))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(a_configuration.IxririoApiCredentials)));
                }
                using (HttpResponseMessage response = await s_httpClient.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }
    }
}
