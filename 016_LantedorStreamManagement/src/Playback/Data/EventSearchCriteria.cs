/*
 * Search criteria for archive events of some types within a time window, written to XML under
 * EventSearchCriteria2.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Video.IO;

namespace Lantedor.StreamManagement.Playback.Data
{
    [XmlRoot("EventSearchCriteria2")]
    public class EventSearchCriteria : DateTimeSearchCriteria
    {
        /// <summary>
        /// The event types searched for; empty searches every type.
        /// </summary>
        public List<ArchiverEventType> Types { get; set; }

        public EventSearchCriteria(Guid sourceColl, StreamSourceFilter filter = null) : base(sourceColl, filter)
        {
            Types = new List<ArchiverEventType>();
        }

        /// <summary>
        /// Needed for XML serialization.
        /// </summary>
        internal EventSearchCriteria() : this(Guid.Empty)
        {
        }
    }
}
