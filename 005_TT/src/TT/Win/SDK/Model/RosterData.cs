using System.Collections.Generic;

namespace TT.Win.SDK.Model
{
    /// <summary>
    /// One conversation partner (user or group) in the roster, with its messages.
    /// </summary>
    public class RosterData
    {
        public string token { get; set; }
        public string organization_key { get; set; }
        public int sort_number { get; set; }
        public List<MessageEventData> messages { get; set; }
        public MessageEventData RecentMessage { get; set; }
        /// <summary>
        /// Text typed for this entry and not yet sent.
        /// </summary>
        public string messageToSend { get; set; }
    }
}
