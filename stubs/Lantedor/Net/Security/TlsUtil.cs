// Stand-in for the framework's TLS helpers (the framework assembly is not here).
using System;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.Net.Security
{
    public static class TlsUtil
    {
        /// <summary>
        /// True when both certificates are given and have the same thumbprint and serial number.
        /// </summary>
        public static bool CertificateEquals(X509Certificate2 first, X509Certificate2 second)
        {
            return first != null && second != null
                && string.Equals(first.Thumbprint, second.Thumbprint, StringComparison.OrdinalIgnoreCase)
                && string.Equals(first.SerialNumber, second.SerialNumber, StringComparison.OrdinalIgnoreCase);
        }
    }
}
