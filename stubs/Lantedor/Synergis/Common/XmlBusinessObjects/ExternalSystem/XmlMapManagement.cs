// Stand-in for the directory's map configuration records (the framework assembly is not here): the system's map
// management element, stored as XML in the system configuration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    [XmlRoot("MapManagement")]
    public class XmlMapManagement
    {
        public List<XmlMapProviderConfiguration> MapProviders { get; set; } = new List<XmlMapProviderConfiguration>();

        public Guid DefaultMapId { get; set; }

        public Guid DefaultRoleMapId { get; set; }

        /// <summary>
        /// The element read from its XML text; null for empty or unreadable text.
        /// </summary>
        public static XmlMapManagement Deserialize(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (XmlMapManagement)new XmlSerializer(typeof(XmlMapManagement)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
