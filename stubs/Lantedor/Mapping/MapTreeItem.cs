// Stand-in for the map engine SDK (not available here): an entry of the layers tree of a map configuration: a group, or a map service with its
// address, opacity, refresh rate, priority and shown sub-layers.
using System;
using System.Collections.Generic;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;

namespace Lantedor.Mapping
{
    public class MapTreeItem : IMapTreeItem
    {
        public MapTreeItem(Guid configurationId)
        {
            ConfigurationId = configurationId;
        }

        public Guid ConfigurationId { get; }

        public string Id { get; set; }

        public string Path { get; set; }

        public string Title { get; set; }

        public MapTreeItemType Type { get; set; }

        public double Opacity { get; set; }

        public TimeSpan RefreshRate { get; set; }

        public bool IsLayerRefreshing { get; set; }

        public int Priority { get; set; }

        public bool IsChecked { get; set; }

        public List<VisibleLayer> VisibleLayers { get; set; }
    }
}
