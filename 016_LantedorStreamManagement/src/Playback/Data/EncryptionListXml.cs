using Lantedor.Sentinel.Common.XmlBusinessObjects;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// List of certificates to manage encrypted stream encoder
    /// </summary>
    [Serializable]
    [XmlRoot("EncryptionListXml")]
    public sealed class EncryptionListXml : XmlBusinessObjectBase
    {
        /// <summary>
        /// Gets or sets certificates
        /// </summary>
        [XmlArray("Certificates"), XmlArrayItem("Certificate", typeof(XmlCertificate))]
        public List<XmlCertificate> Certificates
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptionListXml"/> class.
        /// </summary>
        public EncryptionListXml()
            : base(typeof(EncryptionListXml))
        {
        }

        /// <summary>
        /// Deserialize a xml string to a EncryptionListXml
        /// </summary>
        /// <param name="xml">String to deserialize</param>
        /// <returns>Returns a EncryptionListXml</returns>
        public static EncryptionListXml Deserialize(string xml)
        {
            return XmlBusinessObjectBase.Deserialize(xml, typeof(EncryptionListXml), true) as EncryptionListXml;
        }

        ///<inheritdoc/>
        public override string Serialize()
        {
            return XmlBusinessObjectBase.Serialize(this, typeof(EncryptionListXml), true);
        }

        ///<inheritdoc/>
        public override string ToString()
        {
            return Serialize();
        }
    }
}
