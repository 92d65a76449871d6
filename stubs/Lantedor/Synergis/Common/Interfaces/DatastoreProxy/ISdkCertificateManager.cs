// Stand-in for the directory client's SDK certificates (the framework assembly is not here): a plug-in task (a custom
// page) runs only while the system's licence holds the certificate of its application (see SdkCertificateManagerTarget).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface ISdkCertificateManager
    {
        /// <summary>
        /// Registers the certificate of the plug-in type for a connection; Ok when the licence allows it.
        /// </summary>
        SdkCertificateRegistrationError RegisterCertificate(Type pluginType);

        void UnRegisterCertificate(Type pluginType);
    }
}
