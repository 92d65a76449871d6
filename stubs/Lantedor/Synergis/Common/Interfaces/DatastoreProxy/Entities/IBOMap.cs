// Stand-in for the directory client's entity contract (the framework assembly is not here): a map: its provider, its tiles (version, highest zoom, the servers that hold them), its
// scale and how it is placed on the earth.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOMap : IBOEntity
    {
        Guid ProviderId { get; }

        bool GeoLocalized { get; }

        IMapGeoReference GeoReference { get; }

        int MaxZoom { get; }

        /// <summary>
        /// Changes each time the map's image (and so its tiles) changes.
        /// </summary>
        Guid Version { get; }

        /// <summary>
        /// Host (and port) of each server that holds the map's tiles.
        /// </summary>
        List<string> ServerUris { get; }

        double ScaleFactor { get; }

        /// <summary>
        /// The objects placed on the map.
        /// </summary>
        IList<IMapObject> MapObjects { get; }
    }
}
