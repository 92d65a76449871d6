/*
 * Checks PortAllocator's search for free port ranges between used ports, where each PortRange
 * includes both of its ends.
 */
using System.Linq;
using Lantedor.Archiver.Common;
using Xunit;

namespace Lantedor.Tests.ArchiverCommon
{
    public class PortAllocatorTests
    {
        [Fact]
        public void FindAvailablePortRanges_YieldsEachGapBetweenUsedPorts()
        {
            // The used ports come unsorted and 3000 lies outside 0 to 12; the gaps around 5 and 9
            // give 0-4, 6-8 and 10-12.
            var ranges = PortAllocator.FindAvailablePortRanges(new[] { 9, 5, 3000 }, 0, 12).ToList();

            Assert.Equal(new[] { new PortRange(0, 4), new PortRange(6, 8), new PortRange(10, 12) }, ranges);
        }

        [Fact]
        public void FindFirstAvailablePortRange_TrimsTheFirstGapThatFits()
        {
            // The free gaps are 0, 2-4, 6-8 and 10-12. The first that holds 3 ports is 2-4, and
            // none holds 4, which gives null.
            Assert.Equal(new PortRange(2, 4), PortAllocator.FindFirstAvailablePortRange(new[] { 1, 5, 9 }, 3, 0, 12));
            Assert.Null(PortAllocator.FindFirstAvailablePortRange(new[] { 1, 5, 9 }, 4, 0, 12));
            Assert.Equal(2, PortAllocator.FindFirstAvailablePort(new[] { 0, 1 }, 0, 12));
        }

        [Fact]
        public void FindFirstAvailablePortRange_AcceptsTheWholeRange_AndRejectsMore()
        {
            // A request equal to the size of the bounds takes all of them; one port more, or a
            // count of 0, throws ArgumentException.
            Assert.Equal(new PortRange(10, 19), PortAllocator.FindFirstAvailablePortRange(new int[0], 10, 10, 19));
            Assert.Equal(7, PortAllocator.FindFirstAvailablePort(new int[0], 7, 7));
            Assert.Throws<System.ArgumentException>(() => PortAllocator.FindFirstAvailablePortRange(new int[0], 11, 10, 19));
            Assert.Throws<System.ArgumentException>(() => PortAllocator.FindFirstAvailablePortRange(new int[0], 0));
        }

        [Fact]
        public void ArePortRangesOverlapping_CountsASharedEndPort()
        {
            // Ranges that share port 5 overlap whatever their order; ranges that only touch do
            // not.
            Assert.True(PortAllocator.ArePortRangesOverlapping(new[] { new PortRange(5, 8), new PortRange(1, 5) }));
            Assert.False(PortAllocator.ArePortRangesOverlapping(new[] { new PortRange(1, 4), new PortRange(5, 5), new PortRange(6, 8) }));
            Assert.Equal(new[] { 10, 11, 12 }, new PortRange(10, 12).ToArray());
        }
    }
}
