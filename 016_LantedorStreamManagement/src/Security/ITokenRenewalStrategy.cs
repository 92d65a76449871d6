namespace Lantedor.StreamManagement.Security
{

    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines the interface for an exchange object that will perform authentication in exchange for a valid token.
    /// The object can encapsulate how the authentication works (active directory, kerberos, negotiate, etc.)
    /// </summary>
    public interface ITokenRenewalStrategy : IDisposable
    {
        /// <summary>
        /// Gets a new valid authentication token and the time it expires in UTC.
        /// The first token retrieved after a <see cref="ResetAsync"/> will always be a new 
        /// token where 'validTo' is guaranteed to be later than the moment the function is called.
        /// This will force a new connection to the service to retrieve a token that will not be older 
        /// than two minutes ago. Subsequent calls to the function might use the cache if the 
        /// condition is met (if not, they might also try to connect the service). It's also
        /// possible but to encounter concurrent calls to AcquireTokenAsync() where some will connect
        /// to the service (by wait) and other might use the cache (unspecified in regards to 
        /// service connection or other) of access the returning results to the service call. 
        /// Condition would have been met for all of those concurrent calls.
        /// </summary>
        /// <returns>A task that wraps the return of token and its validity related information.</returns>
        Task<SecurityTokenResult> AcquireTokenAsync();

        /// <summary>
        /// Slides a given token to the next life period.
        /// </summary>
        /// <param name="token"></param>
        /// <returns>A new token, and the end date for its validity.</returns>
        Task<SecurityTokenResult> AcquireTokenAsync(string token);

        /// <summary>
        /// <para>Specifies the amount of time before a security needs to be renewed.</para>
        /// <para>This is an absolute timespan, so it's not relative to the time
        /// at which the token was acquired.</para>
        /// </summary>
        TimeSpan RenewalThreshold { get; set; }

        /// <summary>
        /// Resets the token and its expiration date. Cause a new token to be acquired by <see cref="AcquireTokenAsync"/>.
        /// </summary>
        Task ResetAsync();

        /// <summary>
        /// Gets the current token.
        /// </summary>
        string Token { get; }
    }
}
