/*
 * Checks the maps from decoder slot indices to display buffer indices: SimpleIndexMap gives each
 * index itself, and RemappingIndexMap can move a slot to a spare display buffer. An index stays
 * taken from its acquire until its release, and a failed acquire returns -1 instead of throwing.
 */
using Lantedor.Diagnostics.Logging;
using Xunit;

namespace Lantedor.Tests.VideoDecoding
{
    public class IndexMapTests
    {
        [Fact]
        public void SimpleIndexMap_GivesEachParserIndexOnceUntilItIsReleased()
        {
            var map = new SimpleIndexMap(3);

            Assert.Equal(2, map.AcquireDisplayIndex(2));
            // A second acquire of a held index returns -1 until it is released.
            Assert.Equal(-1, map.AcquireDisplayIndex(2));
            Assert.False(map.IsEmpty);
            map.ReleaseDisplayIndex(2);
            Assert.True(map.IsEmpty);
            Assert.Equal(2, map.AcquireDisplayIndex(2));
        }

        [Fact]
        public void RemappingIndexMap_MovesAParserSlotToAFreeDisplayBuffer_WhileTheOldOneIsHeld()
        {
            // With 2 and 1 the map has three display buffers, as DisplayQueueLength shows below.
            var map = new RemappingIndexMap(2, 1, (IInstanceLogger)GlobalLogManager.CreateInstanceLogger(this));

            Assert.Equal(0, map.AcquireDisplayIndex(0));
            Assert.Equal(1, map.AcquireDisplayIndex(1));
            // Slot 0 is acquired again while display buffer 0 is still held, so it gets the spare
            // buffer 2, and GetCurrentDisplayIndex follows the move.
            Assert.Equal(2, map.AcquireDisplayIndex(0));
            Assert.Equal(2, map.GetCurrentDisplayIndex(0));
            // All three display buffers are now held, so slot 1 gets -1 and has no current display
            // index.
            Assert.Equal(-1, map.AcquireDisplayIndex(1));
            Assert.Equal(-1, map.GetCurrentDisplayIndex(1));

            map.ReleaseDisplayIndex(0);
            // After ReleaseDisplayIndex(0), display buffer 0 is free again and slot 1 is given it,
            // although slot 1 last held buffer 1.
            Assert.Equal(0, map.AcquireDisplayIndex(1));
            Assert.Equal(3, map.DisplayQueueLength);

            map.Clear();
            Assert.True(map.IsEmpty);
            // Clear drops every mapping, so slot 0 no longer has a current display index.
            Assert.Equal(-1, map.GetCurrentDisplayIndex(0));
        }
    }
}
