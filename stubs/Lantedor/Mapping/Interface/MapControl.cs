// Stand-in for the map engine SDK (not available here): the control that shows a map engine's map (the engine, a
// control, at the bottom) with the map's layers stacked over it, and the area the engine shows.
using System.Windows;
using System.Windows.Controls;
using Lantedor.Mapping.Layers;

namespace Lantedor.Mapping.Interface
{
    public class MapControl : Grid, IMapCanvas
    {
        readonly Grid m_layers = new Grid();
        IMapEngine m_engine;

        public MapControl()
        {
            ClipToBounds = true;
            Children.Add(m_layers);
            LayerManager = new MapLayerManager(m_layers);
        }

        public MapLayerManager LayerManager { get; }

        /// <summary>
        /// The engine that draws the map; it is shown under the layers.
        /// </summary>
        public IMapEngine Engine
        {
            get { return m_engine; }
            set
            {
                if (m_engine is UIElement oldElement)
                {
                    Children.Remove(oldElement);
                }
                m_engine = value;
                LayerManager.MapEngine = value;
                if (value is UIElement newElement)
                {
                    Children.Insert(0, newElement);
                }
            }
        }

        public LatLngRectangle ViewArea
        {
            get { return m_engine?.GetViewArea(false) ?? default(LatLngRectangle); }
            set { m_engine?.SetViewArea(value); }
        }
    }
}
