using System.Linq;

namespace TT.Win.SDK.Model
{
    /// <summary>
    /// Container for the raw JSON received from the service in response to requests to send messages to other users, or to retrieve pending messages, etc.
    /// </summary>
    public class MessageResponseData
    {
        /// <summary>
        /// Same status, reply and error envelope as the other response types.
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// Deserialize this from the JSON coming back from the non-layer7 RESTful interface.
        /// </summary>
        public MessageEventData reply { get; set; }

        public ErrorData error { get; set; }
    }
}
