/*
 * Keeps a streaming HTTP connection open to the service's events endpoint and turns each line it
 * receives into static .NET events. StartListening cancels any earlier listener, creates a new
 * token source, publishes its token in tokenToCancel, and then runs GetEvents (or a loop the
 * caller supplies) as a long-running task. GetEvents reads the response line by line and
 * reconnects until the token is cancelled. It hands each line to ProcessReceivedEvent, which
 * parses the JSON after the first brace and raises the message received, status changed or replay
 * ended event depending on the event key. All state is static and shared by every caller.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http.Headers;
using System.Net.Http;
using TT.Win.SDK.Model;
using TT.Win.SDK.Events;
using PRIDALIN.Win.SDK.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace TT.Win.SDK.Api
{
    /// <summary>
    /// Handles events Handling from service.
    /// </summary>
    public class Events
    {
        /// <summary>
        /// Raised with a null sender because the class is static, so handlers must rely on the
        /// event args alone.
        /// </summary>
        public static event EventHandler<MessageEventArgs> MessageReceivedEvent;
        public static event EventHandler<EventArgs> ReplayEndedEvent;
        public static event EventHandler<MessageEventArgs> MessageStatusChangedEvent;

        private static CancellationTokenSource _tokenSource;

        /// <summary>
        /// Read by GetEvents, and by any loop passed to StartListening, as their cancellation
        /// signal.
        /// </summary>
        public static CancellationToken tokenToCancel;
        /// <summary>
        /// Asynchronous method to get events.
        /// </summary>
        /// <returns> task</returns>
        static async Task GetEvents()
        {
            CancellationToken token = tokenToCancel;
            // The outer loop reconnects whenever the stream ends or any exception is caught, and
            // stops only once the token is cancelled.
            while (!token.IsCancellationRequested)
            {

                try
                {
                    // A new client is created for each connection and is disposed by the using
                    // block below when that connection ends.
                    HttpClient client = new HttpClient(new HttpClientHandler());

                    var request = new HttpRequestMessage(HttpMethod.Get, Global.API_Base_Url + "events");

                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);
                    // Sent on every request together with the Basic authorization from Global.
                    request.Headers.Add("TT-X-Features", "auto-ack");

                    using (client)
                    using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                    using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var sr = new StreamReader(stream))
                    {

                        // Each line is awaited before the next is read, so events are handled one
                        // at a time in arrival order.
                        while (!sr.EndOfStream)
                        {
                            if (token.IsCancellationRequested)
                            {
                                // The resulting OperationCanceledException is caught below, after
                                // which the outer loop condition sees cancellation and exits.
                                token.ThrowIfCancellationRequested();
                            }
                            await ProcessReceivedEvent(sr.ReadLine()).ConfigureAwait(false);
                        }

                    }
                }
                catch (Exception)
                {
                }
            }

            }


        /// <summary>
        /// Asynchronous method to process data received from events service.
        /// </summary>
        /// <param name="data">The received data</param>
        /// <returns>task whose value is 0.</returns>
        public static async Task<int> ProcessReceivedEvent(string data)
        {

           
                //An event specifies type and data like as shown below
                //eg: data:{"event":{"solnoren:iq:message":{"data":{"recipient":null,"sender":"1AUA4WY","client_id":"613876654907238400","recipient_token":"1A5NRS0","text":"message 123 "}}}}

                int startIndex = data.IndexOf("{");
                // A line with no brace, such as a blank keep-alive line, is ignored and the method
                // still returns 0.
                if (startIndex >= 0)
                {
                    data = data.Substring(startIndex);

                    JObject jObject = JObject.Parse(data);
                    // Path of the first property under "event", for example
                    // "event.solnoren:iq:message", which is what the case labels match.
                    String eventType = jObject["event"].First.Path;

                    switch (eventType)
                    {
                        case "event.solnoren:iq:message:status":

                            // First.First is the object under the event key, and the status fields
                            // are read directly from it.
                            String status = jObject["event"].First.First["status"].ToString();
                            String messageId = jObject["event"].First.First["client_id"].ToString();
                            String recipient = jObject["event"].First.First["account_id"].ToString();

                            // client_id fills both message_id and client_id so that status updates
                            // line up with received messages.
                            OnMessageStatusChangedEvent(new MessageEventArgs( new MessageEventData(){client_id = messageId,message_id = messageId, status = status, recipient = recipient}));

                            break;

                        case "event.solnoren:iq:message":
                        case "event.solnoren:iq:group_message":
                            // ToString gives the whole property text, "name": {...}, so the
                            // substring from the first brace keeps only the value object for
                            // deserialization.
                            string eventData = jObject["event"].First.ToString();
                                eventData = eventData.Substring(eventData.IndexOf("{"));
                                MessageEventData messageEventData = JsonConvert.DeserializeObject<MessageEventData>(eventData);
                                messageEventData.message_id = messageEventData.client_id;
                            // Whichever of sender and sender_token is filled is copied to the
                            // other, so handlers can use either one.
                            if(string.IsNullOrWhiteSpace(messageEventData.sender_token))
                            {
                                messageEventData.sender_token = messageEventData.sender;
                            }
                            else if (string.IsNullOrWhiteSpace(messageEventData.sender))
                            {
                                messageEventData.sender = messageEventData.sender_token;
                            }
                                // Only group messages from someone else get a sender_user lookup
                                // from the user cache.
                                if (!string.IsNullOrWhiteSpace(messageEventData.group_token) && !messageEventData.IsSenderSelf)
                                {
                                    messageEventData.sender_user = await User.GetCachedUserAsync(messageEventData.sender, null).ConfigureAwait(false);
                                }

                                if (messageEventData.IsSenderSelf)
                                {
                                    // Own messages with no status or status "New" are reported as
                                    // "Sent".
                                    if(String.IsNullOrEmpty(messageEventData.status)|| messageEventData.status == "New")
                                    {
                                        messageEventData.status = "Sent";
                                    }
                                }

                                OnMessageReceivedEvent(new MessageEventArgs(messageEventData));
                                break;

                        case "event.solnoren:iq:client_advisory":
                            // An advisory raises ReplayEndedEvent only when its text contains
                            // "replay_stop"; other advisories are dropped.
                            if (jObject["event"].First.ToString().IndexOf("replay_stop") >= 0)
                            {
                                OnReplayEndedEvent(new EventArgs());
                            }
                            break;
                    }
                }
                // Always 0; parse errors are not caught here and reach the caller.
                return 0;
           

        }
        /// <summary>
        /// Starts listening for events
        /// </summary>
        public static void StartListening()
        {
            StopListening();
            //Only one task should be running , cancel running task before starting new.

                _tokenSource =  new CancellationTokenSource();
                // GetEvents reads this static field once when it starts, so the next listener's
                // token replaces the previous one here.
                tokenToCancel = _tokenSource.Token;

                //Start background processing
            Task.Factory.StartNew(() => GetEvents(), tokenToCancel,
                TaskCreationOptions.LongRunning, TaskScheduler.Current);

        }

        /// <summary>
        /// Starts listening for events
        /// </summary>
        public static void StartListening(Func<Task> GetEventsMethod )
        {
            // Same sequence as the parameterless overload, but it runs the given method, which
            // should watch tokenToCancel to stop.
            StopListening();
            //Only one task should be running , cancel running task before starting new.

            _tokenSource = new CancellationTokenSource();
            tokenToCancel = _tokenSource.Token;

            //Start background processing
            Task.Factory.StartNew(() => GetEventsMethod(), tokenToCancel,
                TaskCreationOptions.LongRunning, TaskScheduler.Current);

        }



        /// <summary>
        /// Only cancels; the source is kept, so calling this again or before any start does nothing
        /// harmful.
        /// </summary>
        public static void StopListening()
        {
            if (_tokenSource != null)
            {
                if(!_tokenSource.IsCancellationRequested)
                _tokenSource.Cancel();
            }
        }

        protected static void OnMessageReceivedEvent(MessageEventArgs e)
        {
            // Copying to a local keeps a handler that unsubscribes between the null check and the
            // call from causing a null invocation.
            EventHandler<MessageEventArgs> handler = MessageReceivedEvent;
            if (handler != null) handler(null, e);
        }

        protected static void OnMessageStatusChangedEvent(MessageEventArgs e)
        {
            EventHandler<MessageEventArgs> handler = MessageStatusChangedEvent;
            if (handler != null) handler(null, e);
        }

        protected static void OnReplayEndedEvent(EventArgs e)
        {
            EventHandler<EventArgs> handler = ReplayEndedEvent;
            if (handler != null) handler(null, e);
        }
    }
}
