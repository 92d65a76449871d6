// Stand-in for the map platform's contract (not available here): a map item that stands for an entity of the directory.
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IIdentityItem
    {
        Guid EntityId { get; }

        string EntityName { get; }
    }
}
