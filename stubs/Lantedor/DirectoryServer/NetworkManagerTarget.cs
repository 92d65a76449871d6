// Stand-in for the directory client (the directory server is not rebuilt here): answers the network settings of the
// proxy from the directory's data file: <directory mediaRouterCertificate="base64 of the certificate" supportsRtsps="true">.
// The certificate is given only while logged on.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.DirectoryServer
{
    public sealed class NetworkManagerTarget
    {
        readonly DirectoryClient m_client;

        public NetworkManagerTarget(DirectoryClient client)
        {
            m_client = client;
        }

        public X509Certificate2 MediaRouterServerCertificate
        {
            get
            {
                string certificate = (string)m_client.Directory.Document.Root.Attribute("mediaRouterCertificate");
                return m_client.IsLoggedOn && !string.IsNullOrEmpty(certificate) ? new X509Certificate2(Convert.FromBase64String(certificate)) : null;
            }
        }

        public bool SupportsRtsps => string.Equals((string)m_client.Directory.Document.Root.Attribute("supportsRtsps"), "true", StringComparison.OrdinalIgnoreCase);
    }
}
