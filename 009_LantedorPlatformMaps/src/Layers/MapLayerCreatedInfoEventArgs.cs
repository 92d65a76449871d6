/*
 * Announces a layer found by the KML import, before its shapes.
 */
using System;

namespace Lantedor.Platform.Maps.Layers
{
    public sealed class MapLayerCreatedInfoEventArgs : EventArgs
    {
        public MapLayerCreatedInfoEventArgs(MapLayer layer)
        {
            Layer = layer;
        }

        public MapLayer Layer { get; }
    }
}
