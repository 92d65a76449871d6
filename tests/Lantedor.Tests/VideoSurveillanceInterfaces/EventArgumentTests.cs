/*
 * Checks that the copy constructor of VideoExportCompletedEventArgs carries its fields over, and
 * that ArchiveInfo works out its time span from the files added to it.
 */
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Xunit;

namespace Lantedor.Tests.VideoSurveillanceInterfaces
{
    public class EventArgumentTests
    {
        [Fact]
        public void CopyOfAnExportCompletionKeepsItsSequenceContext()
        {
            var original = new VideoExportCompletedEventArgs(3, TimeSpan.FromSeconds(12), "out.g64x", default(VideoExportState), "none", "sequence 7");

            // The copy must keep SequenceContext, the last constructor argument, along with the
            // export index and file path.
            var copy = new VideoExportCompletedEventArgs(original);

            Assert.Equal("sequence 7", copy.SequenceContext);
            Assert.Equal(3, copy.ExportIndex);
            Assert.Equal("out.g64x", copy.FilePath);
        }

        [Fact]
        public void ArchiveInfoSpansTheFilesAddedToIt()
        {
            var info = new ArchiveInfo(Guid.NewGuid(), "Lobby", Guid.NewGuid(), Guid.NewGuid(), TimeZoneInfo.Utc);
            var first = new DateTime(2024, 1, 1, 10, 0, 0);

            // Files are added out of order, so StartTime and EndTime must come from the earliest
            // start and the latest end, not from the first or last file added.
            info.AddArchiveFileInfo("b.g64", first.AddHours(1), first.AddHours(2));
            info.AddArchiveFileInfo("a.g64", first, first.AddHours(1));
            info.AddArchiveFileInfo("c.g64", first.AddHours(2), first.AddHours(3));

            Assert.Equal(first, info.StartTime);
            Assert.Equal(first.AddHours(3), info.EndTime);
        }
    }
}
