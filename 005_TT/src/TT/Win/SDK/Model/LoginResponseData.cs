/*
 * Shapes a login response: a status, an error, and a reply carrying the user, the access token
 * data and the pending message count.
 */
using Newtonsoft.Json;

namespace TT.Win.SDK.Model
{
    public class LoginReplyData
    {
        public UserData user { get; set; }
        public AccessTokenData auth { get; set; }
        public PendingData pending { get; set; }
    }

    public class LoginResponseData
    {
        public string status { get; set; }
        public LoginReplyData reply { get; set; }
        public ErrorData error { get; set; }
    }
}
