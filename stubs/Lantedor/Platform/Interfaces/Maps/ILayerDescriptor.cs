// Stand-in for the map platform's contract (not available here): a map layer as the map service lists it.
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface ILayerDescriptor
    {
        Guid Id { get; }

        string Name { get; }
    }
}
