/*
 * A layer of the maps as the map service lists it: the layer a kind of map item declares (its MapLayer attribute), or
 * the layer of the fields of view. It makes the layer shown on a map.
 */
using System;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Mapping.Layers;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Platform.Maps.Layers.Visuals;

namespace Lantedor.Platform.Maps.Logic
{
    public sealed class LayerDescriptor : ILayerFactory
    {
        private readonly Lantedor.Workspace.IWorkspace m_workspace;

        public LayerDescriptor(Guid id, string name, int priority, Lantedor.Workspace.IWorkspace workspace)
        {
            Id = id;
            Name = name;
            Priority = priority;
            m_workspace = workspace;
        }

        public Guid Id { get; }

        public string Name { get; }

        /// <summary>
        /// Layers with a higher priority are drawn over the others.
        /// </summary>
        public int Priority { get; }

        public IMapLayer CreateLayer()
        {
            if (Id == DefaultMapLayers.FovId)
            {
                var fieldOfViewLayer = new FieldOfViewLayer { Priority = Priority };
                fieldOfViewLayer.Initialize(m_workspace);
                return fieldOfViewLayer;
            }
            return new MapVisualsLayer { Id = Id, DisplayName = Name, Priority = Priority };
        }
    }
}
