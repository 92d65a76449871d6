/*
 * Checks the precise date-time range types: the mutable range's constructor can reorder inverted
 * times together with their RTP timestamps, and the immutable wrapper rejects writes while
 * round-tripping through DataContractSerializer with equality intact.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Lantedor.StreamManagement;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class RangeTests
    {
        private static readonly DateTime s_start = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void PrecisionRange_SwapsInvertedTimes_OnlyWhenAsked()
        {
            // Here the start is a minute after the stop. By default the pair is swapped and each
            // RTP timestamp moves with its time, so the start becomes s_start with 5 and the stop
            // keeps 7.
            var swapped = new PrecisionDateTimeRange(s_start.AddMinutes(1), 7, s_start, 5);

            Assert.Equal(s_start, swapped.StartTime);
            Assert.Equal(5u, swapped.StartRtpTimestamp);
            Assert.Equal(7u, swapped.StopRtpTimestamp);
            // A false last argument turns the swap off, and the inverted input is then expected to
            // throw ArgumentException.
            Assert.Throws<ArgumentException>(() => new PrecisionDateTimeRange(s_start.AddMinutes(1), 7, s_start, 5, false));
            // A DateTime.MinValue start is expected to leave the start timestamp null even though
            // 3 was passed.
            Assert.Null(new PrecisionDateTimeRange(DateTime.MinValue, 3, s_start, 4).StartRtpTimestamp);
        }

        [Fact]
        public void ImmutableRange_RefusesChanges_AndSurvivesSerialization()
        {
            var range = new ImmutablePrecisionDateTimeRange(new PrecisionDateTimeRange(s_start, 5, s_start.AddMinutes(1), 7));
            var serializer = new DataContractSerializer(typeof(ImmutablePrecisionDateTimeRange));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, range);
            // The stream is rewound so ReadObject starts at the beginning of what was just
            // written.
            stream.Position = 0;

            var read = (ImmutablePrecisionDateTimeRange)serializer.ReadObject(stream);

            // Equality after the round trip, together with the stop timestamp check, shows that
            // the RTP values survive serialization.
            Assert.Equal(range, read);
            Assert.Equal(7u, read.StopRtpTimestamp);
            // The setter compiles, but on the immutable range it must throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => range.StartTime = s_start);
        }
    }
}
