/*
 * Serializable messages for asking for an access token and for returning the answer. A request
 * carries an agent id, an entity id and a Context guid that is generated fresh for each request. A
 * result holds either a token with its expiry or an error text. Every property has a private
 * setter, so values can only be set through the constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.Security
{
    [DataContract]
    public class SecurityTokenResult
    {
        [DataMember]
        public string TokenString
        {
            get;
            private set;
        }

        [DataMember]
        public DateTime ValidUntil
        {
            get;
            private set;
        }

        [DataMember]
        public string ErrorDescription
        {
            get;
            private set;
        }

        /// <summary>
        /// On success, ErrorDescription is left null.
        /// </summary>
        public SecurityTokenResult(string token, DateTime validUntil)
        {
            TokenString = token;
            ValidUntil = validUntil;
        }

        /// <summary>
        /// TokenString stays null, and ValidUntil keeps default(DateTime), which is
        /// DateTime.MinValue.
        /// </summary>
        public SecurityTokenResult(string error)
        {
            ErrorDescription = error;
        }
    }

    /// <summary>
    /// A message to request a new token to access an entity.
    /// </summary>
    [DataContract]
    public class SecurityTokenRequestEventArgs : EventArgs
    {
        [DataMember]
        public Guid AgentId
        {
            get;
            private set;
        }

        [DataMember]
        public Guid Context
        {
            get;
            private set;
        }

        [DataMember]
        public Guid Entity
        {
            get;
            private set;
        }

        public SecurityTokenRequestEventArgs(Guid agentId, Guid entity)
        {
            AgentId = agentId;
            Entity = entity;
            // Each constructor call generates a new guid, so two requests with the same agent and
            // entity still carry different Context values.
            Context = Guid.NewGuid();
        }
    }
}
