/*
 * Checks three tile building blocks: a Mercator projection that does not clip at the world's
 * edges, a priority queue, and the status step of the map cruncher. The projection tests trace
 * latitude and longitude to pixels at fixed zooms. The queue tests fix the dequeue order and the
 * behaviour when the queue is empty. The cruncher test runs the status steps of two levels on
 * separate tasks. Through the storage's map status, it checks that a level is recorded only after
 * every tile of that level and of the level passed before it was written.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GMap.NET;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Tiles;
using Lantedor.Platform.Maps.Tiles.Storage;
using Xunit;

namespace Lantedor.Tests.PlatformMaps
{
    public class TilesMathTests
    {
        /// <summary>
        /// The matrix is 256 pixels wide at zoom 0 and doubles with each zoom, so it is 512 at zoom
        /// 1. There lat 0, lng 0 lands at the centre (256,256), and lng −180 and 180 land at x 0
        /// and x 512. Latitude ±85.05112878 falls on the top or bottom edge.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 1, 256, 256)]
        [InlineData(0, -180, 1, 0, 256)]
        [InlineData(0, 180, 1, 512, 256)]
        [InlineData(85.05112878, 0, 0, 128, 0)]
        [InlineData(-85.05112878, 0, 0, 128, 256)]
        public void NonRestrictedMercator_MapsTheWorldEdgesToTheMatrixEdges(double lat, double lng, int zoom, long x, long y)
        {
            GPoint pixel = NonRestrictedMercatorProjection.Instance.FromLatLngToPixel(lat, lng, zoom);

            Assert.Equal(x, pixel.X);
            Assert.Equal(y, pixel.Y);
        }

        [Fact]
        public void NonRestrictedMercator_DoesNotClipBeyondTheMatrix()
        {
            // A second world to the east keeps going instead of stopping at the last pixel.
            GPoint pixel = NonRestrictedMercatorProjection.Instance.FromLatLngToPixel(0, 540, 0);
            PointLatLng position = NonRestrictedMercatorProjection.Instance.FromPixelToLatLng(512, 128, 0);

            // The pixel is (540 + 180) / 360 · 256 = 512, and pixel 512 maps back to 540 within
            // six decimals.
            Assert.Equal(512, pixel.X);
            Assert.Equal(540, position.Lng, 6);
        }

        [Fact]
        public void PriorityQueue_HandsOutExpediteThenStandardThenLow_FirstInFirstOut()
        {
            // Four items at three priorities, with two of them at Standard, which must come out in
            // the order they went in.
            var queue = new PriorityQueue<string>();
            queue.Enqueue(QueuePriorities.Low, "low");
            queue.Enqueue(QueuePriorities.Standard, "standard 1");
            queue.Enqueue(QueuePriorities.Expedite, "expedite");
            queue.Enqueue(QueuePriorities.Standard, "standard 2");

            Assert.Equal(4, queue.Count);
            Assert.Equal("expedite", queue.Dequeue());
            Assert.Equal("standard 1", queue.Dequeue());
            Assert.Equal("standard 2", queue.Dequeue());
            Assert.Equal("low", queue.Dequeue());
            Assert.True(queue.IsEmpty());
        }

        [Fact]
        public void PriorityQueue_DequeueOnEmpty_ThrowsAndKeepsTheCountAtZero()
        {
            var queue = new PriorityQueue<int>();

            // The failed Dequeue must leave the count at zero, not push it below.
            Assert.Throws<InvalidOperationException>(() => queue.Dequeue());
            Assert.Equal(0, queue.Count);
        }

        [Fact]
        public void CruncherStatus_RecordsALevelOnlyOnceEveryTileUpToItWasWritten()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var storage = new FolderTilesStorage(folder);
            try
            {
                // The status of level 2 is taken while the last tile of level 1 still runs on another worker.
                Guid mapId = Guid.NewGuid();
                // Level 1 waits for two tiles; level 2 waits for one tile and for level 1, which
                // is passed last.
                var level1 = new MapCruncher.UpdateStatusAction(mapId, Guid.Empty, 1, storage, 2);
                var level2 = new MapCruncher.UpdateStatusAction(mapId, Guid.Empty, 2, storage, 1, level1);
                // Level 2's status step starts first and must block while level 1 is unfinished.
                Task<bool> status2 = Task.Run(() => level2.Execute(CancellationToken.None));
                level1.OnTileEnded(true);
                level2.OnTileEnded(true);
                // Level 1 still lacks one tile and has not run its own status step, so level 2
                // does not finish within 200 ms.
                Assert.False(status2.Wait(200));
                Task<bool> status1 = Task.Run(() => level1.Execute(CancellationToken.None));
                level1.OnTileEnded(true);
                // Both steps succeed once level 1's second tile ends, and the map status then
                // records level 2.
                Assert.True(status1.Result && status2.Result);
                Assert.Equal(2, MapsHelper.GetMapStatus(storage, mapId).LevelCompleted);

                // A tile of level 1 that was not written keeps both levels from being recorded.
                Guid otherMapId = Guid.NewGuid();
                level1 = new MapCruncher.UpdateStatusAction(otherMapId, Guid.Empty, 1, storage, 1);
                level2 = new MapCruncher.UpdateStatusAction(otherMapId, Guid.Empty, 2, storage, 1, level1);
                // The false marks a tile that was not written.
                level1.OnTileEnded(false);
                level2.OnTileEnded(true);
                level1.Execute(CancellationToken.None);
                level2.Execute(CancellationToken.None);
                // No status exists for this map, so neither level was recorded.
                Assert.Null(MapsHelper.GetMapStatus(storage, otherMapId));
            }
            finally
            {
                if (System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.Delete(folder, true);
                }
            }
        }
    }
}
