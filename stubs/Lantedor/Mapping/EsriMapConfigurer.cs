// Stand-in for the map engine SDK (not available here): configures an ESRI engine with one map entry.
using System;

namespace Lantedor.Mapping
{
    public class EsriMapConfigurer : EsriConfigurer
    {
        public EsriMapConfigurer(Guid uniqueId)
            : base(uniqueId)
        {
        }
    }
}
