// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): proof-of-possession checks.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.Platform.Security.Utilities
{
    public static class SecurityTokenValidator
    {
        /// <summary>
        /// True when the certificate is the one the proof names (by thumbprint).
        /// </summary>
        public static bool IsMatch(X509Certificate2 certificate, string requiredProof)
        {
            return certificate != null && string.Equals(certificate.Thumbprint, requiredProof, StringComparison.OrdinalIgnoreCase);
        }
    }
}
