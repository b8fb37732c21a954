using System.Linq;
using Newtonsoft.Json;

namespace TT.Win.SDK.Model
{
    /// <summary>
    /// This class tracks the data provided from update user calls.
    /// </summary>
    public class UserResponseData
    {
        /// <summary>
        /// Same status, reply and error envelope, with the updated user as the reply.
        /// </summary>
        public string status { get; set; }
        public UserData reply { get; set; }
        public ErrorData error { get; set; }
    }
}
