/*
 * Converts a layer into a flat list of KmlMapObject wrappers that carry the layer id and name. The
 * layer can be given either as its stored XML configuration or as a MapLayer already in memory.
 * Both overloads list polygons first, then lines, then symbols.
 */
using System.Collections.Generic;
using System.Linq;
using SharpKml.Base;
using SharpKml.Dom;
using SharpKml.Engine;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;

namespace Lantedor.Platform.Maps.Kml
{
    public static class KmlHelper
    {
        /// <summary>
        /// Items whose FromXml returns null are left out, so the list can be shorter than the
        /// configuration.
        /// </summary>
        public static IList<KmlMapObject> GetKmlLayerObjects(XmlMapLayerConfiguration layer)
        {
            var layerObjects = new List<KmlMapObject>();
            var layerName = layer.Name;
            var layerId = layer.Id;

            foreach (var polygon in layer.MapPolygons)
            {
                var mapObject = MapPolygon.FromXml(polygon);
                if(mapObject != null)
                    layerObjects.Add(new KmlMapObject(mapObject, layerId, layerName));
            }

            foreach (var line in layer.MapLines)
            {
                var mapObject = MapLine.FromXml(line);
                if (mapObject != null)
                    layerObjects.Add(new KmlMapObject(mapObject, layerId, layerName));
            }

            foreach (var symbol in layer.MapSymbols)
            {
                var mapObject = MapSymbol.FromXml(symbol);
                if (mapObject != null)
                    layerObjects.Add(new KmlMapObject(mapObject, layerId, layerName));
            }

            return layerObjects;
        }

        /// <summary>
        /// Wraps the layer's objects as they are, with no conversion or filtering.
        /// </summary>
        public static IList<KmlMapObject> GetKmlLayerObjects(MapLayer layer)
        {
            var layerId = layer.Id;
            var layerName = layer.Name;
            var layerObjects = layer.MapPolygons.Select(mapPolygon => new KmlMapObject(mapPolygon, layerId, layerName)).ToList();

            layerObjects.AddRange(layer.MapLines.Select(mapLine => new KmlMapObject(mapLine, layerId, layerName)));
            layerObjects.AddRange(layer.MapSymbols.Select(mapSymbol => new KmlMapObject(mapSymbol, layerId, layerName)));

            return layerObjects;
        }
    }
}
