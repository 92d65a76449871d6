/*
 * The surface of the map designer: it holds the layers of the map being edited, where the items (and the fields of
 * view of their cameras) are drawn.
 */
using System.Windows.Controls;
using Lantedor.Mapping.Layers;

namespace Lantedor.Platform.Maps.Editor
{
    public class EditorCanvas : Grid
    {
        public EditorCanvas()
        {
            LayersManager = new MapLayerManager(this);
        }

        public MapLayerManager LayersManager { get; }
    }
}
