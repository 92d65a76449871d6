// Stand-in for the directory client (the framework assembly is not here): the certificates the directory keeps for its
// servers, found by thumbprint.
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface IWFCertificate
    {
        /// <summary>
        /// The certificate with this thumbprint, with its private key when asked and allowed; null when unknown.
        /// </summary>
        X509Certificate2 GetCertificate(string thumbprint, bool includePrivateKey);
    }
}
