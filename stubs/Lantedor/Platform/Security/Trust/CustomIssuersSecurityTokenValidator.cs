// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): resolves tokens: readable,
// still valid, of an accepted audience, from an issuer trusted for that audience (or by the trust manager when the
// audience lists none), and proved by the bearer when the token requires it.
using System;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Platform.Security.Claims;

namespace Lantedor.Platform.Security.Trust
{
    public sealed class CustomIssuersSecurityTokenValidator : ISecurityTokenValidator
    {
        private readonly ITrustedCertificatesManager m_trustManager;
        private readonly SecurityTokenHandlerConfigBuilder m_configuration;

        public CustomIssuersSecurityTokenValidator(ITrustedCertificatesManager trustManager, SecurityTokenHandlerConfigBuilder configuration, string friendlyName)
        {
            m_trustManager = trustManager;
            m_configuration = configuration;
            FriendlyName = friendlyName;
        }

        public string FriendlyName { get; }

        public Task InitializeAsync()
        {
            return Task.FromResult(true);
        }

        public SecurityTokenValidationResult ResolveIdentity(string token, Func<string, bool> proofCheck)
        {
            SecurityToken securityToken;
            try
            {
                securityToken = SecurityToken.Parse(token);
            }
            catch (FormatException ex)
            {
                return SecurityTokenValidationResult.Failed(ex.Message);
            }

            if (securityToken.ValidTo <= DateTime.UtcNow)
            {
                return SecurityTokenValidationResult.Failed("The security token expired at " + securityToken.ValidTo.ToString("o"));
            }

            var trustedIssuers = m_configuration.FindTrustedIssuers(securityToken);
            if (trustedIssuers == null)
            {
                return SecurityTokenValidationResult.Failed("No handler accepts the audiences " + string.Join("; ", securityToken.GetAudiences()));
            }

            bool isTrusted = trustedIssuers.Count > 0
                ? trustedIssuers.Any(i => string.Equals(i, securityToken.Issuer, StringComparison.OrdinalIgnoreCase))
                : m_trustManager != null && m_trustManager.IsTrusted(securityToken.Issuer);
            if (!isTrusted)
            {
                return SecurityTokenValidationResult.Failed("The issuer " + securityToken.Issuer + " is not trusted");
            }

            if (securityToken.RequiredProof != null && (proofCheck == null || !proofCheck(securityToken.RequiredProof)))
            {
                return SecurityTokenValidationResult.Failed("The bearer did not prove holding the certificate " + securityToken.RequiredProof);
            }

            return SecurityTokenValidationResult.Succeeded(securityToken);
        }

        public void Dispose()
        {
        }
    }
}
