// Stand-in for the map platform's contract (not available here): what a query for map objects asks for: the map (or the entity whose map it is), the area
// shown, the page and tile that show it, the only providers to ask (none: all), and whether cached results may
// be used.
using System;
using System.Collections.Generic;
using Lantedor.Mapping.Interface;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Interfaces.Maps
{
    public sealed class MapObjectBuilderContext
    {
        public MapObjectBuilderContext(Guid mapId, LatLngRectangle viewArea, object page, ITileState tileState, List<Guid> specificProviders, bool useCache)
        {
            MapId = mapId;
            ViewArea = viewArea;
            Page = page;
            TileState = tileState;
            SpecificProviders = specificProviders ?? new List<Guid>();
            UseCache = useCache;
        }

        public Guid MapId { get; }

        public LatLngRectangle ViewArea { get; }

        public object Page { get; }

        public ITileState TileState { get; }

        public List<Guid> SpecificProviders { get; }

        public bool UseCache { get; }
    }
}
