/*
 * Tests ClusteringHandler.Clusterize on the test thread's dispatcher, using the faked engine built
 * by Engine. Pin is a minimal MapObject whose clusterability is fixed when it is built. The tests
 * check which objects merge into an MOCluster, and that cluster's bounds and centre. They also
 * check that objects which are not clusterable, cannot be placed, or are passed with a cancelled
 * token come back as themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Maps.Logic.Cluster;
using Lantedor.Platform.Maps.MapObjects;
using Xunit;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Tests.PlatformMaps
{
    public class ClusteringTests
    {
        /// <summary>
        /// An engine showing one degree as 10 pixels, north up; it cannot place positions east of 170.
        /// </summary>
        static IMapEngine Engine()
        {
            return Fake<IMapEngine>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["CoordinateToPixel"] = args =>
                {
                    var c = (Coordinate)args[0];
                    // For example, Pin(45, 10) maps to (100, -450) and Pin(45.2, 10.3) to (103,
                    // -452), which is about 3.6 pixels apart.
                    return c.Longitude > 170 ? (Point?)null : new Point(c.Longitude * 10, -c.Latitude * 10);
                },
            });
        }

        sealed class Pin : MapObject
        {
            readonly bool m_clusterable;

            public Pin(double latitude, double longitude, bool clusterable = true)
            {
                Latitude = latitude;
                Longitude = longitude;
                m_clusterable = clusterable;
            }

            public override Guid Type => Guid.Empty;
            public override bool IsClusterable => m_clusterable;
            /// <summary>
            /// These tests never need a view, so creating one is not supported.
            /// </summary>
            public override IMapObjectView CreateView() => throw new NotSupportedException();
        }

        /// <summary>
        /// The result is turned into a list so the asserts can enumerate it more than once.
        /// </summary>
        static List<IMapObject> Clusterize(IList<IMapObject> items, CancellationToken token = default(CancellationToken))
        {
            return ClusteringHandler.Clusterize(Dispatcher.CurrentDispatcher, items, Engine(), token).ToList();
        }

        [Fact]
        public void Clusterize_GroupsObjectsCloserThanTheRadiusOnScreen()
        {
            var a = new Pin(45, 10);
            var b = new Pin(45.2, 10.3);
            var c = new Pin(44.9, 9.8);
            var far = new Pin(20, 60);

            List<IMapObject> result = Clusterize(new IMapObject[] { a, far, b, c });

            var cluster = result.OfType<MOCluster>().Single();
            // The members keep their input order, with far skipped out of their sequence.
            Assert.Equal(new IMapObject[] { a, b, c }, cluster.Items);
            // TopLeft takes the largest latitude and the smallest longitude of the members, and
            // BottomRight takes the smallest latitude and the largest longitude.
            Assert.Equal(45.2, cluster.ItemsBounding.TopLeft.Latitude);
            Assert.Equal(9.8, cluster.ItemsBounding.TopLeft.Longitude);
            Assert.Equal(44.9, cluster.ItemsBounding.BottomRight.Latitude);
            Assert.Equal(10.3, cluster.ItemsBounding.BottomRight.Longitude);
            // The centre latitude is the mean of the members: (45 + 45.2 + 44.9) / 3 = 45.033.
            Assert.Equal(45.033, cluster.Latitude, 3);
            Assert.True(cluster.Diameter > ClusteringHandler.MinimumDiameter);
            Assert.Same(far, result.Single(r => !(r is MOCluster)));
        }

        [Fact]
        public void Clusterize_LeavesObjectsThatDoNotClusterOrCannotBePlaced()
        {
            var fixedPin = new Pin(45, 10, clusterable: false);
            var pin = new Pin(45, 10.1);
            var unplaced = new Pin(45, 175);
            var unplacedToo = new Pin(45, 175.1);

            List<IMapObject> result = Clusterize(new IMapObject[] { fixedPin, pin, unplaced, unplacedToo });

            // pin stays apart from fixedPin, one pixel away, because fixedPin is not clusterable.
            // The two pins east of 170 stay apart because the engine gives them no pixel. Sorting
            // by longitude makes the check independent of output order.
            Assert.Equal(new IMapObject[] { fixedPin, pin, unplaced, unplacedToo }, result.OrderBy(r => r.Longitude).ThenBy(r => r.IsClusterable));
        }

        [Fact]
        public void Clusterize_ReturnsTheObjectsUnclusteredWhenCancelled()
        {
            var items = new IMapObject[] { new Pin(45, 10), new Pin(45, 10.1) };

            // A token that is already cancelled returns the input as it is, even though the two
            // pins are only one pixel apart.
            Assert.Equal(items, Clusterize(items, new CancellationToken(true)));
        }
    }
}
