/*
 * Describes the multicast address and port assigned to one encoder stream, as event data that
 * DataContract serialization can carry. The constructor sets all four values. Afterwards, only
 * MediaType can be changed by callers, because the other three setters are private. ToString joins
 * the identifiers and the endpoint into one short text for display or logging.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.Common.EventArgs
{
    /// <summary>
    /// Event arguments for a video unit assignation event.
    /// </summary>
    [DataContract(IsReference = false)]
    public class MulticastAssignationEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets EncoderId of the source encoder.
        /// </summary>
        /// <value>
        /// The encoder id.
        /// </value>
        [DataMember]
        public Guid EncoderId { get; private set; }

        /// <summary>
        /// Gets the multicast end point.
        /// </summary>
        /// <value>
        /// The multicast end point.
        /// </value>
        [DataMember]
        public IPEndPoint MulticastEndPoint { get; private set; }

        /// <summary>
        /// Gets StreamId of the video stream.
        /// </summary>
        /// <value>
        /// The stream id.
        /// </value>
        [DataMember]
        public Guid StreamId { get; private set; }

        /// <summary>
        /// Gets or sets Type of the Media (Audio/Video) 
        /// </summary>
        /// <value>
        /// The type of the media.
        /// </value>
        [DataMember]
        public Guid MediaType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MulticastAssignationEventArgs"/> class.
        /// </summary>
        /// <param name="encoderId">The encoder Id.</param>
        /// <param name="streamId">The stream Id.</param>
        /// <param name="mediaType">Type of the media.</param>
        /// <param name="multicastEndPoint">The multicast end point.</param>
        public MulticastAssignationEventArgs(Guid encoderId, Guid streamId, Guid mediaType, IPEndPoint multicastEndPoint)
        {
            // The private setters make these constructor assignments the only way outside code can
            // fix the encoder, stream and endpoint values. The endpoint is stored as given, with
            // no null check.
            this.EncoderId = encoderId;
            this.StreamId = streamId;
            this.MediaType = mediaType;
            this.MulticastEndPoint = multicastEndPoint;
        }

        /// <summary>
        /// Returns a <see cref="String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}/{1}/{2} ({3})", this.EncoderId, this.StreamId, this.MediaType, this.MulticastEndPoint);
        }
    }
}
