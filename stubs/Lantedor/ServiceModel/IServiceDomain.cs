// Stand-in for the service-model host API (not available here): the service domain the code runs in: the server it runs
// on and that server's certificate.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.ServiceModel
{
    public interface IServiceDomain
    {
        Guid ServerGuid { get; }

        X509Certificate2 ServerCertificate { get; }
    }
}
