// Stand-in for the licensing contract (the framework assembly is not here): an SDK certificate that a licence grants,
// letting an outside application connect a number of times.
using System;

namespace Lantedor.Synergis.Common.Interfaces.SDKCertificate
{
    [Serializable]
    public class SDKCertificateInfo
    {
        public Guid ApplicationId { get; set; }

        public string ApplicationName { get; set; }

        /// <summary>
        /// How many connections the certificate allows.
        /// </summary>
        public int ConnectionCount { get; set; }
    }
}
