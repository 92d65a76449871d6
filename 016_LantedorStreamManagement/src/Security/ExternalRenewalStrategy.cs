using System;
using System.Threading.Tasks;
using Lantedor.Threading.Tasks;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// Provides a way to import the security token used for authentication.
    /// </summary>
    public class ExternalRenewalStrategy : ITokenRenewalStrategyFactory, ITokenRenewalStrategy
    {
        /// <summary>
        /// Dispose the strategy.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Gives the <see cref="ITokenRenewalStrategy"/> that holds the imported token: this one.
        /// </summary>
        /// <returns></returns>
        public ITokenRenewalStrategy Create()
        {
            return this;
        }

        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <returns></returns>
        public Task<SecurityTokenResult> AcquireTokenAsync()
        {
            lock (this)
            {
                return Task.FromResult(string.IsNullOrEmpty(Token) ? null : new SecurityTokenResult(Token, DateTime.UtcNow));
            }
        }

        /// <summary>
        /// Gets the imported token; the given token is not used.
        /// </summary>
        /// <param name="token">A token to clone.</param>
        /// <returns></returns>
        public Task<SecurityTokenResult> AcquireTokenAsync(string token)
        {
            lock (this)
            {
                return Task.FromResult(string.IsNullOrEmpty(Token) ? null : new SecurityTokenResult(Token, DateTime.UtcNow));
            }
        }

        /// <summary>
        /// Clears the token.
        /// </summary>
        /// <returns></returns>
        public Task ResetAsync()
        {
            return TaskEx.CompletedTask;
        }

        /// <summary>
        /// Sets the token.
        /// </summary>
        /// <param name="token"></param>
        public void SetToken(string token)
        {
            lock (this)
            {
                Token = token;
            }
        }
        /// <summary>
        /// Gets the imported token, or null when none was set.
        /// </summary>
        public string Token { get; private set; }

        /// <summary>
        /// Token Renewal strategy expectes this
        /// </summary>
        public TimeSpan RenewalThreshold { get; set; }
    }
}
