using System;
using System.Windows.Forms;
using Lantedor.Synergis.Common.Interfaces.Notifications;

namespace Lantedor.Synergis.Windows.Data.Notifications
{
    /// <summary>
    /// Default implementation of <see cref="INotification"/>
    /// </summary>
    public class Notification : INotification, IComparable<INotification>
    {
        private readonly string m_body;
        private readonly DateTime m_eventTimestamp;
        private readonly Guid m_guidSource;
        private readonly string m_header;
        private readonly MessageBoxIcon m_messageType;

        /// <summary>
        /// Gets the body.
        /// </summary>
        public string Body
        {
            get
            {
                return m_body;
            }
        }

        /// <summary>
        /// Gets the timestamp of the event
        /// </summary>
        public DateTime EventTimestamp
        {
            get
            {
                return m_eventTimestamp;
            }
        }

        /// <summary>
        /// Gets the header or categories of the notification
        /// </summary>
        public string Header
        {
            get
            {
                return m_header;
            }
        }

        /// <summary>
        /// Gets the message type of the notification
        /// </summary>
        public MessageBoxIcon MessageType
        {
            get
            {
                return m_messageType;
            }
        }

        /// <summary>
        /// Gets the guid of the source of the notification.
        /// </summary>
        public Guid Source
        {
            get
            {
                return m_guidSource;
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="Notification"/>
        /// </summary>
        /// <param name="header">Header of the notification</param>
        /// <param name="body">Body of the notification</param>
        /// <param name="guidSource">Guid of the source of the notification</param>
        /// <param name="messageType">Message type of the notification</param>
        public Notification(string header, string body, Guid guidSource, MessageBoxIcon messageType)
            : this(header, body, guidSource, DateTime.UtcNow, messageType)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="Notification"/>
        /// </summary>
        /// <param name="header">Header of the notification</param>
        /// <param name="body">Body of the notification</param>
        /// <param name="messageType">Message type of the notification</param>
        public Notification(string header, string body, MessageBoxIcon messageType)
            : this(header, body, Guid.Empty, DateTime.UtcNow, messageType)
        {
        }

        private Notification(string header, string body, Guid guidSource, DateTime eventTimestamp, MessageBoxIcon messageType)
        {
            m_header = header;
            m_body = body;
            m_guidSource = guidSource;
            m_eventTimestamp = eventTimestamp;
            m_messageType = messageType;
        }

        /// <summary>
        /// Compare this object to another.
        /// </summary>
        /// <param name="other">The notification to compare.</param>
        /// <returns>Zero if equal, -1 if <paramref name="other"/> is null, otherwise the order by message type, then body.</returns>
        public int CompareTo(INotification other)
        {
            if (other != null)
            {
                if (Equals(this, other) || ((MessageType == other.MessageType) && (Body == other.Body)))
                {
                    return 0;
                }
                int result = ((int)MessageType).CompareTo((int)other.MessageType);
                return result != 0 ? result : string.CompareOrdinal(Body, other.Body);
            }

            return -1;
        }
    }
}
