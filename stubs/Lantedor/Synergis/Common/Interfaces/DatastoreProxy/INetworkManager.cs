// Stand-in for the directory client (the framework assembly is not here; the directory server is not rebuilt): the
// network settings the directory gives: the media router's certificate and whether streams may use RTSPS.
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface INetworkManager
    {
        /// <summary>
        /// Null while logged off.
        /// </summary>
        X509Certificate2 MediaRouterServerCertificate { get; }

        bool SupportsRtsps { get; }
    }
}
