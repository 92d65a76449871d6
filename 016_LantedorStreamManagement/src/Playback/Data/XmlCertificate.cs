using System;
using System.Xml.Serialization;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// Xml Certificate
    /// </summary>
    [Serializable]
    [XmlRoot("XmlCertificate")]
    public sealed class XmlCertificate
    {
        /// <summary>
        /// Gets or sets certificate guid
        /// </summary>
        [XmlElement("CertificateGuid")]
        public Guid CertificateGuid
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets certificate thumbrint
        /// </summary>
        [XmlElement("CertificateThumbprint")]
        public string CertificateThumbprint
        {
            get;
            set;
        }

        ///<inheritdoc/>
        public override string ToString()
        {
            return "Certificate Guid:" + CertificateGuid + " Thumbprint:" + CertificateThumbprint;
        }
    }
}
