/*
 * Signs a user in and out against the service's HTTP API and keeps the resulting session in
 * Global. LoginAsync posts the credentials in a custom Authorization header with a JSON
 * ClientDetails body and checks the reply. It then stores an encoded key:secret token and the
 * returned user in Global. LogoutAsync sends that stored token as Basic credentials, so a login
 * must succeed before logout can authenticate. Login and Logout are blocking forms that hand the
 * async tasks to SyncTask.
 */
#region

using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;

using TT.Win.SDK.Model;

#endregion

namespace TT.Win.SDK.Api
{
    public class Authentication
    {

        #region Public Methods and Operators

        #region LOGIN
        /// <summary>
        /// Blocking form of LoginAsync: the task is created here and handed to SyncTask to wait on,
        /// returning the same reply.
        /// </summary>
        public static LoginReplyData Login(
            string userName, string password, 
            string clientVersion = null, string clientDeviceId = null, string clientPushRouting = null)
        {
            SyncTask<LoginReplyData> s = new SyncTask<LoginReplyData>();
            return s.RunAsyncTaskAsSync(LoginAsync(userName, password, clientVersion, clientDeviceId, clientPushRouting));
        }

        public static async Task<LoginReplyData> LoginAsync(
            string userName, string password, 
            string clientVersion = null, string clientDeviceId = null, string clientPushRouting = null)
        {
            HttpClient client = new HttpClient(new HttpClientHandler());

            HttpRequestMessage request = new HttpRequestMessage(
                    HttpMethod.Post,
                    Global.API_Base_Url + "login");

            // The credential is Base64 of the UTF-8 text "key:user:password", e.g. user "ann" and
            // password "pw" encode "YOUR_API_USER_KEY:ann:pw".
            string authString = Convert.ToBase64String(
                Encoding.UTF8.GetBytes(
                    String.Format(
                        "{0}:{1}:{2}",
                        "YOUR_API_USER_KEY",
                        userName,
                        password)));

            request.Headers.Authorization = new AuthenticationHeaderValue(
                    "XMPP-Simple",
                    authString);

            // Each null or empty argument falls back to a Global default; the default device id
            // joins two Global values with an underscore, e.g. device "pc1" and DB version "4"
            // give "pc1_4".
            Authentication.ClientDetails client_details =
                new Authentication.ClientDetails
                {
                    product = Global.Client_Product_Id,
                    version = String.IsNullOrEmpty(clientVersion) ? Global.Client_Version : clientVersion,
                    device_id = String.IsNullOrEmpty(clientDeviceId) ? Global.Client_Device_Id + "_" + Global.Client_DB_Version : clientDeviceId,
                    push_routing = String.IsNullOrEmpty(clientPushRouting) ? Global.Client_Push_Routing : clientPushRouting
                };
            
            request.Content = new StringContent(
                JsonConvert.SerializeObject(client_details));
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            LoginResponseData tempResponse = null;
            using (client)
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                // A non-2xx status throws HttpRequestException here, before the body is read, so
                // the checks below never run for it.
                response.EnsureSuccessStatusCode();

                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                tempResponse = JsonConvert.DeserializeObject<LoginResponseData>(text);

                // A body that deserializes to null, such as the literal null, is reported as bad
                // credentials rather than as a parse problem.
                if (tempResponse == null)
                {
                    throw new System.Security.SecurityException("Invalid username/password.");
                }
            }

            // Status is compared after lowercasing, so "Success" or "SUCCESS" also pass; any other
            // value raises a SecurityException carrying the server's error message and type.
            if (tempResponse.status.ToLower() != "success")
            {
                throw new System.Security.SecurityException(
                    String.Format("Message:{0}; Type:{1}",
                        tempResponse.error.message, tempResponse.error.type));
            }

            // Session token for later calls: Base64 of "key:secret" from the reply, replacing any
            // earlier session held in Global.
            Global.AUTH_Token = Convert.ToBase64String(
                Encoding.UTF8.GetBytes(
                    String.Format(
                        "{0}:{1}",
                        tempResponse.reply.auth.key,
                        tempResponse.reply.auth.secret)));
            Global.CurrentUser = tempResponse.reply.user;

            return tempResponse.reply;
        }
        #endregion LOGIN

        #region LOGOUT
        public static async Task LogoutAsync()
        {
            HttpClient client = new HttpClient(new HttpClientHandler());

            HttpRequestMessage request = new HttpRequestMessage(
                        HttpMethod.Post,
                        Global.API_Base_Url + "logout");

            // Uses the Global.AUTH_Token written by LoginAsync; the stored Base64 text goes out as
            // the Basic credential.
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);

            using (client)
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                // Only the status is checked; the response body is ignored and Global.AUTH_Token
                // is not cleared here.
                response.EnsureSuccessStatusCode();
            }
        }

        public static void Logout()
        {
            SyncTask s = new SyncTask();
            s.RunAsyncTaskAsSync(LogoutAsync());
        }
        #endregion LOGOUT

        #endregion

        #region Public Properties

        #region ClientDetails
        /// <summary>
        /// Request body of the login call; the property names serialize as-is, so the JSON fields
        /// are product, version, device_id and push_routing.
        /// </summary>
        public class ClientDetails
        {
            public string product { get; set; }

            public string version { get; set; }

            public string device_id { get; set; }

            public string push_routing { get; set; }
        }

        #endregion ClientDetails

        #endregion
    }
}
