/*
 * A group of map objects that stand too close together on screen to be drawn apart: its members,
 * their geographic bounds, its place (the members' mean position) and the diameter of its marker.
 * Clusters are made by ClusteringHandler for one display pass and are never saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Maps.Common;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.MapObjects
{
    public class MOCluster : MapObject
    {
        private const string ClusterLayerId = "{6ED1310F-A602-4C29-92DB-34FA69FAB725}";

        public MOCluster()
        {
            Items = new List<IMapObject>();
        }

        public MOCluster(IList<IMapObject> items, double diameter)
        {
            Items = items;
            Diameter = diameter;
            Latitude = items.Average(i => i.Latitude);
            Longitude = items.Average(i => i.Longitude);
            ItemsBounding = new LatLngRectangle(items.Max(i => i.Latitude), items.Min(i => i.Longitude), items.Min(i => i.Latitude), items.Max(i => i.Longitude));
        }

        public IEnumerable<IMapObject> Items { get; }

        public LatLngRectangle ItemsBounding { get; }

        public double Diameter { get; }

        public override Guid Type => EntityTypeId.Cluster;

        public override Guid LayerId => new Guid(ClusterLayerId);

        public override bool IsClusterable => false;

        public override bool IsSerializable => false;

        public override IMapObjectView CreateView()
        {
            return new Items.Cluster(this);
        }
    }
}
