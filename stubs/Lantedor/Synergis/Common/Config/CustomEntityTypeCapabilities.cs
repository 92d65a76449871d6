// Stand-in for the SDK's enumeration (the framework assembly is not here): what the entities of a custom entity type can do.
using System;

namespace Lantedor.Synergis.Common.Config
{
    [Flags]
    public enum CustomEntityTypeCapabilities
    {
        None = 0,
        Trigger = 1,
        UserCreatedAtProvisioning = 2
    }
}
