// Stand-in for the framework's TLS helpers (the framework assembly is not here): how a client trusts a server's
// certificate.
namespace Lantedor.Net.Security
{
    public enum CertificateTrustPolicy
    {
        /// <summary>
        /// The certificate must pass the validation; the user decides on one that does not.
        /// </summary>
        AskUser
    }
}
