using System;
using System.Threading.Tasks;
using Lantedor.Threading.Tasks;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// Provides a way to import the security token used for authentication.
    /// </summary>
    public class NoStrategy : ITokenRenewalStrategyFactory, ITokenRenewalStrategy
    {
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ITokenRenewalStrategy"/>.
        /// </summary>
        /// <returns></returns>
        public ITokenRenewalStrategy Create()
        {
            return new NoStrategy();
        }

        /// <summary>
        /// No-op.
        /// </summary>
        /// <returns></returns>
        public Task<SecurityTokenResult> AcquireTokenAsync()
        {
            return Task.FromResult(new SecurityTokenResult(string.Empty, DateTime.MaxValue));
        }

        /// <summary>
        /// No-op.
        /// </summary>
        /// <returns></returns>
        public Task<SecurityTokenResult> AcquireTokenAsync(string token)
        {
            return Task.FromResult(new SecurityTokenResult(string.Empty, DateTime.MaxValue));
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
        /// Returns null.
        /// </summary>
        public string Token => null;

        /// <summary>
        /// Token Renewal strategy expectes this
        /// </summary>
        public TimeSpan RenewalThreshold { get; set; }
    }
}
