// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): a server and its certificate, trusted to issue tokens.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.Platform.Security.Trust
{
    public sealed class TrustedServer
    {
        public TrustedServer(Guid serverId, X509Certificate2 certificate)
        {
            ServerId = serverId;
            Certificate = certificate;
        }

        public Guid ServerId { get; }

        public X509Certificate2 Certificate { get; }
    }
}
