using System;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Threading.Tasks;
using Lantedor.VideoSurveillance.DataModel.Claims;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// A base implementation of an Endpoint Renewal Strategy using the directory (either at Design time or via Service Host).
    /// </summary>
    public abstract class DirectoryTokenRenewalStrategy : ITokenRenewalStrategyFactory, ITokenRenewalStrategy
    {
        /// <summary>
        /// The entity whose binding endpoint we want.
        /// </summary>
        protected Guid Entity { get; }

        /// <summary>
        /// The proxy that will actually get the stuff
        /// </summary>
        protected readonly IDatastoreProxy m_proxy;

        /// <summary>
        /// The current token
        /// </summary>
        protected SecurityTokenResult m_token;

        /// <summary>
        /// The period of time until expiration so that we might get a new token
        /// </summary>
        public TimeSpan RenewalThreshold { get; set; }

        /// <summary>
        /// The token
        /// </summary>
        public string Token => m_token?.TokenString;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="proxy">The datastore proxy from which to get the tokens.</param>
        /// <param name="entity">The guid of the target entity.</param>
        protected DirectoryTokenRenewalStrategy(IDatastoreProxy proxy, Guid entity)
        {
            Guard.ArgumentNotNull(proxy, nameof(proxy));
            m_proxy = proxy;
            Entity = entity;
        }

        /// <summary>
        /// Generate the descriptor for the token.
        /// <param name="entity">The guid of the target entity.</param>
        /// </summary>
        protected abstract IAccessTokenDescriptor GenerateTokenDescriptor(Guid entity);

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        { }

        /// <summary>
        /// Renews the token.
        /// </summary>
        /// <returns></returns>
        public virtual async Task<SecurityTokenResult> AcquireTokenAsync()
        {
            if (CheckNullToken() || CheckExpiredToken() || CheckExpiringToken())
            {
                var descriptor = GenerateTokenDescriptor(Entity);

                Guard.NotNull(descriptor, nameof(descriptor));

                if (descriptor is IGlobalAccessTokenDescriptor tokenDescriptor)
                {
                    var result = await m_proxy.SecurityTokenManager.GetAccessTokenAsync(tokenDescriptor);

                    m_token = new SecurityTokenResult(result.TokenAsString, result.ValidityEnd);
                }
                else
                {
                    var result = await m_proxy.SecurityTokenManager.GetAccessTokensAsync((IAccessTokenDescriptor<Guid>)descriptor, new[] { Entity });

                    if (result != null)
                    {
                        m_token = result.Results
                            .Where(tok => (Guid)tok.CorrespondingInput == Entity)
                            .Select(tok => tok.Success
                                ? new SecurityTokenResult(tok.TokenAsString, tok.ValidityEnd)
                                : new SecurityTokenResult(tok.ErrorDescription))
                            .FirstOrDefault();
                    }
                }
            }

            return m_token;
        }

        /// <summary>
        /// Making a token from a token does not work in this case.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public Task<SecurityTokenResult> AcquireTokenAsync(string token)
        {
            return Task.FromResult<SecurityTokenResult>(null);
        }

        /// <summary>
        /// Clears the token.
        /// </summary>
        /// <returns></returns>
        public Task ResetAsync()
        {
            m_token = null;
            return TaskEx.CompletedTask;
        }

        /// <summary>
        /// Checks for token past expiry.
        /// </summary>
        /// <returns>Whether the token has expired [true] or not [false]. </returns>
        protected bool CheckExpiredToken()
        {
            if (m_token.ValidUntil > DateTime.UtcNow)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Checks for token soon to expire.
        /// </summary>
        /// <returns>Whether the token is within the threashold of expiration [true] or not [false]. </returns>
        protected bool CheckExpiringToken()
        {
            if ((m_token.ValidUntil - DateTime.UtcNow) >= RenewalThreshold)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks for null token.
        /// </summary>
        /// <returns>Whether the token we have at hand is null [true] or valid [false].</returns>
        protected bool CheckNullToken()
        {
            if (m_token != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Create the token renewal strategy instance
        /// </summary>
        public abstract ITokenRenewalStrategy Create();
    }

    /// <summary>
    /// An implementation of an Endpoint Renewal Strategy using the directory (either at Design time or via Service Host).
    /// </summary>
    public class DirectoryAnnounceTokenRenewalStrategy : DirectoryTokenRenewalStrategy
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="proxy"></param>
        /// <param name="agentGuid"></param>
        public DirectoryAnnounceTokenRenewalStrategy(IDatastoreProxy proxy, Guid agentGuid)
            : base(proxy, agentGuid)
        {
        }

        /// <summary>
        /// Create the renewal strategy
        /// </summary>
        public override ITokenRenewalStrategy Create()
        {
            return new DirectoryAnnounceTokenRenewalStrategy(m_proxy, Entity);
        }

        /// <summary>
        /// Generate token descriptor
        /// </summary>
        /// <param name="entity"></param>
        protected override IAccessTokenDescriptor GenerateTokenDescriptor(Guid entity)
        {
            return new MediaAnnounceTokenDescriptor(Entity);
        }
    }

    /// <summary>
    /// An implementation of an Endpoint Renewal Strategy using the directory (either at Design time or via Service Host).
    /// </summary>
    public class DirectoryMediaAccessTokenRenewalStrategy : DirectoryTokenRenewalStrategy
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="proxy"></param>
        /// <param name="agentGuid"></param>
        public DirectoryMediaAccessTokenRenewalStrategy(IDatastoreProxy proxy, Guid agentGuid)
            : base(proxy, agentGuid)
        { }

        public override ITokenRenewalStrategy Create()
        {
            return new DirectoryMediaAccessTokenRenewalStrategy(m_proxy, Entity);
        }

        protected override IAccessTokenDescriptor GenerateTokenDescriptor(Guid entity)
        {
            return MediaAccessTokenDescriptor.Instance;
        }
    }

    /// <summary>
    /// An implementation of an Endpoint Renewal Strategy using the directory (either at Design time or via Service Host).
    /// </summary>
    public class ServiceMediaAccessTokenRenewalStrategy : DirectoryTokenRenewalStrategy
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="proxy"></param>
        /// <param name="agentGuid"></param>
        public ServiceMediaAccessTokenRenewalStrategy(IDatastoreProxy proxy, Guid agentGuid)
            : base(proxy, agentGuid)
        {
        }

        /// <summary>
        /// Create the renewal strategy
        /// </summary>
        public override ITokenRenewalStrategy Create()
        {
            return new ServiceMediaAccessTokenRenewalStrategy(m_proxy, Entity);
        }

        protected override IAccessTokenDescriptor GenerateTokenDescriptor(Guid entity)
        {
            return new ServiceMediaAccessTokenDescriptor(m_proxy.CurrentServiceDomain?.ServerGuid ?? entity);
        }
    }

    /// <summary>
    /// An implementation of an Endpoint Renewal Strategy using the directory (either at Design time or via Service Host).
    /// </summary>
    public class DirectoryFusionStreamAccessTokenRenewalStrategy : DirectoryTokenRenewalStrategy
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="proxy"></param>
        /// <param name="fusionStreamId"></param>
        public DirectoryFusionStreamAccessTokenRenewalStrategy(IDatastoreProxy proxy, Guid fusionStreamId)
            : base(proxy, fusionStreamId)
        {
        }

        /// <summary>
        /// Create the renewal strategy
        /// </summary>
        public override ITokenRenewalStrategy Create()
        {
            return new DirectoryFusionStreamAccessTokenRenewalStrategy(m_proxy, Entity);
        }

        protected override IAccessTokenDescriptor GenerateTokenDescriptor(Guid entity)
        {
            return new FusionStreamAccessTokenDescriptor(m_proxy.CurrentServiceDomain?.ServerGuid ?? entity, entity);
        }
    }

    /// <summary>
    /// An implementation of an Endpoint Renewal Strategy using the directory (either at Design time or via Service Host).
    /// </summary>
    public class DirectoryPtzStreamAccessTokenRenewalStrategy : DirectoryTokenRenewalStrategy
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="proxy"></param>
        /// <param name="ptzAgentId"></param>
        public DirectoryPtzStreamAccessTokenRenewalStrategy(IDatastoreProxy proxy, Guid ptzAgentId)
            : base(proxy, ptzAgentId)
        {
        }

        /// <summary>
        /// Create the renewal strategy
        /// </summary>
        public override ITokenRenewalStrategy Create()
        {
            return new DirectoryPtzStreamAccessTokenRenewalStrategy(m_proxy, Entity);
        }

        /// <summary>
        /// Generate token descriptor.
        /// </summary>
        /// <param name="entity"></param>
        protected override IAccessTokenDescriptor GenerateTokenDescriptor(Guid entity)
        {
            return new PtzStreamAccessTokenDescriptor();
        }
    }
}
