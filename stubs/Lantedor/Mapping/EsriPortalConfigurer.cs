// Stand-in for the map engine SDK (not available here): configures an ESRI engine with one portal entry.
using System;

namespace Lantedor.Mapping
{
    public class EsriPortalConfigurer : EsriConfigurer
    {
        public EsriPortalConfigurer(Guid uniqueId)
            : base(uniqueId)
        {
        }
    }
}
