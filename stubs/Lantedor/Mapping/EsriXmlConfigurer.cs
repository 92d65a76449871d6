// Stand-in for the map engine SDK (not available here): configures an ESRI engine from an XML configuration file.
using System;

namespace Lantedor.Mapping
{
    public class EsriXmlConfigurer : EsriConfigurer
    {
        public EsriXmlConfigurer(Guid uniqueId, string fileUrl)
            : base(uniqueId)
        {
            FileUrl = fileUrl;
        }

        public string FileUrl { get; }
    }
}
