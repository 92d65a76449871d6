/*
 * A layer of imported shapes, as the KML import announces it: its id, name, whether it is shown, its
 * icon, and the polygons, lines and symbols added to it.
 */
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Maps.Layers
{
    public sealed class MapLayer
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public MapIcon IconUri { get; set; }

        public List<MapPolygon> MapPolygons { get; } = new List<MapPolygon>();

        public List<MapLine> MapLines { get; } = new List<MapLine>();

        public List<MapSymbol> MapSymbols { get; } = new List<MapSymbol>();
    }
}
