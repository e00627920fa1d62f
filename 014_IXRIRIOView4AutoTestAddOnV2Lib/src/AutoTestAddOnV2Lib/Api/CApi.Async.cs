/*
 * Wraps an HTTP JSON service in async methods for jama entries, key-value pairs, mantis entries
 * and tags. Each request method builds a URL, sends it through this instance's HttpClient and
 * hands the response to CreateObjectsFromResponse or CreateObjectFromResponse. Those two
 * optionally reshape each JSON object with a modifier, rename its top-level keys from snake_case
 * to PascalCase, and deserialize the result into the DataModel types. Outgoing objects take the
 * reverse path through ConvertKeysToSnakeCase. A non-success status yields an empty list or null,
 * and exceptions raised while sending or parsing are caught and also return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api
{
    public class CApi
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs the constructor once, on the first read of
        /// Instance, even when several threads read it at the same time.
        /// </summary>
        private static readonly Lazy<CApi> lazy = new Lazy<CApi>(() => new CApi());

        public static CApi Instance { get { return lazy.Value; } }
        /// <summary>
        /// Unlike Instance, every call builds a new CApi with its own HttpClient and its timeout
        /// set in milliseconds, so 5000 gives a five-second limit.
        /// </summary>
        public static CApi CustomInstance(int a_nTimeout)
        {
            return new CApi(a_nTimeout);
        }

        /// <summary>
        /// One HttpClient per CApi object; the shared Instance keeps HttpClient's default timeout.
        /// </summary>
        private HttpClient client = new HttpClient();
        /// <summary>
        /// Read from the settings on every access, so MakeUrl sees the current value, while the
        /// client's BaseAddress keeps the value seen at construction.
        /// </summary>
        private static string ApiEndpoint => AppHelper.SETTINGS.DATA.Option.ApiEndpoint;
        /// <summary>
        /// GetJamaItemsAsync and SearchJamaItemsAsync merge these strings into every include list.
        /// They are written into the JSON body without escaping, so each pair of backslash
        /// characters in the runtime string is read as one escaped backslash by the JSON parser.
        /// </summary>
        public List<string> DefaultIncludeLinks { get; } = new List<string>()
        {
            "^data\\\\.fields\\\\.testausprägung\\\\.*",
            "^data\\\\.fields\\\\.anforderungsstatus\\\\.*",
            "^data\\\\.project"
        };

        private CApi()
        {
            setClientSettings();
        }

        private CApi(int a_nTimeout)
        {
            this.setClientSettings();
            // Runs after setClientSettings, so it overrides the default timeout on the freshly
            // configured client.
            client.Timeout = TimeSpan.FromMilliseconds(a_nTimeout);
        }

        private void setClientSettings()
        {
            // Relative request paths used below, such as "tags/5", resolve against this address by
            // the standard Uri rules.
            client.BaseAddress = new Uri(ApiEndpoint);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Splits on underscores, drops empty pieces and upper-cases the first letter of each
        /// piece: "status_id" becomes "StatusId", "id" becomes "Id" and "__x" becomes "X". A key
        /// that is already PascalCase, such as "AllFields", is left unchanged.
        /// </summary>
        private static string SnakeToPascalCase(string a_sSnakeString)
        {
            var result =
                a_sSnakeString.Split(new[] { "_" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s =>
                {
                    var firstCharInUpper = Char.ToUpperInvariant(s[0]);
                    return firstCharInUpper + s.Substring(1, s.Length - 1);
                })
                .Aggregate(string.Empty, (s1, s2) => s1 + s2);
            return result;
        }

        /// <summary>
        /// Puts an underscore before every upper-case letter except the first, then lower-cases the
        /// whole string: "ParentId" becomes "parent_id" and "Id" becomes "id".
        /// </summary>
        private static string PascalToSnakeCase(string a_sPascalCase)
        {
            return String.Concat(a_sPascalCase.Select((x, i) => i > 0 && Char.IsUpper(x) ? "_" + x : x.ToString())).ToLower();
        }

        /// <summary>
        /// Renames only the top-level keys; nested objects keep their keys, so their properties
        /// bind through Json.NET's case-insensitive name matching.
        /// </summary>
        private static JObject ConvertKeysToPascalCase(JObject jObject)
        {
            JObject convertedObject = new JObject();

            foreach (var prop in jObject)
            {
                string newKey = SnakeToPascalCase(prop.Key);
                convertedObject[newKey] = prop.Value;
            }

            return convertedObject;
        }

        /// <summary>
        /// Replaces the elements in place and returns the same array. JSON nulls are skipped, and
        /// any other non-object element makes the cast throw, which the request methods turn into
        /// null.
        /// </summary>
        private static JArray ConvertKeysToPascalCase(JArray jArray)
        {
            for (int i = 0; i < jArray.Count; i++)
            {
                if (jArray[i].Type == JTokenType.Null)
                {
                    continue;
                }
                jArray[i] = CApi.ConvertKeysToPascalCase((JObject)jArray[i]);
            }
            return jArray;
        }

        private static JObject ConvertKeysToSnakeCase(JObject jObject)
        {
            JObject convertedObject = new JObject();

            foreach (var prop in jObject)
            {
                string newKey = PascalToSnakeCase(prop.Key);
                convertedObject[newKey] = prop.Value;
            }

            return convertedObject;
        }

        private static JArray ConvertKeysToSnakeCase(JArray jArray)
        {
            for (int i = 0; i < jArray.Count; i++)
            {
                jArray[i] = CApi.ConvertKeysToSnakeCase((JObject)jArray[i]);
            }
            return jArray;
        }

        /// <summary>
        /// A non-success status gives an empty list, not null, while a parse or cast failure throws
        /// to the caller's catch, which returns null. When arrayAttribute is not null, the array is
        /// read from the response's "data" property rather than from the top level.
        /// </summary>
        private async Task<List<T>> CreateObjectsFromResponse<T>(HttpResponseMessage response, Func<JObject, JObject> modifier = null, string arrayAttribute = null)
        {
            try
            {
                response.EnsureSuccessStatusCode();
            }
            catch(Exception)
            {
                return new List<T>();
            }
            
            string responseString = await response.Content.ReadAsStringAsync();
            JArray jArray;
            if(arrayAttribute != null)
            {
                JObject jobject = JObject.Parse(responseString);
                jArray = (JArray)jobject["data"];
            } else
            {
                jArray = JArray.Parse(responseString);
            }

            if (modifier != null)
            {
                for (int i = 0; i < jArray.Count; i++)
                {
                    // Only object elements pass through the modifier, so nulls or plain values in
                    // the array stay as they are.
                    if (jArray[i] is JObject)
                    {
                        jArray[i] = modifier.Invoke((JObject)jArray[i]);
                    }
                }
            }

            // Key renaming comes after the modifier, so modifiers work on the raw snake_case keys
            // and may add keys such as "status_id" that are renamed here.
            JArray modifiedArray = ConvertKeysToPascalCase(jArray);

            return modifiedArray.ToObject<List<T>>();
        }

        /// <summary>
        /// Works like CreateObjectsFromResponse for a single object; a non-success status returns
        /// default(T), which is null for the reference types used here.
        /// </summary>
        private async Task<T> CreateObjectFromResponse<T>(HttpResponseMessage response, Func<JObject, JObject> modifier = null)
        {
            try
            {
                response.EnsureSuccessStatusCode();
            }
            catch (Exception)
            {
                return default(T);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            JObject jObject = JObject.Parse(responseString);

            if (modifier != null)
            {
                jObject = modifier.Invoke(jObject);
            }

            var modifiedJObject = ConvertKeysToPascalCase(jObject);

            return modifiedJObject.ToObject<T>();
        }

        /// <summary>
        /// Turns each child object into its bare id, so {"children":[{"id":3,"name":"a"}]} becomes
        /// {"children":[3]} and binds to CApiTag.Children as List&lt;int&gt;. Elements that are
        /// already numbers, or objects without "id", stay as they are.
        /// </summary>
        private JObject convertTagRespChildren(JObject respObj)
        {
            if (respObj.ContainsKey("children") && respObj["children"] is JArray)
            {
                var children = (JArray)respObj["children"];
                for (int i = 0; i < children.Count; i++)
                {
                    if (children[i] is JObject && ((JObject)children[i]).ContainsKey("id"))
                    {
                        children[i] = children[i]["id"];
                    }
                }
            }
            return respObj;
        }

        /// <summary>
        /// Strips one leading slash so that "/tags/5" and "tags/5" both become ApiEndpoint +
        /// "/tags/5".
        /// </summary>
        private string MakeUrl(string endpoint)
        {
            endpoint = endpoint.StartsWith("/") ? endpoint.Substring(1) : endpoint;
            return $"{ApiEndpoint}/{endpoint}";
        }

        /// <summary>
        /// Copies fields from the API entry into a CJamaEntry. The null-conditional chains leave
        /// missing nested parts null, but StatusColor always gets the "#" prefix, so a color
        /// "FF0000" gives "#FF0000" and a missing one gives "#". LastUpdated is the local time at
        /// mapping, and the sync and fulfil flags start false.
        /// </summary>
        public CTestControl.CJamaEntry createJamaModel(CApiJamaEntry apiJamaEntry)
        {
            return new CTestControl.CJamaEntry
            {
                DocumentKey = apiJamaEntry.DocumentKey,
                FulfillsRequirement = false,
                JamaGlobalId = apiJamaEntry.GlobalId,
                JamaUniqueId = apiJamaEntry.Id,
                LastUpdated = System.DateTime.Now.ToString(),
                ProjectName = apiJamaEntry.Project?.Fields?.Name,
                RequirementDescription = apiJamaEntry.Fields?.Description,
                RequirementName = apiJamaEntry.Fields?.Name,
                StatusColor = "#" + apiJamaEntry.Fields?.Anforderungsstatus?.Color,
                StatusName = apiJamaEntry.Fields?.Anforderungsstatus?.Name,
                SyncStatus = false,
                UserDescription = "",
                FulfilledFields = "",
                AllFields = apiJamaEntry.AllFields
            };
        }

        /// <summary>
        /// Appends any missing DefaultIncludeLinks to the caller's list, so a list passed in is
        /// changed. For ids [1,2] and links ["a"] the body is
        /// {"jama_item_ids":[1,2],"include_linked_data":["a", ...defaults]}.
        /// </summary>
        public async Task<List<CApiJamaEntry>> GetJamaItemsAsync(List<int> jamaIds, List<string> includeLinks = null)
        {
            string endpoint = "/jama_entries/jama_api/items";
            if (includeLinks == null)
            {
                includeLinks = new List<string>();
            }
            foreach (string link in DefaultIncludeLinks)
            {
                if (!includeLinks.Contains(link))
                {
                    includeLinks.Add(link);
                }
            }
            // Built by string interpolation; the doubled braces produce literal JSON braces.
            StringContent queryString = new StringContent(
                $"{{\"jama_item_ids\":[{string.Join(",", jamaIds)}]," +
                $"\"include_linked_data\":[\"{string.Join("\",\"", includeLinks)}\"]}}",
                Encoding.UTF8,
                "application/json");
            try
            {
                var response = await client.PostAsync(endpoint, queryString);
                return await CreateObjectsFromResponse<CApiJamaEntry>(response, CApiJamaEntry.loadModifier);
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the search text as the URL-encoded "contains" query parameter and the include list
        /// in the JSON body. The results are read from the response's "data" property.
        /// </summary>
        public async Task<List<CApiJamaEntry>> SearchJamaItemsAsync(string containStr, List<string> includeLinks = null)
        {
            string endpoint = "/jama_entries/jama_api/search";
            if (includeLinks == null)
            {
                includeLinks = new List<string>();
            }
            foreach (string link in DefaultIncludeLinks)
            {
                if (!includeLinks.Contains(link))
                {
                    includeLinks.Add(link);
                }
            }
            // Builds an absolute URL, so this request does not depend on BaseAddress.
            UriBuilder uriBuilder = new UriBuilder(Instance.MakeUrl(endpoint));
            var query = System.Web.HttpUtility.ParseQueryString(uriBuilder.Query);
            query.Add("contains", containStr);
            uriBuilder.Query = query.ToString();
            StringContent jsonContent = new StringContent(
                "{\"include_linked_data\":[\"" + string.Join("\",\"", includeLinks) + "\"]}",
                Encoding.UTF8,
                "application/json");
            try
            {
                var response = await client.PostAsync(uriBuilder.Uri, jsonContent);
                return await CreateObjectsFromResponse<CApiJamaEntry>(response, CApiJamaEntry.loadModifier, "data");
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Plain GET whose response must be a top-level JSON array of key-value objects.
        /// </summary>
        public async Task<List<CApiKeyValue>> GetKeyValuesAllAsync()
        {
            string endpoint = "key_values/get_all";
            try
            {
                var response = await client.GetAsync(endpoint);
                return await CreateObjectsFromResponse<CApiKeyValue>(response);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<CApiKeyValue>> GetKeyValuesFilterAsync(string key, string value, bool exactMatch)
        {
            string endpoint = "key_values/filter";
            UriBuilder uriBuilder = new UriBuilder(Instance.MakeUrl(endpoint));
            var query = System.Web.HttpUtility.ParseQueryString(uriBuilder.Query);
            query.Add("key", key);
            query.Add("value", value);
            // bool.ToString() gives "True" or "False" with a capital letter, so that is the exact
            // text the server receives.
            query.Add("exact_match", exactMatch.ToString());
            uriBuilder.Query = query.ToString();
            try
            {
                var response = await client.GetAsync(uriBuilder.Uri);
                return await CreateObjectsFromResponse<CApiKeyValue>(response);
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// JObject.FromObject produces the PascalCase keys Id, Key and Value, which become id, key
        /// and value before sending. Id goes along too, which is 0 on a new object.
        /// </summary>
        public async Task<CApiKeyValue> CreateKeyValueAsync(CApiKeyValue a_ApiKeyValue)
        {
            string endpoint = "key_values/create";
            var newKeyValueJson = JObject.FromObject(a_ApiKeyValue);
            newKeyValueJson = CApi.ConvertKeysToSnakeCase(newKeyValueJson);

            try
            {
                var response = await client.PostAsync(
                    endpoint,
                    new StringContent(newKeyValueJson.ToString(), Encoding.UTF8, "application/json"));
                return await CreateObjectFromResponse<CApiKeyValue>(response);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns whatever the server sends back for the deleted record, deserialized like a
        /// created one, or null on failure.
        /// </summary>
        public async Task<CApiKeyValue> DeleteKeyValueAsync(int a_ApiId)
        {
            string endpoint = $"key_values/{a_ApiId}";
            try
            {
                var response = await client.DeleteAsync(endpoint);
                return await CreateObjectFromResponse<CApiKeyValue>(response);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<CApiMantisEntry>> GetMantisEntriesAsync(List<int> mantisIds)
        {
            string endpoint = "mantis_entries/mantis_api/entries";
            // The body is a bare JSON array of ids, for example [4,7].
            StringContent queryString = new StringContent(
                $"[{string.Join(",", mantisIds)}]",
                Encoding.UTF8,
                "application/json");
            try
            {
                var response = await client.PostAsync(endpoint, queryString);
                // loadModifier copies each entry's status id into a flat field before the keys are
                // renamed.
                return await CreateObjectsFromResponse<CApiMantisEntry>(response, CApiMantisEntry.loadModifier);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<CApiTag>> GetTagsAllAsync()
        {
            string endpoint = "tags/get_all";
            try
            {
                var response = await client.GetAsync(endpoint);
                // Each tag's child objects become plain ids through convertTagRespChildren.
                return await CreateObjectsFromResponse<CApiTag>(response, convertTagRespChildren);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<CApiTag> GetTagByIdAsync(int tagId)
        {
            string endpoint = $"tags/{tagId}";
            try
            {
                var response = await client.GetAsync(endpoint);
                return await CreateObjectFromResponse<CApiTag>(response, convertTagRespChildren);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// ParentId, Position and Children are sent as parent_id, position and children, with JSON
        /// null for unset nullable values.
        /// </summary>
        public async Task<CApiTag> CreateTagAsync(CApiTag a_Tag)
        {
            string endpoint = "tags/create";
            JObject newTagJson = JObject.FromObject(a_Tag);
            newTagJson = CApi.ConvertKeysToSnakeCase(newTagJson);

            try
            {
                var response = await client.PostAsync(
                    endpoint,
                    new StringContent(newTagJson.ToString(), Encoding.UTF8, "application/json"));
                return await CreateObjectFromResponse<CApiTag>(response, convertTagRespChildren);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<CApiTag> UpdateTagAsync(CApiTag a_Tag)
        {
            string endpoint = $"tags/{a_Tag.Id}";
            JObject updatedTagJson = JObject.FromObject(a_Tag);
            updatedTagJson = CApi.ConvertKeysToSnakeCase(updatedTagJson);

            try
            {
                var response = await client.PutAsync(
                    endpoint,
                    new StringContent(updatedTagJson.ToString(), Encoding.UTF8, "application/json"));
                return await CreateObjectFromResponse<CApiTag>(response, convertTagRespChildren);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<CApiTag> DeleteTagAsync(int a_nTagId)
        {
            string endpoint = $"tags/{a_nTagId}";
            try
            {
                var response = await client.DeleteAsync(endpoint);
                return await CreateObjectFromResponse<CApiTag>(response, convertTagRespChildren);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends only the arguments that have values: (5, null) gives "new_parent_id=5", (5, 2)
        /// gives "new_parent_id=5&amp;new_position=2", and (null, null) sends an empty query. The
        /// PATCH has no body.
        /// </summary>
        public async Task<CApiTag> PatchTagParentAsync(int a_nTagId, int? a_nNewParentTagId, int? a_nNewTagPosition = null)
        {
            string endpoint = $"tags/patch_parent/{a_nTagId}";
            UriBuilder uriBuilder = new UriBuilder(Instance.MakeUrl(endpoint));
            string parentIdPart = !a_nNewParentTagId.HasValue ? string.Empty : $"new_parent_id={a_nNewParentTagId}";
            string positionPart = !a_nNewTagPosition.HasValue ? string.Empty : $"new_position={a_nNewTagPosition}";
            uriBuilder.Query = string.Join(
                "&",
                new List<string>() { parentIdPart, positionPart }.Where(s => !string.IsNullOrEmpty(s)));
            try
            {
                var response = await client.PatchAsync(uriBuilder.Uri, null);
                // Here a non-success status throws straight into the catch, so the method returns
                // null.
                response.EnsureSuccessStatusCode();
                return await CreateObjectFromResponse<CApiTag>(response, convertTagRespChildren);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<CApiTag> PatchTagPositionAsync(int a_nTagId, int a_nNewTagPosition)
        {
            // The new position travels only in the query string; the PATCH has no body.
            string endpoint = $"tags/patch_position/{a_nTagId}";
            UriBuilder uriBuilder = new UriBuilder(Instance.MakeUrl(endpoint));
            uriBuilder.Query = $"new_position={a_nNewTagPosition}";
            try
            {
                var response = await client.PatchAsync(uriBuilder.Uri, null);
                response.EnsureSuccessStatusCode();
                return await CreateObjectFromResponse<CApiTag>(response, convertTagRespChildren);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
} 
