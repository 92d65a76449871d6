using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.Common.EventArgs
{
	/// <summary>
	/// Event args for the ENTITY_LOST.
	/// </summary>
	[DataContract]
	public class EntityLostEventArgs : System.EventArgs
	{
        /// <summary>
        /// AgentId of the agent which one of his entities is lost
        /// </summary>
        [DataMember]
        public Guid AgentId { get; set; }

        /// <summary>
        /// List of entities GUIDs that are lost.
        /// </summary>
        [DataMember]
        public List<Guid> EntitiesId { get; set; }
    }
}
