// Stand-in for the ReportPortal client library (not served here): the calls of the automated test
// add-on, sent as JSON over HTTP to the server at the given address with the user's token.
//   GET  {api}/v1/user                       -> UserResponse
//   GET  {api}/v1/project/{project}          -> ProjectResponse
//   POST {api}/v1/{project}/launch           StartLaunchRequest -> LaunchCreatedResponse
//   PUT  {api}/v1/{project}/launch/{uuid}/finish  FinishLaunchRequest -> LaunchFinishedResponse
//   POST {api}/v1/{project}/item[/{parent}]  StartTestItemRequest -> TestItemCreatedResponse
//   PUT  {api}/v1/{project}/item/{uuid}      FinishTestItemRequest -> MessageResponse
//   POST {api}/v1/{project}/log              CreateLogItemRequest -> LogItemCreatedResponse
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using ReportPortal.Client.Abstractions.Requests;
using ReportPortal.Client.Abstractions.Responses;

namespace ReportPortal.Client
{
    public class Service
    {
        internal static readonly JsonSerializerOptions JSON = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            Converters = { new JsonStringEnumConverter() }
        };

        private readonly HttpClient m_Client;

        public Service(Uri a_Uri, string a_Project, string a_Token)
        {
            string address = a_Uri.ToString().TrimEnd('/') + "/";
            m_Client = new HttpClient { BaseAddress = new Uri(address) };
            m_Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", a_Token);
            ProjectName = a_Project;
            User = new UserResource(this);
            Project = new ProjectResource(this);
            Launch = new LaunchResource(this);
            TestItem = new TestItemResource(this);
            LogItem = new LogItemResource(this);
        }

        public string ProjectName { get; }
        public UserResource User { get; }
        public ProjectResource Project { get; }
        public LaunchResource Launch { get; }
        public TestItemResource TestItem { get; }
        public LogItemResource LogItem { get; }

        internal async Task<T> SendAsync<T>(HttpMethod a_Method, string a_strPath, object a_Body = null)
        {
            using var request = new HttpRequestMessage(a_Method, a_strPath);
            if (a_Body != null)
            {
                request.Content = JsonContent.Create(a_Body, a_Body.GetType(), options: JSON);
            }
            using HttpResponseMessage response = await m_Client.SendAsync(request).ConfigureAwait(false);
            string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"{a_Method} {a_strPath}: {(int)response.StatusCode} {text}");
            }
            return JsonSerializer.Deserialize<T>(text, JSON);
        }

        internal string ProjectPath(string a_strRest)
        {
            return "v1/" + Uri.EscapeDataString(ProjectName) + "/" + a_strRest;
        }
    }

    public class UserResource
    {
        private readonly Service m_Service;
        internal UserResource(Service a_Service) { m_Service = a_Service; }

        public Task<UserResponse> GetAsync()
        {
            return m_Service.SendAsync<UserResponse>(HttpMethod.Get, "v1/user");
        }
    }

    public class ProjectResource
    {
        private readonly Service m_Service;
        internal ProjectResource(Service a_Service) { m_Service = a_Service; }

        public Task<ProjectResponse> GetAsync(string a_strName)
        {
            return m_Service.SendAsync<ProjectResponse>(HttpMethod.Get, "v1/project/" + Uri.EscapeDataString(a_strName));
        }
    }

    public class LaunchResource
    {
        private readonly Service m_Service;
        internal LaunchResource(Service a_Service) { m_Service = a_Service; }

        public Task<LaunchCreatedResponse> StartAsync(StartLaunchRequest a_Request)
        {
            return m_Service.SendAsync<LaunchCreatedResponse>(HttpMethod.Post, m_Service.ProjectPath("launch"), a_Request);
        }

        public Task<LaunchFinishedResponse> FinishAsync(string a_strUuid, FinishLaunchRequest a_Request)
        {
            return m_Service.SendAsync<LaunchFinishedResponse>(HttpMethod.Put, m_Service.ProjectPath("launch/" + a_strUuid + "/finish"), a_Request);
        }
    }

    public class TestItemResource
    {
        private readonly Service m_Service;
        internal TestItemResource(Service a_Service) { m_Service = a_Service; }

        public Task<TestItemCreatedResponse> StartAsync(StartTestItemRequest a_Request)
        {
            return m_Service.SendAsync<TestItemCreatedResponse>(HttpMethod.Post, m_Service.ProjectPath("item"), a_Request);
        }

        public Task<TestItemCreatedResponse> StartAsync(string a_strParentUuid, StartTestItemRequest a_Request)
        {
            return m_Service.SendAsync<TestItemCreatedResponse>(HttpMethod.Post, m_Service.ProjectPath("item/" + a_strParentUuid), a_Request);
        }

        public Task<MessageResponse> FinishAsync(string a_strUuid, FinishTestItemRequest a_Request)
        {
            return m_Service.SendAsync<MessageResponse>(HttpMethod.Put, m_Service.ProjectPath("item/" + a_strUuid), a_Request);
        }
    }

    public class LogItemResource
    {
        private readonly Service m_Service;
        internal LogItemResource(Service a_Service) { m_Service = a_Service; }

        public Task<LogItemCreatedResponse> CreateAsync(CreateLogItemRequest a_Request)
        {
            // Every log, with or without Attach, goes out here as one JSON body, so Attach.Data is
            // sent as a base64 string inside it. The ReportPortal client instead sends a log that
            // carries an attachment as a multipart form, with the file as its own part.
            return m_Service.SendAsync<LogItemCreatedResponse>(HttpMethod.Post, m_Service.ProjectPath("log"), a_Request);
        }
    }
}
