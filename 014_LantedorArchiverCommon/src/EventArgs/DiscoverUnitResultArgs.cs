using System;
using System.Runtime.Serialization;
using Lantedor.Archiver.Common.Enums;

namespace Lantedor.Archiver.Common.EventArgs
{
    [DataContract]
    public class DiscoverUnitResultArgs : System.EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DiscoverUnitResultArgs(Guid agentId, DiscoverUnitErrorCode discoverUnitErrorCode, Guid destinationGuid, Guid unitGuid, int extension, string ipAddress, int port, string unitDriver)
        {
            SourceAgent = agentId;
            DiscoverUnitErrorCode = discoverUnitErrorCode;
            DestinationGuid = destinationGuid;
            UnitGuid = unitGuid;
            Extension = extension;
            IPAddress = ipAddress;
            Port = port;
            UnitDriver = unitDriver;
        }

        [DataMember]
        public DiscoverUnitErrorCode DiscoverUnitErrorCode { get; set; }

        /// <summary>
        /// Destination Guid.
        /// </summary>
        [DataMember]
        public Guid DestinationGuid { get; set; }

        /// <summary>
        /// Unit Guid.
        /// </summary>
        [DataMember]
        public Guid UnitGuid { get; set; }

        /// <summary>
        /// Extension for Lost/Found.
        /// </summary>
        [DataMember]
        public int Extension { get; set; }

        /// <summary>
        /// IP Address.
        /// </summary>
        [DataMember]
        public string IPAddress { get; set; }

        /// <summary>
        /// Port.
        /// </summary>
        [DataMember]
        public int Port { get; set; }

        /// <summary>
        /// Unit Driver.
        /// </summary>
        [DataMember]
        public string UnitDriver { get; set; }

        /// <summary>
        /// AgentId of the host agent creating the result argument.
        /// </summary>
        [DataMember]
        public Guid SourceAgent { get; set; }

        /// <summary>
        /// Output a string describing this arg.
        /// </summary>
        /// <returns>Description</returns>
        public override string ToString()
        {
            return string.Format(
                "DiscoverUnit result: {0} at {1}:{2} for unit {{{3}}} extension {4} (Driver: {5}, Unit: {6}) ",
                DiscoverUnitErrorCode, IPAddress, Port, DestinationGuid, Extension, UnitDriver, UnitGuid);
        }
    }
}
