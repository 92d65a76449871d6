/*
 * Serializable request to set or clear mastership of one entity, sent as a DataContract.
 */
using System;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.Common
{
    [DataContract]
    public class MastershipChangeRequest
    {
        [DataMember]
        public Guid EntityId { get; set; }
        [DataMember]
        public bool Master { get; set; }

        public MastershipChangeRequest(Guid entityId, bool master)
        {
            EntityId = entityId;
            Master = master;
        }
    }
}
