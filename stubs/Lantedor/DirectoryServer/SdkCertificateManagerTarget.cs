// Stand-in for the directory client (the directory server is not rebuilt here): the SDK certificates of plug-ins. The
// certificate of a plug-in is the file <its assembly>.cert beside it, which holds the id of its application; the
// system's licence must list that id (the system configuration's Certificates) and the user be logged on.
using System;
using System.Collections.Generic;
using System.IO;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.DirectoryServer
{
    public sealed class SdkCertificateManagerTarget
    {
        readonly DirectoryClient m_client;
        readonly HashSet<Type> m_registered = new HashSet<Type>();

        public SdkCertificateManagerTarget(DirectoryClient client)
        {
            m_client = client;
        }

        public SdkCertificateRegistrationError RegisterCertificate(Type pluginType)
        {
            string path = pluginType.Assembly.Location + ".cert";
            if (!File.Exists(path))
            {
                return SdkCertificateRegistrationError.NoCertificate;
            }
            if (!Guid.TryParse(File.ReadAllText(path).Trim(), out Guid application))
            {
                return SdkCertificateRegistrationError.InvalidCertificate;
            }
            var configuration = m_client.Proxy.EntityManager.SystemConfiguration;
            if (!m_client.IsLoggedOn || configuration == null || configuration.Certificates == null || !configuration.Certificates.Contains(application))
            {
                return SdkCertificateRegistrationError.CertificateNotLicensed;
            }
            m_registered.Add(pluginType);
            return SdkCertificateRegistrationError.Ok;
        }

        public void UnRegisterCertificate(Type pluginType)
        {
            m_registered.Remove(pluginType);
        }
    }
}
