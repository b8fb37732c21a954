/*
 * Wraps the server's message endpoints: sending a message, fetching a message or its first
 * attachment, and marking messages read. Each request creates its own HttpClient, sends
 * Global.AUTH_Token as a Basic authorization header, and throws on a non-success status. Every
 * send overload fills a MessageEventData and passes it to SendMessageAsync(MessageEventData),
 * which posts multipart form data when there are attachments and JSON otherwise, and returns the
 * id from the TT-X-Message-Id response header. PopulatePostedMsg then marks the message as sent.
 * The roster overload also updates the roster item and raises NewMessageSendingEvent before the
 * request goes out.
 */
using System;
using Newtonsoft.Json;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using TT.Win.SDK.Model;
using TT.Win.SDK.Events;
using System.Net.Http.Headers;

namespace TT.Win.SDK.Api
{
    public class Message
    {
        /// <summary>
        /// Raised only by the roster overload of SendMessageAsync, before the network call, with a
        /// null sender because the class is static.
        /// </summary>
        public static event EventHandler<MessageEventArgs> NewMessageSendingEvent;

        /// <summary>
        /// Posts an already filled message and returns the server-assigned id; the callers store
        /// that id in message_id.
        /// </summary>
        public static async System.Threading.Tasks.Task<string> SendMessageAsync(MessageEventData message)
        {
            using (HttpClient httpClient = new HttpClient(new HttpClientHandler() {  }))
            {
            // No separator is inserted, so the final path depends on how Global.API_Base_Url ends.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Global.API_Base_Url + "message");
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);

            if(message.attachmentsToUpload != null && message.attachmentsToUpload.Count > 0)
            {
                // The boundary string given here must match the one re-added to the Content-Type
                // header below, or the server cannot split the parts.
                MultipartFormDataContent formData = new MultipartFormDataContent("xBoundaryx");

                //all form elements here
                if (message.body == null)
                    message.body = string.Empty;
                // StringContent rejects a null string, which is why a null body becomes empty just
                // above; the quoted names appear as quoted field names in each part's
                // Content-Disposition.
                formData.Add(new StringContent(message.body), "\"body\"");
                formData.Add(new StringContent(message.recipient), "\"recipient\"");
                // Empty optional fields are left out of the form, so a message with no signed-in
                // sender has no sender part. This branch sends no ttl or dor; those go only in the
                // JSON branch.
                if(!string.IsNullOrEmpty(message.sender))
                    formData.Add(new StringContent(message.sender), "\"sender\"");
                if(!string.IsNullOrEmpty(message.sender_organization))
                    formData.Add(new StringContent(message.sender_organization), "\"sender_organization\"");
                if(!string.IsNullOrEmpty(message.recipient_organization))
                    formData.Add(new StringContent(message.recipient_organization), "\"recipient_organization\"");

                foreach(var attachedFile in message.attachmentsToUpload)
                {
                    var fileContent = new ByteArrayContent(attachedFile.FileContents);
                    fileContent.Headers.ContentType = new MediaTypeHeaderValue(attachedFile.MimeType);

                    // Every file goes under the same field name "attachment", with its MIME type
                    // as the part's Content-Type and no file name.
                    formData.Add(fileContent, "\"attachment\"");
                }

                
                request.Content = formData;
                // Replacing the Content-Type drops the boundary parameter that
                // MultipartFormDataContent set, so the next line adds it back.
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("multipart/form-data");
                request.Content.Headers.ContentType.Parameters.Add(new NameValueHeaderValue("Boundary", "xBoundaryx")); ;
                // Disables the Expect: 100-continue handshake, so the multipart body is sent
                // without waiting for the server's interim reply.
                request.Headers.ExpectContinue = false;
            }
            else
            {
                //json object only
                var body = new
                {
                    body = message.body,
                    sender = message.sender,
                    sender_organization = message.sender_organization,
                    recipient = message.recipient,
                    recipient_organization = message.recipient_organization,
                    ttl = message.ttl,
                    dor = message.dor
                };
                // The anonymous type's property names become the JSON keys exactly. For example, a
                // message with only body and recipient set serializes to just those two keys.
                request.Content = new StringContent(JsonConvert.SerializeObject(body, Formatting.None,
                        new JsonSerializerSettings()
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        }
                        // this removes NULL values from the serialized string.
                        )
                    );
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }
            
        
            using (var response = await httpClient.SendAsync(request).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                // When the header is absent, SingleOrDefault yields a default KeyValuePair whose
                // Value is null, which leads to the exception below.
                var headerValues = response.Headers.Where(p => p.Key == "TT-X-Message-Id").SingleOrDefault();
                if (headerValues.Value != null && headerValues.Value.Count() > 0)
                {
                    // Only the first value of the id header is returned.
                    return headerValues.Value.FirstOrDefault();
                }
                else
                    throw new Exception("Failed to send the message");
            }
            }
        }

        /// <summary>
        /// Blocking form of the overload below: hands its task to SyncTask's RunAsyncTaskAsSync and
        /// returns that result.
        /// </summary>
        public static MessageEventData SendMessage(string messageBody, string recipientToken, string orgToken, List<AttachedFile> filesToUpload = null)
        {
            var SendMessageSync = new SyncTask<MessageEventData>();
            return SendMessageSync.RunAsyncTaskAsSync(SendMessageAsync(messageBody, recipientToken, orgToken, filesToUpload));
        }

        /// <summary>
        /// Uses orgToken for both the sender's and the recipient's organization. The sender and ttl
        /// come from Global.CurrentUser only when a user is set; otherwise sender stays null and is
        /// left out of the request.
        /// </summary>
        public static async System.Threading.Tasks.Task<MessageEventData> SendMessageAsync(string messageBody, string recipientToken, string orgToken, List<AttachedFile> filesToUpload = null)
        {
            var message = new MessageEventData { body = messageBody };

            message.sender = Global.CurrentUser == null ? null : Global.CurrentUser.token;
            message.sender_organization = orgToken;

            message.recipient = recipientToken;
            message.recipient_organization = orgToken;
            message.created_time = DateTime.UtcNow;
            message.attachmentsToUpload = filesToUpload;

            if (Global.CurrentUser != null)
                message.ttl = Global.CurrentUser.time_to_live;

            var response = await SendMessageAsync(message).ConfigureAwait(false);
            message.message_id = response;

            PopulatePostedMsg(message);

            return message;
        }

        /// <summary>
        /// Blocking form of the three-argument SendMessageAsync, run through SyncTask the same way.
        /// </summary>
        public static MessageEventData SendMessage(string messageBody, string recipient, List<AttachedFile> filesToUpload = null)
        {
            var SendMessageSync = new SyncTask<MessageEventData>();
            return SendMessageSync.RunAsyncTaskAsSync(SendMessageAsync(messageBody, recipient, filesToUpload));
        }

        /// <summary>
        /// Sets only body, recipient and attachments. All other fields stay null, so the JSON drops
        /// them and the form skips the optional ones. No created_time is stamped and no event is
        /// raised.
        /// </summary>
        public static async System.Threading.Tasks.Task<MessageEventData> SendMessageAsync(string messageBody, string recipient, List<AttachedFile> filesToUpload = null)
        {
            var message = new MessageEventData();
            message.body = messageBody;
            message.recipient = recipient;
            message.attachmentsToUpload = filesToUpload;

            var response = await SendMessageAsync(message).ConfigureAwait(false);
            message.message_id = response;

            PopulatePostedMsg(message);

            return message;
        }

        /// <summary>
        /// Requires Global.CurrentUser and a non-empty senderOrg.Roster, because both are read
        /// without checks. Example: if Roster[0].sort_number is 41, both the message and rosterItem
        /// get 42.
        /// </summary>
        public static async System.Threading.Tasks.Task<MessageEventData> SendMessageAsync(RosterData rosterItem, OrganizationData senderOrg, List<AttachedFile> filesToUpload = null)
        {
            //We need to set a sort_number here to prevent changing the sort order before the API assigns a sort_number.
            int holding_sort_number = senderOrg.Roster[0].sort_number + 1;
            // Status "Sending" stays on the message if the request throws, because
            // PopulatePostedMsg is only reached after a successful send.
            var message = new MessageEventData
            {
                body = rosterItem.messageToSend,
                sender = Global.CurrentUser.token,
                sender_organization = senderOrg.token,
                recipient = rosterItem.token,
                recipient_organization = rosterItem.organization_key,
                ttl = Global.CurrentUser.time_to_live,
                sort_number = holding_sort_number,
                status = "Sending",
                created_time = DateTime.UtcNow,
                attachmentsToUpload = filesToUpload
            };

            //remove ths Message
            rosterItem.messageToSend = string.Empty;

            //replace with new message
            rosterItem.messages.Add(message);
            // The message is added to the roster item before the request, so listeners of the
            // event below already see it there.
            rosterItem.RecentMessage = message;

            //set roster order
            rosterItem.sort_number = holding_sort_number;

            OnNewMessageSendingEvent(new MessageEventArgs(message));

            var response = await SendMessageAsync(message).ConfigureAwait(false);
            message.message_id = response;

            PopulatePostedMsg(message);

            return message;
        }

        /// <summary>
        /// Copies the server id into client_id and sets status to "Sent". The caller must assign
        /// message_id first.
        /// </summary>
        static void PopulatePostedMsg(MessageEventData message)
        {
            message.client_id = message.message_id;
            message.status = "Sent";

            if(message.attachmentsToUpload != null && message.attachmentsToUpload.Count > 0)
            {
                // attachments gets one MIME type string per uploaded file, and attachmentMimeType
                // ends up holding the last file's type.
                message.attachments = new List<object>();

                foreach(var file in message.attachmentsToUpload)
                {
                    message.attachments.Add(file.MimeType);
                    message.attachmentMimeType = file.MimeType;
                    message.attachmentFileType = message.attachmentFileType;
                    message.attachmentUri = message.attachmentUri;
                }
            }
        }

        protected static void OnNewMessageSendingEvent(MessageEventArgs e)
        {
            // Reads the event into a local before the null check, so a handler removed between the
            // check and the call cannot turn the call into a null invocation.
            EventHandler<MessageEventArgs> messageEvent = NewMessageSendingEvent;
            if (messageEvent != null)
                messageEvent(null, e);
        }

        public static async System.Threading.Tasks.Task<MessageEventData> GetMessageAsync(string messageId)
        {
            using (HttpClient httpClient = new HttpClient(new HttpClientHandler() { }))
            {
            // Appends messageId to the path as given, with no escaping.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, Global.API_Base_Url + "message/" + messageId);
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);
            MessageResponseData responseObj = null;

            using (var response = await httpClient.SendAsync(request).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                string responseJson = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // The server wraps the message in an envelope: status, error and the message
                // itself in reply.
                responseObj = JsonConvert.DeserializeObject<MessageResponseData>(responseJson);
            }

            // Lower-casing makes "Success" or "SUCCESS" pass too. Any other status throws with the
            // server's error message and type.
            if (responseObj.status.ToLower() != "success")
                throw new Exception(string.Format("Message:{0}; Type:{1}", responseObj.error.message, responseObj.error.type));

            return responseObj.reply;
            }
        }

        /// <summary>
        /// Blocking form of GetMessageAsync, run through SyncTask.
        /// </summary>
        public static MessageEventData GetMessage(string messageId)
        {
            var GetMessageSync = new SyncTask<MessageEventData>();
            return GetMessageSync.RunAsyncTaskAsSync(GetMessageAsync(messageId));
        }

        public static async System.Threading.Tasks.Task<byte[]> GetAttachmentAsync(string messageId)
        {
            using (HttpClient httpClient = new HttpClient(new HttpClientHandler() { }))
            {
            // Always requests attachment number 1 of the message, so only that attachment is
            // fetched.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, string.Format("{0}message/{1}/attachment/1", Global.API_Base_Url, messageId));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);
            byte[] theBytes;

            using (var response = await httpClient.SendAsync(request).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                // Reads the whole attachment into memory as raw bytes, with no content type
                // returned to the caller.
                theBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            }
            return theBytes;
            }
        }

        public static async System.Threading.Tasks.Task SetMessgesToReadAsync(List<string> messageIds)
        {
            using (HttpClient httpClient = new HttpClient(new HttpClientHandler() { }))
            {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Global.API_Base_Url + "message/status");
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);
            // Serializes as {"tokens":[...]}. The default settings keep nulls, so a null list is
            // sent as "tokens":null.
            var bodyObj = new 
            {
                tokens = messageIds
            };
            request.Content = new StringContent(JsonConvert.SerializeObject(bodyObj));
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            using (var response = await httpClient.SendAsync(request).ConfigureAwait(false))
            {
                // Nothing is returned; a successful status is the only result, and any other
                // status throws.
                response.EnsureSuccessStatusCode();
            }
            }
        }
    }
}
