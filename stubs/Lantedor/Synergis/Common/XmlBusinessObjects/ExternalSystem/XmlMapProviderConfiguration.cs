// Stand-in for the directory's map configuration records (the framework assembly is not here): one map provider of
// the system's map management.
using System;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public class XmlMapProviderConfiguration
    {
        public Guid ProviderId { get; set; }

        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public Lantedor.Mapping.Interface.MappingType MappingType { get; set; }

        public System.Collections.Generic.List<XmlMapServer> MapServers { get; set; } = new System.Collections.Generic.List<XmlMapServer>();

        public XmlArcGisLicense ArcGISLicense { get; set; }

        /// <summary>
        /// The key (client id) that the provider gave the system for its map service.
        /// </summary>
        public string LicenseKey { get; set; }
    }
}
