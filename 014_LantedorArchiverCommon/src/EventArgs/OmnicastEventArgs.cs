/*
 * Carries a general system event: the agent and entity it concerns, its time and its type, plus
 * free notes, a number and XML text. All members are public read/write DataContract members.
 */
using System;
using System.Runtime.Serialization;
using Lantedor.Archiver.Common.Enums;

namespace Lantedor.Archiver.Common.EventArgs
{
    [DataContract(IsReference = false)]
    public class OmnicastEventArgs : System.EventArgs
    {
        [DataMember]
        public Guid AgentId { get; set; }
        [DataMember]
        public Guid EntityId { get; set; }
        [DataMember]
        public DateTime EventTime { get; set; }
        [DataMember]
        public OmnicastEvent EventType { get; set; }
        [DataMember]
        public string Notes { get; set; }
        [DataMember]
        public int Value { get; set; }
        [DataMember]
        public string XmlData { get; set; }
    }
}
