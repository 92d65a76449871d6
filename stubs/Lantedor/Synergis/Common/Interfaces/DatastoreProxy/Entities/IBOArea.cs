// Stand-in for the directory client's entity contract (the framework assembly is not here): an area.
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOArea : IBOSupportMaps
    {
        bool AccessControlSupport { get; set; }

        bool IsFederatedDirectory { get; }

        bool AddAccessPoint(Guid child);

        bool RemoveAccessPoint(Guid child);

        bool AddArea(Guid child);

        bool RemoveArea(Guid child);

        bool AddCamera(Guid child);

        bool RemoveCamera(Guid child);

        bool AddCashRegister(Guid child);

        bool RemoveCashRegister(Guid child);

        bool AddDoor(Guid child);

        bool RemoveDoor(Guid child);

        bool AddElevator(Guid child);

        bool RemoveElevator(Guid child);

        bool AddHierarchicalChildren(Guid child);

        bool RemoveHierarchicalChildren(Guid child);

        bool AddIntrusionArea(Guid child);

        bool RemoveIntrusionArea(Guid child);

        bool AddLprUnit(Guid child);

        bool RemoveLprUnit(Guid child);

        bool AddPatroller(Guid child);

        bool RemovePatroller(Guid child);

        bool AddSequence(Guid child);

        bool RemoveSequence(Guid child);

        bool AddZone(Guid child);

        bool RemoveZone(Guid child);

        Guid AccessPointIn { get; }

        Guid AccessPointOut { get; }

        Guid AccessPointCaptive { get; }

        /// <summary>
        /// The map the area links to, or Guid.Empty.
        /// </summary>
        Guid Link { get; }
    }
}
