// Stand-in for the map engine SDK (not available here): the layer manager of a map that holds visuals: adds and
// removes them by the id of their layer (making a visuals layer for an id it does not know) and remembers which layers
// hold content.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Mapping.Interface;

namespace Lantedor.Mapping.Layers
{
    public class MapLayerManager : LayerManager
    {
        readonly HashSet<Guid> m_layersWithContent = new HashSet<Guid>();

        public MapLayerManager(Panel host)
            : base(host)
        {
        }

        /// <summary>
        /// The views of all the visuals layers.
        /// </summary>
        public IList<IMapObjectView> Views => Layers.OfType<MapVisualsLayer>().SelectMany(l => l.Children.OfType<IMapObjectView>()).ToList();

        /// <summary>
        /// The layers that hold (or held) content on this map.
        /// </summary>
        public ICollection<Guid> LayersWithContent => m_layersWithContent;

        public void AddObject(Visual visual, Guid layerId)
        {
            var layer = GetLayer(layerId) as MapVisualsLayer;
            if (layer == null)
            {
                layer = new MapVisualsLayer { Id = layerId };
                AddLayer(layer);
            }
            layer.AddVisual(visual);
            IndicateHasContent(layerId);
        }

        public void RemoveObject(Visual visual, Guid layerId)
        {
            (GetLayer(layerId) as MapVisualsLayer)?.RemoveVisual(visual);
        }

        public void IndicateHasContent(Guid layerId)
        {
            m_layersWithContent.Add(layerId);
        }
    }
}
