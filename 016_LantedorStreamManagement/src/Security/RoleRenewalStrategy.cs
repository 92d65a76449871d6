using System;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// A strategy that uses the connection to a Role to request a token from the Directory
    /// Such a token is necessary when the resource is up on another machine
    /// </summary>
    public class RoleRenewalStrategy : ITokenRenewalStrategyFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RoleRenewalStrategy"/> class.
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="entity">The entity to generate the token for (if requesting from the Server).</param>
        public RoleRenewalStrategy(Guid entity, SecurityTokenRequester requester)
        {
            Entity = entity;
            Requester = requester;
        }

        /// <summary>
        /// Gets the entity.
        /// </summary>
        /// <value>The entity.</value>
        public Guid Entity { get; }

        /// <summary>
        /// Gets the requester.
        /// </summary>
        /// <value>The requester.</value>
        public SecurityTokenRequester Requester { get; }

        #region ITokenRenewalStrategyFactory Members

        /// <summary>
        /// Creates a new instance of the <see cref="ITokenRenewalStrategy"/>.
        /// </summary>
        /// <returns></returns>
        public ITokenRenewalStrategy Create()
        {
            return new RoleRenewalStrategyInstance(Entity, Requester);
        }

        #endregion
    }
}
