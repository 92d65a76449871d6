// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): resolves tokens into identities.
using System;
using System.Threading.Tasks;

namespace Lantedor.Platform.Security.Claims
{
    public interface ISecurityTokenValidator : IDisposable
    {
        Task InitializeAsync();

        /// <summary>
        /// Checks the token; <paramref name="proofCheck"/> is asked whether the bearer holds the certificate (by
        /// thumbprint) that the token requires.
        /// </summary>
        SecurityTokenValidationResult ResolveIdentity(string token, Func<string, bool> proofCheck);
    }
}
