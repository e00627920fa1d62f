using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Media.Imaging;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model;
using Microsoft.Datasync.Client;
using Microsoft.Identity.Client;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
    /// <summary>
    /// Sign-in of the user at Azure AD (settings AzureADClientID, AzureADTenantID, AzureADScope)
    /// through the Microsoft authentication library; the token serves the Graph requests.
    /// </summary>
    public class MicrosoftAuthenticationService : IMicrosoftAuthenticationService
    {
        /// <summary>
        /// One client is shared by all instances and reused for every request.
        /// </summary>
        private static readonly HttpClient s_httpClient = new HttpClient();

        private readonly bool m_isLaunchedByModuleChange;
        private IPublicClientApplication m_application;
        private AuthenticationResult m_authenticationResult;

        private MicrosoftAuthenticationService(bool a_isLaunchedByModuleChange)
        {
            m_isLaunchedByModuleChange = a_isLaunchedByModuleChange;
        }

        /// <summary>
        /// The service of a program started by a module change signs in without asking where the
        /// user's account is known.
        /// </summary>
        public static Task<MicrosoftAuthenticationService> CreateAsync(bool a_isLaunchedByModuleChange)
        {
            return Task.FromResult(new MicrosoftAuthenticationService(a_isLaunchedByModuleChange));
        }

        private string[] scopes
        {
            // The setting may list scopes separated by spaces or commas, with empty entries
            // dropped: "User.Read, Sites.Read.All" gives two scopes. It is read again at each
            // sign-in.
            get { return TrovisERPExporterConfigurationManager.Configuration.AzureADScope.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries); }
        }

        /// <summary>
        /// Silent sign-in with a known account, else the sign-in dialog of the system browser.
        /// </summary>
        public async Task AuthenticateAsync()
        {
            ITrovisERPExporterConfiguration configuration = TrovisERPExporterConfigurationManager.Configuration;
            // The application is built once per service. Later changes to the client id or tenant
            // are not picked up. The redirect address must be one registered for the app.
            m_application ??= PublicClientApplicationBuilder.Create(configuration.AzureADClientID)
                .WithTenantId(configuration.AzureADTenantID)
                .WithRedirectUri("http://localhost")
                .Build();
            // Only the first cached account is tried. With none, the silent request throws
            // MsalUiRequiredException and the interactive path runs. Other sign-in errors
            // propagate.
            IAccount account = (await m_application.GetAccountsAsync()).FirstOrDefault();
            try
            {
                m_authenticationResult = await m_application.AcquireTokenSilent(scopes, account).ExecuteAsync();
            }
            catch (MsalUiRequiredException)
            {
                m_authenticationResult = await m_application.AcquireTokenInteractive(scopes)
                    .WithPrompt(m_isLaunchedByModuleChange ? Prompt.NoPrompt : Prompt.SelectAccount)
                    .ExecuteAsync();
            }
        }

        public async Task<AuthenticationToken> GetAuthenticationToken()
        {
            // A token expiring within the next minute is renewed first, so it can't expire during
            // a request.
            if (m_authenticationResult == null || m_authenticationResult.ExpiresOn <= DateTimeOffset.UtcNow.AddMinutes(1))
            {
                await AuthenticateAsync();
            }
            return new AuthenticationToken
            {
                DisplayName = m_authenticationResult.Account?.Username,
                ExpiresOn = m_authenticationResult.ExpiresOn,
                Token = m_authenticationResult.AccessToken,
                UserId = m_authenticationResult.UniqueId
            };
        }

        /// <summary>
        /// The user's picture from Graph (me/photo/$value); null where the user has none.
        /// </summary>
        public async Task<BitmapImage> GetProfilePictureAsync()
        {
            try
            {
                // A trailing slash is trimmed from the setting, so "base/" and "base" both give
                // "base/me/photo/$value".
                byte[] picture = await sendAsync(TrovisERPExporterConfigurationManager.Configuration.GraphSharePointURL.TrimEnd('/') + "/me/photo/$value");
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole stream at EndInit, so the stream isn't needed afterwards.
                // Freeze lets the image be used from other threads.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(picture);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        public async Task LogOutAsync()
        {
            if (m_application != null)
            {
                foreach (IAccount account in await m_application.GetAccountsAsync())
                {
                    await m_application.RemoveAsync(account);
                }
            }
            // With no result, the next token request signs in again.
            m_authenticationResult = null;
        }

        /// <summary>
        /// The answer of Graph to a request (GET) of the signed-in user, as text.
        /// </summary>
        public async Task<string> SendMicrosoftHttpRequestAsync(string a_requestUrl)
        {
            // The body is decoded as UTF-8, whatever charset the response declares.
            return System.Text.Encoding.UTF8.GetString(await sendAsync(a_requestUrl));
        }

        private async Task<byte[]> sendAsync(string a_url)
        {
            AuthenticationToken token = await GetAuthenticationToken();
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, a_url))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.Token);
                using (HttpResponseMessage response = await s_httpClient.SendAsync(request))
                {
                    // Any non-success status throws HttpRequestException before the body is read.
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsByteArrayAsync();
                }
            }
        }
    }
}
