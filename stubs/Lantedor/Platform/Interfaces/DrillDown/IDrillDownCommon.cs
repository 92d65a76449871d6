// Stand-in for the platform's drill-down contract (the framework assembly is not here): the entity a drill-down details.
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Interfaces.DrillDown
{
    public interface IDrillDownCommon
    {
        IBOEntity CurrentEntity { get; set; }
    }
}
