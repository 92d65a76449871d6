// Stand-in for the map engine SDK (not available here): a layer of a map: a panel over the engine's map that holds the
// layer's visuals, with its id, name, place among the layers and whether it is shown. (The SDK names this base class
// like an interface.)
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Mapping.Interface.Layers
{
    public abstract class IMapLayer : Canvas
    {
        public Guid Id { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Layers with a higher priority are drawn over the others.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// The panel that holds the layer's visuals.
        /// </summary>
        public Panel Panel => this;

        public IMapEngine MapEngine { get; private set; }

        public virtual void Initialize(IMapEngine mapEngine)
        {
            MapEngine = mapEngine;
        }

        /// <summary>
        /// Adapts the layer to the map it is shown on.
        /// </summary>
        public virtual void Update(Lantedor.Platform.Interfaces.Maps.IMapContext mapContext)
        {
        }

        public virtual void Show()
        {
            Visibility = Visibility.Visible;
        }

        public virtual void Hide()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
