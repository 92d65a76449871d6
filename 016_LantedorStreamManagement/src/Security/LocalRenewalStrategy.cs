using System;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// Represents the aging criteria for a granular access token.
    /// </summary>
    public class LocalRenewalStrategy : ITokenRenewalStrategyFactory
    {
        /// <summary>
        /// Gets GUID of the entity the token must be granted access to.
        /// </summary>
        public Guid Entity { get; }

        /// <summary>
        /// The action identifier of the granular access token (must not be modified when renewing the token).
        /// </summary>
        public Guid AgentId { get; }

        /// <summary>
        /// X509 Security certificate to use for the token.
        /// </summary>
        public X509Certificate2 ServerCertificate { get; }

        /// <summary>
        /// Initializes a <see cref="LocalRenewalStrategy"/> that will be applied to granular access tokens
        /// granting access to a specific entity and action.
        /// <param name="agentId">The action identifier of the granular access token (must not be modified when renewing the token).</param>
        /// <param name="entity">Guid of the entity the token must be granted access to.</param>
        /// <param name="serverCertificate">X509 Security certificate to use for the token.</param>
        /// </summary>
        public LocalRenewalStrategy(Guid entity, Guid agentId, X509Certificate2 serverCertificate)
        {
            Entity = entity;
            AgentId = agentId;
            ServerCertificate = serverCertificate;
        }

        /// <summary>
        /// Creates an instance of ITokenRenewalStrategy in accordance with the specified
        /// aging criteria.
        /// </summary>
        /// <returns>New instance of ITokenRenewalStrategy object.</returns>
        public ITokenRenewalStrategy Create()
        {
            return new LocalRenewalStrategyInstance(Entity, AgentId, ServerCertificate);
        }
    }
}
