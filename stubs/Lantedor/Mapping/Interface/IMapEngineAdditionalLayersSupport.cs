// Stand-in for the map engine SDK (not available here): an engine that shows layers of map servers over its map: the
// layers it shows, their opacity and refresh rate, and the details of what lies under a click on them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Lantedor.Mapping;

namespace Lantedor.Mapping.Interface
{
    public interface IMapEngineAdditionalLayersSupport
    {
        /// <summary>
        /// The server layers the engine shows.
        /// </summary>
        IList<MapTreeItem> AdditionalLayers { get; }

        /// <summary>
        /// Reads the sub-layers of a server layer, once, before it is changed.
        /// </summary>
        Task PopulateLayers(MapTreeItem item);

        void SetSpecificLayerOpacity(MapTreeItem item, double opacity);

        void SetSpecificLayerRefreshRate(MapTreeItem item, TimeSpan refreshRate);

        /// <summary>
        /// Shows what the additional layers hold under a pixel.
        /// </summary>
        void ShowAditionnalLayerInformation(Point pixel);
    }
}
