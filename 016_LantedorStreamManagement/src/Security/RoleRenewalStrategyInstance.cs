/*
 * Holds one token for an entity, requested through the SecurityTokenRequester Begin/End pair. The
 * token is kept until it is missing, expired, or within RenewalThreshold of ValidUntil.
 * AcquireTokenAsync is the only path that fills the cache. ResetAsync empties it so the next call
 * requests again, and Dispose releases the per-instance logger once.
 */
using System;
using System.Threading.Tasks;
using Lantedor.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// A strategy that uses the connection to a Role to request a token from the Directory
    /// Such a token is necessary when the resource is up on another machine
    /// </summary>
    internal class RoleRenewalStrategyInstance : ITokenRenewalStrategy
    {
        private readonly ILogger Logger;
        private Guid m_entityId;
        private bool m_isDisposed = false;
        private SecurityTokenRequester m_requester;
        private SecurityTokenResult m_token;
        public TimeSpan RenewalThreshold { get; set; }

        public RoleRenewalStrategyInstance(Guid entity, SecurityTokenRequester requester)
        {
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            m_entityId = entity;
            m_requester = requester;
        }

        public void Dispose()
        {
            if (!m_isDisposed)
            {
                Logger.Dispose();
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Renews the token.
        /// </summary>
        /// <returns></returns>
        public async Task<SecurityTokenResult> AcquireTokenAsync()
        {
            // CheckNullToken must come first, because the two later checks read m_token.ValidUntil
            // without a null check and rely on the short-circuit to avoid a
            // NullReferenceException.
            if (CheckNullToken() || CheckExpiredToken() || CheckExpiringToken())
            {
                Logger.TraceInformation("Request new token for {0}", m_entityId.ToString("B"));
                // FromAsync turns the Begin/End pair into a task. The begin call passes null for
                // callback and state, and the result comes from EndSecurityTokenRequest.
                SecurityTokenResult result = await Task<SecurityTokenResult>.Factory.FromAsync(
                    m_requester.BeginSecurityTokenRequest(m_entityId, null, null),
                    m_requester.EndSecurityTokenRequest);

                // A null result leaves the previous token in place, so the old or empty cache is
                // returned and the next call tries again.
                if (result != null)
                {
                    Logger.TraceInformation("New token received for {0} validity={1}", m_entityId.ToString("B"), result.ValidUntil.ToLogTime());
                    m_token = result;
                }
            }
            return m_token;
        }

        public Task<SecurityTokenResult> AcquireTokenAsync(string newToken)
        {
            throw new NotImplementedException();
        }

        public Task ResetAsync()
        {
            m_token = null;
            return TaskEx.CompletedTask;
        }

        private bool CheckExpiredToken()
        {
            if (m_token.ValidUntil > DateTime.UtcNow)
            {
                return false;
            }
            return true;
        }
        private bool CheckExpiringToken()
        {
            // With the default RenewalThreshold of zero, this renews only once ValidUntil has
            // passed, which is in effect the same as CheckExpiredToken.
            if ((m_token.ValidUntil - DateTime.UtcNow) >= RenewalThreshold)
            {
                return false;
            }
            return true;
        }
        private bool CheckNullToken()
        {
            if (m_token != null)
            {
                return false;
            }
            return true;
        }

        public string Token => m_token?.TokenString;
    }
}
