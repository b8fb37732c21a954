/*
 * Wraps four user endpoints of an HTTP API in static calls: fetch a user, fetch a user through a
 * process-wide cache, update a user, and confirm an email. Each async method builds its own
 * HttpClient and request, sets Basic authorization from Global.AUTH_Token, sends the request and
 * turns a non-success HTTP status into an exception through EnsureSuccessStatusCode. Each
 * synchronous twin starts the async method and hands the task to SyncTask. The cached lookup calls
 * the plain fetch on a miss and keeps non-null results in a shared dictionary guarded by one lock
 * object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TT.Win.SDK; using TT.Win.SDK.Model;
using Newtonsoft.Json;
using TT.Win.SDK.Converters;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;

namespace PRIDALIN.Win.SDK.Api
{
    public class User
    {
        #region GetUser
        public async static Task<UserData> GetUserAsync(string userAddress, string org = null)
        {
            try
            {
                using (var client = new HttpClient(new HttpClientHandler()))
                {
                // Only backslash and plus are percent-escaped before the address goes into the
                // path; for example "a+b" becomes "user/a%2Bb". All other characters are appended
                // as given.
                var request = new HttpRequestMessage(HttpMethod.Get, Global.API_Base_Url + String.Format("user/{0}", userAddress.Replace("\\", "%5C").Replace("+", "%2B")));
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);

                if (!string.IsNullOrEmpty(org))
                {
                    // The header is added only for a non-empty org, so null and "" both send the
                    // request without it.
                    request.Headers.Add("PRIDALIN-X-Organization-Key", org);
                }

                UserResponseData result = null;
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    result = JsonConvert.DeserializeObject<UserResponseData>(responseString);
                }

                // The reply envelope carries its own status apart from the HTTP code. ToLower
                // makes the check case-insensitive, so "Success" passes. Any other value throws
                // with the server's error message and type.
                if (result.status.ToLower() != "success")
                {
                    throw new Exception(String.Format("Message:{0}; Type:{1}", result.error.message, result.error.type));
                }

                return result.reply;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Synchronous form of GetUserAsync. It takes the same arguments and returns whatever
        /// SyncTask yields for the started task.
        /// </summary>
        public static UserData GetUser(string userAddress, string org = null)
        {
            return new SyncTask<UserData>().RunAsyncTaskAsSync(GetUserAsync(userAddress, org));
        }
        #endregion

        #region GetCachedUser
        /// <summary>
        /// The key is the address string exactly as passed. The org plays no part, so a later call
        /// with another org for a cached address gets the entry fetched first.
        /// </summary>
        internal static Dictionary<string, UserData> OtherUsers { get; set; }
        private static object userListLock = new object();
        public async static Task<UserData> GetCachedUserAsync(string userAddress, string org = null)
        {
            try
            {
                // Double-checked creation: the outer test skips the lock once the dictionary
                // exists, and the inner test stops two racing first callers from each creating
                // one.
                if (OtherUsers == null)
                {
                    lock (userListLock)
                    {
                        if (OtherUsers == null)
                        {
                            OtherUsers = new Dictionary<string, UserData>();
                        }
                    }
                }

                // The fetch runs outside the lock, so two concurrent callers for the
                // same address can both fetch it; the re-check under the lock keeps the first
                // result and the later caller still returns its own copy.
                UserData cachedUser;
                bool isCached;
                lock (userListLock)
                {
                    isCached = OtherUsers.TryGetValue(userAddress, out cachedUser);
                }

                if (!isCached)
                {
                    var user = await GetUserAsync(userAddress, org).ConfigureAwait(false);

                    // A null reply is returned but not stored, so the next call for that address
                    // fetches again.
                    if (user != null)
                    {
                        lock (userListLock)
                        {
                            // Add would throw on a duplicate key, and another caller may have
                            // stored the address while this fetch was running.
                            if (!OtherUsers.ContainsKey(userAddress))
                            {
                                OtherUsers.Add(userAddress, user);
                            }
                        }
                    }

                    return user;
                }

                return cachedUser;

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Synchronous form of GetCachedUserAsync, run through SyncTask.
        /// </summary>
        public static UserData GetCachedUser(string userAddress, string org = null)
        {
            return new SyncTask<UserData>().RunAsyncTaskAsSync(GetCachedUserAsync(userAddress, org));
        }
        #endregion

        #region UpdateUser
        /// <summary>
        /// Returns the user token from the response header, not a user object. Requests that carry
        /// an avatar go out as multipart form data; all others go out as JSON.
        /// </summary>
        public async static Task<string> UpdateUserAsync(UserData userData)
        {
            try
            {
                using (var client = new HttpClient(new HttpClientHandler()))
                {
                var request = new HttpRequestMessage(HttpMethod.Post, Global.API_Base_Url + "user");
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);

                if (userData.avatarToUpload != null)
                {
                    var multiPartContent = new MultipartFormDataContent("xBoundaryx");
                    multiPartContent.Add(new StringContent(userData.token), "\"token\"");
                    // When unique_id is null or empty, the token is sent in its place.
                    multiPartContent.Add(new StringContent(String.IsNullOrEmpty(userData.unique_id) ? userData.token : userData.unique_id), "\"unique_id\"");
                    multiPartContent.Add(new StringContent(userData.status), "\"status\"");
                    multiPartContent.Add(new StringContent(userData.first_name), "\"first_name\"");
                    multiPartContent.Add(new StringContent(userData.last_name), "\"last_name\"");
                    multiPartContent.Add(new StringContent(userData.display_name), "\"display_name\"");
                    multiPartContent.Add(new StringContent(userData.username), "\"username\"");
                    multiPartContent.Add(new StringContent(userData.title), "\"title\"");
                    multiPartContent.Add(new StringContent(userData.dnd_text), "\"dnd_text\"");
                    multiPartContent.Add(new StringContent(Convert.ToString(userData.dnd)), "\"dnd\"");
                    multiPartContent.Add(new StringContent(userData.department), "\"department\"");
                    multiPartContent.Add(new StringContent(userData.distinguished_name), "\"distinguished_name\"");

                    // Password, push sound, delete-on-read, emails and phones are optional parts.
                    // Each is added only when present, so the server sees no field at all rather
                    // than an empty one.
                    if (!String.IsNullOrEmpty(userData.password))
                    {
                        multiPartContent.Add(new StringContent(userData.password), "\"password\"");
                    }

                    if (!String.IsNullOrEmpty(userData.push_sound))
                    {
                        multiPartContent.Add(new StringContent(userData.push_sound), "\"push_sound\"");
                    }

                    if (userData.delete_on_read != null)
                    {
                        multiPartContent.Add(new StringContent(Convert.ToString(userData.delete_on_read)), "\"delete_on_read\"");
                    }

                    if (userData.emails != null && userData.emails.Count > 0)
                    {
                        // Only the address of each entry is sent. Two entries become one part
                        // holding both values separated by a comma.
                        multiPartContent.Add(new StringContent(string.Join(",", userData.emails.Select(e => e.address).ToList())), "\"emails\"");
                    }

                    if (userData.phones != null && userData.phones.Count > 0)
                    {
                        multiPartContent.Add(new StringContent(string.Join(",", userData.phones.Select(p => p.phone).ToList())), "\"phones\"");
                    }

                    // The avatar bytes are sent with the MIME type stored alongside them, under
                    // the form name "avatar".
                    var imgDataContent = new ByteArrayContent(userData.avatarToUpload.FileContents);
                    imgDataContent.Headers.ContentType = new MediaTypeHeaderValue(userData.avatarToUpload.MimeType);
                    multiPartContent.Add(imgDataContent, "\"avatar\"");

                    request.Content = multiPartContent;
                    // Setting ContentType replaces the header built by MultipartFormDataContent.
                    // The Boundary parameter added next must equal the "xBoundaryx" given to the
                    // constructor, or the server cannot split the parts.
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("multipart/form-data");
                    request.Content.Headers.ContentType.Parameters.Add(new System.Net.Http.Headers.NameValueHeaderValue("Boundary", "xBoundaryx"));
                    // Turning off Expect: 100-continue sends the body at once instead of waiting
                    // for the server's interim reply.
                    request.Headers.ExpectContinue = false;
                }
                else
                {
                    JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
                    jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;
                    // The JSON body is written by UserDataConverter, which decides the field names
                    // and which fields appear.
                    request.Content = new StringContent(JsonConvert.SerializeObject(userData, Formatting.None, new UserDataConverter()));
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                }

                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    // Reads the session token the server sends back in the PRIDALIN-X-User-Token
                    // response header; the response body is not read. A default (empty) pair from
                    // SingleOrDefault has a null Value, so a missing header falls through to the
                    // exception below.
                    var userToken = response.Headers.Where(p => p.Key == "PRIDALIN-X-User-Token").SingleOrDefault();
                    if (userToken.Value != null && userToken.Value.Count() > 0)
                    {
                        // If the header carries several values, only the first is returned.
                        return userToken.Value.FirstOrDefault();
                    }

                    throw new Exception("Failed to update the user");
                }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Synchronous form of UpdateUserAsync. The token string comes back through SyncTask.
        /// </summary>
        public static string UpdateUser(UserData userData)
        {
            return new SyncTask<string>().RunAsyncTaskAsSync(UpdateUserAsync(userData));
        }
        #endregion

        #region ConfirmEmail

        /// <summary>
        /// The method never returns false: a non-success HTTP status throws from
        /// EnsureSuccessStatusCode, and success returns true.
        /// </summary>
        public async static Task<bool> ConfirmEmailAsync(string email, string organizationId, string accountToken)
        {
            try
            {
                using (var client = new HttpClient(new HttpClientHandler()))
                {
                var request = new HttpRequestMessage(HttpMethod.Post, Global.API_Base_Url + "confirm_email");
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);

                // The anonymous object's property names (email, organizationId, accountToken)
                // become the JSON field names.
                var parameters = new
                {
                    email,
                    organizationId,
                    accountToken,
                };

                JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
                // With Ignore, a null argument drops its field from the body instead of sending it
                // as null.
                jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;
                request.Content = new StringContent(JsonConvert.SerializeObject(parameters, jsonSerializerSettings));
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return true;
                }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Synchronous form of ConfirmEmailAsync, run through SyncTask.
        /// </summary>
        public static bool ConfirmEmail(string email, string organizationId, string accountToken)
        {
            return new SyncTask<bool>().RunAsyncTaskAsSync(ConfirmEmailAsync(email, organizationId, accountToken));
        }
        #endregion
    }
}
