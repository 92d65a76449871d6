// Stand-in for the map engine SDK (not available here): configures an ESRI engine with one server entry.
using System;

namespace Lantedor.Mapping
{
    public class EsriServerConfigurer : EsriConfigurer
    {
        public EsriServerConfigurer(Guid uniqueId)
            : base(uniqueId)
        {
        }
    }
}
