/*
 * Search criteria for recorded sequences within a time window, written to XML under
 * SequenceSearchCriteria2.
 */
using System;
using System.Xml.Serialization;

namespace Lantedor.StreamManagement.Playback.Data
{
    [XmlRoot("SequenceSearchCriteria2")]
    public class SequenceSearchCriteria : DateTimeSearchCriteria
    {
        public SequenceSearchCriteria(Guid sourceColl, StreamSourceFilter filter = null) : base(sourceColl, filter)
        {
        }

        /// <summary>
        /// Needed for XML serialization.
        /// </summary>
        internal SequenceSearchCriteria() : this(Guid.Empty)
        {
        }
    }
}
