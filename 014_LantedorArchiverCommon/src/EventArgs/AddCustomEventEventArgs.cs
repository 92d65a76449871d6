using System;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.Common.EventArgs
{
	/// <summary>
	/// ADD_CUSTOM_EVENT event fire by Agent when it receive an add-custom-event message from ArchiverSupervisor.
	/// </summary>
	[DataContract]
    public class AddCustomEventEventArgs : System.EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="agentId">The agent that receives the custom event</param>
        /// <param name="eventDescription">The description of the custom event received</param>
        public AddCustomEventEventArgs(Guid agentId, string eventDescription)
        {
            AgentId = agentId;
            Description = eventDescription;
        }

        /// <summary>
        /// AgentId of the agent which received the add-custom-event request
        /// </summary>
        [DataMember]
        public Guid AgentId { get; set; }

        /// <summary>
        /// Description of the custom event
        /// </summary>
        [DataMember]
        public string Description { get; set; }
    }
}
