// Stand-in for the map platform's contract (not available here): a map configuration of a site and its layers.
using System;
using System.Collections.Generic;
using Lantedor.Mapping.Interface.Layers;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface ISpecificMapConfiguration
    {
        Guid Id { get; }

        List<EsriLayer> Layers { get; }
    }
}
