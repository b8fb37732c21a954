/*
 * Reads and writes a token-keyed string dictionary through the API's metadata/{token} endpoint: a
 * GET to read it, and a POST with a JSON body to write it. Each async method builds its own
 * HttpClient and sends Global.AUTH_Token as a Basic authorization header. A non-success status
 * makes EnsureSuccessStatusCode throw. Each sync method passes the already-started task to
 * SyncTask.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using TT.Win.SDK; using TT.Win.SDK.Model;

namespace PRIDALIN.Win.SDK.Api
{
    public class Metadata
    {
        public static async Task<Dictionary<string, string>> GetMetadataAsync(String entityToken)
        {
            var client = new HttpClient(new HttpClientHandler());
            // The token is appended as a path segment, so token ab12 gives API_Base_Url +
            // "metadata/ab12". No slash is inserted, so the base URL must supply it.
            var request = new HttpRequestMessage(HttpMethod.Get, Global.API_Base_Url + String.Format("metadata/{0}", entityToken));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);
            MetadataResponseData responseData;
            using (client)
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                responseData = JsonConvert.DeserializeObject<MetadataResponseData>(jsonString);
            }

            // Only the reply field of the deserialized body is returned.
            return responseData.reply;
        }

        public static Dictionary<string, string> GetMetadata(String entityToken)
        {
            return new SyncTask<Dictionary<string, string>>().RunAsyncTaskAsSync(GetMetadataAsync(entityToken));
        }

        public static async Task<Boolean> UpdateMetadataAsync(String entityToken, Dictionary<string, string> metadata)
        {
            var client = new HttpClient(new HttpClientHandler());
            var request = new HttpRequestMessage(HttpMethod.Post, Global.API_Base_Url + String.Format("metadata/{0}", entityToken));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);
            // The dictionary is sent as a flat JSON object, for example {"k":"v"}, and is labelled
            // application/json on the next line.
            request.Content = new StringContent(JsonConvert.SerializeObject(metadata));
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            using (client)
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                // True is the only value this method returns. A failure surfaces as an exception
                // from EnsureSuccessStatusCode rather than as false.
                return true;
            }
        }
        public static Boolean UpdateMetadata(String entityToken, Dictionary<string, string> metadata)
        {
            return new SyncTask<Boolean>().RunAsyncTaskAsSync(UpdateMetadataAsync(entityToken, metadata));
        }
    }
}
