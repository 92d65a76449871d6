// Stand-in for the SDK's contracts (the framework assembly is not here): an item that shows one entity.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces
{
    public interface IEntityItem
    {
        Guid Guid { get; }

        string Name { get; }

        EntityType Type { get; }
    }
}
