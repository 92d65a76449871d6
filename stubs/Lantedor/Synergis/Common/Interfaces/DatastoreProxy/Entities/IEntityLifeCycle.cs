// Stand-in for the framework (the framework assembly is not here): the maintenance state of an entity.
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IEntityLifeCycle
    {
        bool IsInMaintenance { get; }

        DateTime MaintenanceEndTime { get; }
    }
}
