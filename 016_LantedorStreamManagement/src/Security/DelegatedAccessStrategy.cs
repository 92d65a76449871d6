/*
 * Caches a security token from a caller-supplied async delegate and calls that delegate again only
 * when the cached token is missing, past ValidUntil, or within RenewalThreshold of it. The class
 * is its own factory: Create returns a fresh instance that shares the delegate but starts with no
 * cached token, so each created strategy fetches and caches on its own. ResetAsync clears the
 * cache, which makes the next AcquireTokenAsync call the delegate.
 */
using System;
using System.Threading.Tasks;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// Provides a strategy that lets the renewal occur elsewhere
    /// </summary>
    internal class DelegatedAccessStrategy : ITokenRenewalStrategyFactory, ITokenRenewalStrategy
    {
        private readonly Func<Task<SecurityTokenResult>> m_delegatedStrategy;
        private SecurityTokenResult m_token;

        public DelegatedAccessStrategy(Func<Task<SecurityTokenResult>> delegatedStrategy)
        {
            Guard.ArgumentNotNull(delegatedStrategy, "delegatedStrategy");
            m_delegatedStrategy = delegatedStrategy;
        }

        /// <summary>
        /// Create the instance from the factory
        /// </summary>
        /// <returns></returns>
        public ITokenRenewalStrategy Create()
        {
            return new DelegatedAccessStrategy(m_delegatedStrategy);
        }

        /// <summary>
        /// Acquires a token from the the indicated strategy.
        /// </summary>
        /// <returns></returns>
        public async Task<SecurityTokenResult> AcquireTokenAsync()
        {
            // The checks short-circuit left to right. For example, with a RenewalThreshold of 5
            // minutes, a token valid for 3 more minutes fails CheckExpiringToken (3 < 5) and is
            // renewed.
            if (CheckNullToken() || CheckExpiredToken() || CheckExpiringToken())
            {
                // Whatever the delegate returns is stored, including null, and a null makes the
                // next call invoke the delegate again.
                m_token = await m_delegatedStrategy();
            }

            return m_token;
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        /// <returns></returns>
        public Task<SecurityTokenResult> AcquireTokenAsync(string token)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the token.
        /// </summary>
        /// <returns></returns>
        public Task ResetAsync()
        {
            m_token = null;
            return Threading.Tasks.TaskEx.CompletedTask;
        }

        private bool CheckExpiredToken()
        {
            // When m_token is null the lifted comparison is false, so this also reports the token
            // as expired.
            if (m_token?.ValidUntil > DateTime.UtcNow)
            {
                return false;
            }

            return true;
        }

        private bool CheckExpiringToken()
        {
            if (m_token?.ValidUntil - DateTime.UtcNow >= RenewalThreshold)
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

        public void Dispose()
        {
        }

        public TimeSpan RenewalThreshold { get; set; }
        public string Token => m_token?.TokenString;
    }
}
