// Stand-in for the directory client's entity contract (the framework assembly is not here): an access point (a door side), with the area it belongs to.
using Lantedor.Synergis.Common.Enumerations;
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOAccessPoint : IBOEntity
    {
        /// <summary>
        /// The access point group (area) the access point belongs to, or Guid.Empty.
        /// </summary>
        Guid GetParentAPG();

        /// <summary>
        /// The access point group (the elevator) whose content shows the access point, or Guid.Empty.
        /// </summary>
        Guid Elevator { get; }

        /// <summary>
        /// The type of the entity the access point belongs to (a door, an elevator, ...).
        /// </summary>
        EntityType ParentAccessPointType { get; }

        bool AddCamera(Guid camera);

        bool RemoveCamera(Guid camera);

        Lantedor.Synergis.Common.Enumerations.AccessPointType SubType { get; }

        /// <summary>
        /// The kind of access point (door side, turnstile, ...).
        /// </summary>
        Lantedor.Synergis.Common.Enumerations.AccessPointType AccessPointType { get; }

        /// <summary>
        /// The door the access point is a side of, or Guid.Empty.
        /// </summary>
        Guid Door { get; }
    }
}
