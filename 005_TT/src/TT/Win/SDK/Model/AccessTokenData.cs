/*
 * Holds the key, secret and resource of the access token carried in a login reply's auth field.
 */
using Newtonsoft.Json;

namespace TT.Win.SDK.Model
{
    public class AccessTokenData
    {
        public string key { get; set; }
        public string secret { get; set; }
        public string resource { get; set; }
    }
}
