// Stand-in for the directory client's entity contract (the framework assembly is not here): a zone, which can have a map and holds other entities.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOZone : IBOSupportMaps
    {
        Lantedor.Synergis.Common.Enumerations.ZoneArmingState ArmingState { get; }

        Lantedor.Synergis.Common.Enumerations.ZoneState ZoneState { get; }
    }
}
