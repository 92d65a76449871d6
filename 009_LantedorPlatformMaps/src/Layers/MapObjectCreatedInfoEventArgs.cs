/*
 * Announces a shape found by the KML import and the layer it belongs to.
 */
using System;

namespace Lantedor.Platform.Maps.Layers
{
    public sealed class MapObjectCreatedInfoEventArgs<T> : EventArgs where T : MapMarker
    {
        public MapObjectCreatedInfoEventArgs(MapLayer layer, T mapObject)
        {
            Layer = layer;
            MapObject = mapObject;
        }

        public MapLayer Layer { get; }

        public T MapObject { get; }
    }
}
