// Stand-in for the framework's update flags (the framework assembly is not here): names of the ValidFlags an entity
// update carries for the state of a role or server.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    public static class ValidFlag
    {
        /// <summary>
        /// The running state of the entity changed.
        /// </summary>
        public const ValidFlags RunningState = ValidFlags.Running;

        /// <summary>
        /// The backward compatibility mode of the server changed (its version against the directory's).
        /// </summary>
        public const ValidFlags BackwardCompatibilityMode = ValidFlags.Version;
    }
}
