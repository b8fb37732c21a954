/**
 * \brief   Event args object for the notifications that are sent
 *          when messages are available from the service.
 */
using System;
namespace TT.Win.SDK.Events
{
    /// <summary>
    /// Carries the message data for a message-available notification.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        Model.MessageEventData data;

        public MessageEventArgs(Model.MessageEventData messageData)
        {
            this.data = messageData;
        }

        public Model.MessageEventData MessageData
        {
            get
            {
                return this.data;
            }
            // Settable, so handlers can replace the data seen by later handlers of the same event.
            set
            {
                this.data = value;
            }
        }

    }
}
