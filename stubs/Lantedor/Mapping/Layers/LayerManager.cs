// Stand-in for the map engine SDK (not available here): the layers of a map, stacked in a panel over the engine's
// map by their index; tells when the user shows or hides a layer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Mapping.Interface.Layers;

namespace Lantedor.Mapping.Layers
{
    public class LayerManager
    {
        readonly List<IMapLayer> m_layers = new List<IMapLayer>();

        public LayerManager(Panel host)
        {
            Host = host;
        }

        /// <summary>
        /// The panel that holds the layers.
        /// </summary>
        public Panel Host { get; }

        public IList<IMapLayer> Layers => m_layers.ToList();

        /// <summary>
        /// The engine of the map; each layer added is initialized with it.
        /// </summary>
        public Lantedor.Mapping.Interface.IMapEngine MapEngine { get; set; }

        public event EventHandler<IMapLayer> LayerIsDisplayedChanged;

        public IMapLayer GetLayer(Guid id)
        {
            return m_layers.FirstOrDefault(l => l.Id == id);
        }

        public bool ContainsLayer(Guid id)
        {
            return GetLayer(id) != null;
        }

        public virtual void AddLayer(IMapLayer layer)
        {
            if (layer == null || ContainsLayer(layer.Id))
            {
                return;
            }
            if (layer.MapEngine == null && MapEngine != null)
            {
                layer.Initialize(MapEngine);
            }
            m_layers.Add(layer);
            Host.Children.Add(layer);
            SetLayerIndex(layer.Id, layer.Priority);
            if (layer is MapVisualsLayer visualsLayer)
            {
                visualsLayer.IsDisplayedChanged += OnLayerIsDisplayedChanged;
            }
        }

        /// <summary>
        /// Adds a layer under an id and a name.
        /// </summary>
        public void AddLayer(IMapLayer layer, Guid id, string displayName)
        {
            layer.Id = id;
            layer.DisplayName = displayName;
            AddLayer(layer);
        }

        public virtual void RemoveLayer(Guid id)
        {
            IMapLayer layer = GetLayer(id);
            if (layer != null)
            {
                m_layers.Remove(layer);
                Host.Children.Remove(layer);
                if (layer is MapVisualsLayer visualsLayer)
                {
                    visualsLayer.IsDisplayedChanged -= OnLayerIsDisplayedChanged;
                }
            }
        }

        /// <summary>
        /// Puts a layer at an index of the stack: a layer with a higher index is drawn over the ones below.
        /// </summary>
        public void SetLayerIndex(Guid id, int index)
        {
            IMapLayer layer = GetLayer(id);
            if (layer != null)
            {
                layer.Priority = index;
                Panel.SetZIndex(layer, index);
            }
        }

        public void ShowLayer(Guid id)
        {
            GetLayer(id)?.Show();
        }

        /// <summary>
        /// Removes every layer.
        /// </summary>
        public void Clear()
        {
            foreach (IMapLayer layer in m_layers.ToList())
            {
                RemoveLayer(layer.Id);
            }
        }

        void OnLayerIsDisplayedChanged(object sender, EventArgs e)
        {
            LayerIsDisplayedChanged?.Invoke(this, (IMapLayer)sender);
        }
    }
}
