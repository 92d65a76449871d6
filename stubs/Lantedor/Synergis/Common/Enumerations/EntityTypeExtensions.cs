// Stand-in for the SDK's entity type helpers (the framework assembly is not here): what kind of entity a type is.
namespace Lantedor.Synergis.Common.Enumerations
{
    public static class EntityTypeExtensions
    {
        /// <summary>
        /// Whether entities of the type have a running state.
        /// </summary>
        public static bool DoesSupportRunning(this EntityType type)
        {
            return Lantedor.Sentinel.Common.Config.Define.GlobalTypes.DoesSupportRunning(type);
        }

        /// <summary>
        /// Whether the type groups access points (a door, an area, an elevator, ...).
        /// </summary>
        public static bool IsAccessPointGroup(this EntityType type)
        {
            return type == EntityType.AccessPointGroup || type == EntityType.AreaAccessPointGroup
                || type == EntityType.DoorAccessPointGroup || type == EntityType.Elevator;
        }
    }
}
