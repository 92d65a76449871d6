// Stand-in for the map platform's contract (not available here): a plug-in that adds layers of its own to the maps it supports (a workspace component of the kind Components.MapLayerBuilder).
using System;
using System.Collections.Generic;
using Lantedor.Mapping.Interface.Layers;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapLayerBuilder
    {
        Guid UniqueId { get; }

        /// <summary>
        /// Builders with a lower priority add their layers first.
        /// </summary>
        int Priority { get; }

        bool IsSupported(MapContext context);

        IList<IMapLayer> CreateLayers(MapContext context);
    }
}
