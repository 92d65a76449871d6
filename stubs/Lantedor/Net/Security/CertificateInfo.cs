// Stand-in for the framework's TLS helpers (the framework assembly is not here): a server's certificate and what its
// validation found wrong with it.
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.Net.Security
{
    public sealed class CertificateInfo
    {
        /// <summary>
        /// The certificate, or null when the server gave none that could be read.
        /// </summary>
        public X509Certificate2 Certificate { get; set; }

        public bool Revoked { get; set; }

        public bool Expired { get; set; }

        public bool UntrustedRoot { get; set; }

        public bool DnsMismatch { get; set; }

        /// <summary>
        /// Whether the validation found anything wrong.
        /// </summary>
        public bool HasErrors => Revoked || Expired || UntrustedRoot || DnsMismatch;
    }
}
