// Stand-in for the SDK's enumeration helpers (the framework assembly is not here): tests on the flags of an entity
// update.
namespace Lantedor.Synergis.Common.Enumerations
{
    public static class ValidFlagsExtensions
    {
        /// <summary>
        /// The flags that tell of the state of an entity (running, status, alarm...), not of its configuration.
        /// </summary>
        private const ValidFlags StatusFlags = ValidFlags.Running | ValidFlags.Status | ValidFlags.State | ValidFlags.Children_Status
            | ValidFlags.AccessStatus | ValidFlags.MaintenanceMode | ValidFlags.AlarmState | ValidFlags.BypassedState;

        /// <summary>
        /// Whether the flags tell only of the state of the entity.
        /// </summary>
        public static bool IsStatus(this ValidFlags flags)
        {
            return flags != 0 && (flags & ~StatusFlags) == 0;
        }

        /// <summary>
        /// Whether the flags hold at least one of <paramref name="other"/>.
        /// </summary>
        public static bool HasAtLeastOneFlag(this ValidFlags flags, ValidFlags other)
        {
            return (flags & other) != 0;
        }
    }
}
