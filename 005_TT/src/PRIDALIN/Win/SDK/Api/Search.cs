/*
 * Posts search parameters to the API's search endpoint and returns the reply part of the JSON
 * response. Execute hands the task started by ExecuteAsync to SyncTask.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using TT.Win.SDK; using TT.Win.SDK.Model;
using TT.Win.SDK.Converters;

namespace PRIDALIN.Win.SDK.Api
{
    public class Search
    {
        public static async Task<SearchReplyData> ExecuteAsync(SearchParams searchParams)
        {            
            using (var client = new HttpClient(new HttpClientHandler()))
            {
            var request = new HttpRequestMessage(HttpMethod.Post, Global.API_Base_Url + "search");
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);            
            // SearchParamsConverter is passed so that it can shape how the parameters are
            // serialized. Formatting.None keeps the body on one line.
            request.Content = new StringContent( JsonConvert.SerializeObject(searchParams,Formatting.None,new SearchParamsConverter()) );
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            SearchResponseData searchresponse;
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                // A non-success status throws HttpRequestException here, before the body is read
                // or deserialized.
                response.EnsureSuccessStatusCode();
                var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);                    
                searchresponse = JsonConvert.DeserializeObject<SearchResponseData>(jsonString);
            }
            // The reply is returned inside the client's using block, so the client is disposed
            // only after the response has been read.
            return searchresponse.reply;
            }
        }

        public static SearchReplyData Execute(SearchParams searchParams)
        {
            return new SyncTask<SearchReplyData>().RunAsyncTaskAsSync(ExecuteAsync(searchParams));
        }
        
    }
}
