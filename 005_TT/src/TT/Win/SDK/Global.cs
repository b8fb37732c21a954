using System;
using System.Text;
using TT.Win.SDK.Model;

namespace TT.Win.SDK {
	public class Global
    {
        internal const string API_Product_Key = "YOUR_API_PRODUCT_KEY";
        /// <summary>
        /// Mutable so either Init overload can redirect all requests to another base url.
        /// </summary>
        public static string API_Base_Url = "https://api.messaging.example/v2/";

        public static string Client_Product_Id = null;
        public static string Client_Version = null;
        public static string Client_DB_Version = null;
        public static string Client_Device_Id = null;
        public static string Client_Push_Routing = "consumer-dev123";
        public static string AUTH_Token = null;

        /// <summary>
        /// Upper bound on recent messages; being const, its value is compiled into callers in other
        /// assemblies.
        /// </summary>
        public const int RECENT_MSGS_LIMIT = 5;

        public static UserData CurrentUser { get; set; }

        /// <summary>
        /// Initializes the SDK directly with an API token. Used to unlock SDK functions.
        /// </summary>
        /// <param name="clientProductId">Client product id for registered keyset. Sent with [Client-Product-Id http header]. (required)</param>
        /// <param name="clientVersion">Client version. Sent with [Client-Version http header]. (required)</param>
        /// <param name="dbVersion">Client database version. Sent with [Client-DB-Version http header]. (required)</param>
        /// <param name="clientDeviceId">Client device id. Sent with [Client-Device-Id http header]. (required)</param>
        /// <param name="pushRouting">Client push routing. Sent with [Client-Push-Routing http header]. (optional)</param>
        /// <param name="authToken">HTTP Basic authentication header. Sent with [Authorization http header]. (optional)</param>
        /// <param name="apiBaseUrl">Override API base url. (optional)</param>
        public static void Init(string clientProductId, string clientVersion, string dbVersion, string clientDeviceId, string pushRouting = null, string authToken = null, string apiBaseUrl = null) {
            // do not override base url if null or empty
            if (!String.IsNullOrEmpty(apiBaseUrl)) {
                API_Base_Url = apiBaseUrl;
            }
            // These four are assigned even when null, replacing earlier values.
            Client_Product_Id = clientProductId;
            Client_Version = clientVersion;
            Client_DB_Version = dbVersion;
            Client_Device_Id = clientDeviceId;
            // only change the push routing if it is valid
            if (!String.IsNullOrEmpty(pushRouting)) {
                // An empty or null value keeps the previous routing, which starts as
                // "consumer-dev123".
                Client_Push_Routing = pushRouting;
            }
            // Unlike base url and push routing, the token is always replaced, so passing null
            // clears an earlier token.
            AUTH_Token = authToken;
        }

        /// <summary>
        /// Initializes the SDK with an API key/secret pair. This will autmatically request and unlock the SDK access with an API token.
        /// </summary>
        /// <param name="apiKey">API key. Usually a GID of a user or group.</param>
        /// <param name="apiSecret">API secret. 32 characters alphanumberical.</param>
        /// <param name="apiBaseUrl">Override API base url. (optional)</param>
        public static void Init(string apiKey, string apiSecret, string apiBaseUrl = null) {
            // Only the base url and token change here; the client headers and push routing keep
            // whatever values they already hold.
            if (!String.IsNullOrEmpty(apiBaseUrl)) {
                API_Base_Url = apiBaseUrl;
            }
            // Builds the HTTP Basic credential: "key:secret" as UTF-8, then Base64. E.g. key "ab",
            // secret "cd" gives "ab:cd" and the token "YWI6Y2Q=". This overwrites any token set by
            // the other overload.
            AUTH_Token = Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", apiKey, apiSecret)));
        }
    }
}
