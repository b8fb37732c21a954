/*
 * Fetches the roster list from the API's roster endpoint and picks the entry that a message
 * belongs to. Success is judged from the status field in the JSON body, not from the HTTP status
 * code.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using TT.Win.SDK; using TT.Win.SDK.Model;
using System.Linq;

namespace PRIDALIN.Win.SDK.Api
{
    public class Roster
    {
        public static List<RosterData> GetRosterData()
        {
            return new SyncTask<List<RosterData>>().RunAsyncTaskAsSync(GetRosterDataAsync());
        }

        public static async Task<List<RosterData>> GetRosterDataAsync()
        {
            RosterResponseData responseData;
            using (var client = new HttpClient(new HttpClientHandler()))
            using (var request = new HttpRequestMessage(HttpMethod.Get, Global.API_Base_Url + "roster"))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    responseData = JsonConvert.DeserializeObject<RosterResponseData>(jsonString);
                }
            }
            // The status is compared in lowercase, so "Success" or "SUCCESS" also pass. Any other
            // value throws with the body's error message and type.
            if (responseData.status.ToLower() != "success")
            {
                throw new Exception(String.Format("Message:{0}; Type:{1}", responseData.error.message, responseData.error.type));
            }
            return responseData.reply;
        }

        public static async Task<RosterData> GetMatchingRosterAsync(MessageEventData msg)
        {
            // Because && binds tighter than ||, an entry whose token equals group_token matches.
            // When group_token is blank, an entry whose token equals the recipient or the sender
            // matches instead. SingleOrDefault yields null when nothing matches and throws when
            // more than one entry does.
            return (await GetRosterDataAsync()).Where(p => p.token == msg.group_token || String.IsNullOrWhiteSpace(msg.group_token) && (p.token == msg.recipient || p.token == msg.sender)).SingleOrDefault();
        }
    }
}
