// Stand-in for the SDK's enumeration (the framework assembly is not here): the state flags of an entity, which the
// in-process directory reads from the comma-separated "state" attribute of the entity.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [Flags]
    public enum States
    {
        None = 0,
        Ok = 1,
        Down = 2,
        Disabled = 4,
        Deleted = 8,
        Synchronized = 16,
        Federated = 32,
        ForReplication = 64,
        HasExternalParents = 128,
        SC_STATE_UNFORGIVEN = 256,
        EntityStateRegular = 512,
        EntityStateShared = 1024,
        EntityStateSynchronised = Synchronized
    }
}
