using System;
using System.Collections.Generic;

namespace TT.Win.SDK.Model
{
    /// <summary>
    /// One message, as sent, fetched or received from the events stream; property names match the JSON keys.
    /// </summary>
    public class MessageEventData
    {
        public string message_id { get; set; }
        public string client_id { get; set; }
        public string body { get; set; }
        public string sender { get; set; }
        public string sender_token { get; set; }
        public string sender_organization { get; set; }
        public UserData sender_user { get; set; }
        public string recipient { get; set; }
        public string recipient_organization { get; set; }
        public string group_token { get; set; }
        public string status { get; set; }
        public int? ttl { get; set; }
        public bool? dor { get; set; }
        public int sort_number { get; set; }
        public DateTime created_time { get; set; }
        public List<object> attachments { get; set; }
        public List<AttachedFile> attachmentsToUpload { get; set; }
        public string attachmentMimeType { get; set; }
        public FileType attachmentFileType { get; set; }
        public string attachmentUri { get; set; }

        /// <summary>
        /// True when the message was sent by the logged-in user.
        /// </summary>
        public bool IsSenderSelf
        {
            get { return Global.CurrentUser != null && !string.IsNullOrEmpty(sender) && sender == Global.CurrentUser.token; }
        }
    }
}
