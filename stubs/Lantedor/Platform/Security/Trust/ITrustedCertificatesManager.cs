// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): decides which token issuers are trusted.
namespace Lantedor.Platform.Security.Trust
{
    public interface ITrustedCertificatesManager
    {
        /// <summary>
        /// True when tokens of this issuer (a name or a certificate thumbprint) are trusted.
        /// </summary>
        bool IsTrusted(string issuer);
    }
}
