/*
 * Groups the map objects that would stand too close together on screen. Each clusterable object is
 * placed in pixels by the map engine (on the engine's dispatcher); then, in the given order, every
 * object not yet taken gathers the untaken objects within ClusterRadius pixels of it. A group of two
 * or more becomes one MOCluster; single objects, objects that do not cluster and objects the engine
 * cannot place are returned as they are. A cancelled pass returns the objects unclustered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Maps.MapObjects;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Logic.Cluster
{
    public static class ClusteringHandler
    {
        /// <summary>
        /// Objects closer than this, in pixels, end up in one cluster.
        /// </summary>
        public const double ClusterRadius = 60;

        /// <summary>
        /// Diameter of the marker of a two-object cluster; it grows by 10 pixels for every tenfold more objects.
        /// </summary>
        public const double MinimumDiameter = 40;

        public static IEnumerable<IMapObject> Clusterize(Dispatcher dispatcher, IList<IMapObject> items, IMapEngine mapEngine, CancellationToken token)
        {
            var result = new List<IMapObject>();
            var candidates = new List<IMapObject>();
            foreach (IMapObject item in items)
            {
                if (item.IsClusterable)
                {
                    candidates.Add(item);
                }
                else
                {
                    result.Add(item);
                }
            }

            Func<List<Point?>> place = () => candidates.Select(i => mapEngine.CoordinateToPixel(new Coordinate(i.Latitude, i.Longitude))).ToList();
            List<Point?> pixels = dispatcher == null || dispatcher.CheckAccess() ? place() : (List<Point?>)dispatcher.Invoke(DispatcherPriority.Normal, place);

            // Objects are bucketed by cells of the radius, so only the neighbouring cells are searched.
            var cells = new Dictionary<Tuple<long, long>, List<int>>();
            for (int i = 0; i < candidates.Count; i++)
            {
                if (pixels[i].HasValue)
                {
                    Tuple<long, long> cell = Cell(pixels[i].Value);
                    List<int> members;
                    if (!cells.TryGetValue(cell, out members))
                    {
                        cells[cell] = members = new List<int>();
                    }
                    members.Add(i);
                }
            }

            var taken = new bool[candidates.Count];
            for (int i = 0; i < candidates.Count; i++)
            {
                if (token.IsCancellationRequested)
                {
                    return items;
                }
                if (taken[i])
                {
                    continue;
                }
                taken[i] = true;
                if (!pixels[i].HasValue)
                {
                    result.Add(candidates[i]);
                    continue;
                }

                Point center = pixels[i].Value;
                Tuple<long, long> cell = Cell(center);
                var group = new List<IMapObject> { candidates[i] };
                for (long x = cell.Item1 - 1; x <= cell.Item1 + 1; x++)
                {
                    for (long y = cell.Item2 - 1; y <= cell.Item2 + 1; y++)
                    {
                        List<int> members;
                        if (!cells.TryGetValue(Tuple.Create(x, y), out members))
                        {
                            continue;
                        }
                        foreach (int j in members)
                        {
                            if (!taken[j] && (pixels[j].Value - center).Length < ClusterRadius)
                            {
                                taken[j] = true;
                                group.Add(candidates[j]);
                            }
                        }
                    }
                }

                if (group.Count > 1)
                {
                    result.Add(new MOCluster(group, MinimumDiameter + 10 * Math.Log10(group.Count / 2.0)));
                }
                else
                {
                    result.Add(candidates[i]);
                }
            }
            return result;
        }

        private static Tuple<long, long> Cell(Point pixel)
        {
            return Tuple.Create((long)Math.Floor(pixel.X / ClusterRadius), (long)Math.Floor(pixel.Y / ClusterRadius));
        }
    }
}
