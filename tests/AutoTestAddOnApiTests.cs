using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The REST client of the automated test add-on (014) against the web service played on this
    /// machine, at the address of the add-on's options.
    /// </summary>
    public class AutoTestAddOnApiTests
    {
        /// <summary>
        /// The web service played on 127.0.0.1 (port chosen by the system): it holds requirement
        /// items whose status and project are links, and tags; it answers the items a request asks
        /// for by id (null for an unknown id), with the links the request names resolved, and the
        /// tags with their children nested, a patched tag alike; any other route is not found.
        /// </summary>
        private sealed class CWebService : IDisposable
        {
            private readonly HttpListener m_listener = new HttpListener();
            private readonly Dictionary<int, JObject> m_items = new Dictionary<int, JObject>
            {
                [7] = JObject.Parse("{\"id\":7,\"global_id\":1007,\"document_key\":\"V4-REQ-7\",\"project\":79,\"fields\":{\"name\":\"Rated travel\",\"description\":\"<p>Travel in %</p>\",\"anforderungsstatus$79\":3,\"testausprägung$79\":5}}")
            };
            private readonly Dictionary<string, JObject> m_links = new Dictionary<string, JObject>
            {
                ["project"] = JObject.Parse("{\"id\":79,\"project_key\":\"V4\",\"fields\":{\"name\":\"View4\"}}"),
                ["anforderungsstatus$79"] = JObject.Parse("{\"id\":3,\"name\":\"Approved\",\"color\":\"00ff00\"}"),
                ["testausprägung$79"] = JObject.Parse("{\"id\":5,\"name\":\"Automatic\",\"color\":\"0000ff\"}")
            };
            private readonly JArray m_tags = JArray.Parse("[{\"id\":1,\"name\":\"Travel\",\"color\":\"#111111\",\"parent_id\":null,\"position\":0,\"children\":[{\"id\":2,\"name\":\"Rated\"}]},{\"id\":2,\"name\":\"Rated\",\"color\":\"#222222\",\"parent_id\":1,\"position\":0,\"children\":[]}]");

            public CWebService()
            {
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                m_listener.Prefixes.Add(Url + "/");
                m_listener.Start();
                new Thread(serve) { IsBackground = true }.Start();
            }

            public string Url { get; }

            private string answer(string a_strPath, string a_strBody)
            {
                if (a_strPath == "/tags/get_all")
                {
                    return m_tags.ToString();
                }
                if (a_strPath.StartsWith("/tags/patch_"))
                {
                    // the patched tag, moved under tag 1
                    return "{\"id\":3,\"name\":\"Stroke\",\"color\":\"#333333\",\"parent_id\":1,\"position\":1,\"children\":[{\"id\":4,\"name\":\"Limit\"}]}";
                }
                if (a_strPath != "/jama_entries/jama_api/items")
                {
                    return null;
                }
                JObject request = JObject.Parse(a_strBody);
                Regex[] links = request["include_linked_data"].Select(pattern => new Regex((string)pattern)).ToArray();
                return new JArray(request["jama_item_ids"].Select(id => m_items.TryGetValue((int)id, out JObject item) ? link(item, links) : null)).ToString();
            }

            private JObject link(JObject a_item, Regex[] a_links)
            {
                JObject data = (JObject)a_item.DeepClone();
                foreach (JProperty field in new[] { data.Property("project") }.Concat(((JObject)data["fields"]).Properties()).ToList())
                {
                    string strPath = "data." + (field.Name == "project" ? "" : "fields.") + field.Name;
                    if (m_links.TryGetValue(field.Name, out JObject linked) && a_links.Any(pattern => pattern.IsMatch(strPath)))
                    {
                        field.Value = linked;
                    }
                }
                return new JObject { ["data"] = data };
            }

            private void serve()
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = m_listener.GetContext();
                        string strAnswer = answer(context.Request.Url.AbsolutePath, new StreamReader(context.Request.InputStream).ReadToEnd());
                        context.Response.StatusCode = strAnswer == null ? 404 : 200;
                        byte[] body = Encoding.UTF8.GetBytes(strAnswer ?? "");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // the listener was closed
                }
            }

            public void Dispose()
            {
                m_listener.Close();
            }
        }

        [Fact]
        public void TheRestClientFetchesItemsAndTagsFromTheWebServiceOfTheOptions()
        {
            using CWebService service = new CWebService();
            AppHelper.SETTINGS.DATA.Option.ApiEndpoint = service.Url;
            CApi api = CApi.CustomInstance(10000);

            List<CApiJamaEntry> items = api.GetJamaItemsAsync(new List<int> { 7, 1 }).Result;
            Assert.Equal(2, items.Count);
            Assert.Null(items[1]);
            Assert.Equal("Automatic", items[0].Fields.Testauspraegung.Name);
            CTestControl.CJamaEntry entry = api.createJamaModel(items[0]);
            Assert.Equal((7, 1007, "V4-REQ-7", "View4"), (entry.JamaUniqueId, entry.JamaGlobalId, entry.DocumentKey, entry.ProjectName));
            Assert.Equal(("Rated travel", "<p>Travel in %</p>", "Approved", "#00ff00"), (entry.RequirementName, entry.RequirementDescription, entry.StatusName, entry.StatusColor));

            List<CApiTag> tags = api.GetTagsAllAsync().Result;
            Assert.Equal(new[] { 2 }, tags[0].Children);
            Assert.Equal(1, tags[1].ParentId);

            // a route the service does not have: a non-success status gives an empty list
            Assert.Empty(api.GetKeyValuesAllAsync().Result);
        }

        [Fact]
        public void APatchedTagComesBackWithItsParentPositionAndChildren()
        {
            using CWebService service = new CWebService();
            AppHelper.SETTINGS.DATA.Option.ApiEndpoint = service.Url;
            CApi api = CApi.CustomInstance(10000);

            CApiTag moved = api.PatchTagParentAsync(3, 1, 1).Result;
            Assert.Equal((1, 1), (moved.ParentId, moved.Position));
            Assert.Equal(new[] { 4 }, moved.Children);
            Assert.Equal(new[] { 4 }, api.PatchTagPositionAsync(3, 1).Result.Children);
        }
    }
}
