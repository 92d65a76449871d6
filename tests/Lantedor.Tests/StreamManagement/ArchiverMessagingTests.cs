/*
 * Round-trips archiver request messages, query criteria and search result messages through their
 * Serialize and Deserialize pairs at two protocol versions, and checks which fields survive. Each
 * test builds a message and serializes it for a peer version. It then reads the message back with
 * a version and asserts on what comes out. s_current is an up-to-date peer and s_beforeNStream an
 * older one. The older-version cases show what the reader fills in or drops: a default source
 * type, an empty encoder guid, and event or origin types the peer does not know.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.StreamManagement.Playback;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.Video.IO;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class ArchiverMessagingTests
    {
        /// <summary>
        /// Version 5.8, the peer version for the current format in most round trips.
        /// </summary>
        private static readonly Version s_current = new Version(5, 8);
        /// <summary>
        /// Version 5.2, an older peer; used on either side, the tests expect the older format and
        /// its defaults.
        /// </summary>
        private static readonly Version s_beforeNStream = new Version(5, 2);
        /// <summary>
        /// Fixed camera guid, so the source read back can be compared with the one written.
        /// </summary>
        private static readonly Guid s_camera = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0001");
        /// <summary>
        /// Every other time in these tests is an offset from this one, so equality checks after a
        /// round trip compare exact values.
        /// </summary>
        private static readonly DateTime s_start = new DateTime(2024, 3, 1, 10, 0, 0);

        [Fact]
        public void SearchMessage_RoundTrip_KeepsTheCriteria()
        {
            // MaximumResultsCount belongs to the criteria and is separate from the message's
            // result count of 20; each is asserted to survive on its own.
            var criteria = new SequenceSearchCriteria(s_camera) { MaximumResultsCount = 50 };
            // With one hour, the asserts expect start s_start, upper limit s_start plus one hour,
            // and a Less comparison on that limit, so the upper bound is exclusive.
            criteria.SetStartTimeRange(s_start, TimeSpan.FromHours(1));
            // The constructor values 7 and 20 come back as Id and ResultCount.
            var message = new ArchiverSearchMessage(7, criteria, 20) { Type = ArchiverSearchType.Sequence };

            // Deserialize returns the base request type; the cast holds only because the concrete
            // message type is recovered from the serialized text.
            var read = (ArchiverSearchMessage)ArchiverRequestMessage.Deserialize(ArchiverRequestMessage.Serialize(message, s_current), s_current);

            Assert.Equal(7, read.Id);
            Assert.Equal(20, read.ResultCount);
            Assert.Equal(ArchiverSearchType.Sequence, read.Type);
            // IsType both checks and casts, so the concrete criteria class must survive, not only
            // its fields.
            var readCriteria = Assert.IsType<SequenceSearchCriteria>(read.SearchCriteria);
            Assert.Equal(s_camera, readCriteria.SourceCollection);
            Assert.Equal(50, readCriteria.MaximumResultsCount);
            Assert.Equal(s_start, readCriteria.StartTime);
            Assert.Equal(s_start.AddHours(1), readCriteria.StartTimeUpperLimit);
            Assert.Equal(SearchComparison.Less, readCriteria.StartTimeUpperLimitSearchComparison);
        }

        [Fact]
        public void Criteria_ForAClientBeforeNStream_UseTheOldFormat()
        {
            // Only MotionDetected is requested; an empty type list is checked further down.
            var criteria = new EventSearchCriteria(s_camera) { Types = { ArchiverEventType.MotionDetected } };
            criteria.SetEndTime(s_start, SearchComparison.Less);

            // Written for the older peer, whose format the assertion below expects to have an
            // EventSearchCriteria root.
            string xml = QueryCriteria.Serialize(criteria, s_beforeNStream);
            // Read with a null version, the old-format root is still recognized.
            var read = Assert.IsType<EventSearchCriteria>(QueryCriteria.Deserialize(xml, null));

            Assert.Contains("<EventSearchCriteria", xml);
            Assert.Equal(new List<ArchiverEventType> { ArchiverEventType.MotionDetected }, read.Types);
            Assert.Equal(s_start, read.EndTime);
            Assert.Equal(s_camera, read.SourceCollection);
            // Criteria with no event types written and read back give an empty Types list, not
            // null.
            var allTypes = Assert.IsType<EventSearchCriteria>(QueryCriteria.Deserialize(QueryCriteria.Serialize(new EventSearchCriteria(s_camera), s_beforeNStream), null));
            Assert.Empty(allTypes.Types);
        }

        [Fact]
        public void Criteria_DropTheOriginTypesTheClientDoesNotKnow()
        {
            // Three origin types are written, but only the first two come back at the
            // UnitReplacementOrigin feature version, so ArchiveConsolidation is unknown to a peer
            // at that version.
            var filter = new StreamSourceFilter(originTypes: new List<OriginType> { OriginType.Unknown, OriginType.UnitReplacement, OriginType.ArchiveConsolidation });
            var criteria = new SourceSearchCriteria(s_camera, filter);

            // The writer's version decides which origin types are kept; the reader uses s_current.
            var read = QueryCriteria.Deserialize(QueryCriteria.Serialize(criteria, FeatureVersions.UnitReplacementOrigin), s_current);

            Assert.Equal(new List<OriginType> { OriginType.Unknown, OriginType.UnitReplacement }, read.Filter.OriginTypes);
        }

        [Fact]
        public void Criteria_UnknownRoot_IsNotSupported()
        {
            // An unknown root throws NotSupportedException with a version and with null alike.
            Assert.Throws<NotSupportedException>(() => QueryCriteria.Deserialize("<Unknown />", s_current));
            Assert.Throws<NotSupportedException>(() => QueryCriteria.Deserialize("<Unknown />", null));
        }

        [Fact]
        public void SearchComparison_GreaterAndLessAreStrict()
        {
            // Each comparison maps to a single-character operator; Greater and Less give the
            // strict forms, not >= or <=.
            Assert.Equal("=", SearchComparison.Equal.ToOperatorString());
            Assert.Equal(">", SearchComparison.Greater.ToOperatorString());
            Assert.Equal("<", SearchComparison.Less.ToOperatorString());
        }

        [Fact]
        public void SearchResultMessage_RoundTrip_KeepsTheSequences()
        {
            // Compared after the round trip, so the read-back Source must be equal to this
            // instance even though it is a different object.
            var source = new Source { SourceGuid = s_camera, UsageGuid = Guid.NewGuid() };
            var message = new ArchiverSearchResultMessage<Sequence>
            {
                Id = 3,
                IsComplete = true,
                ResultCount = 2,
                TotalCount = 2,
                Results = new List<Sequence>
                {
                    new Sequence { SourceGuid = s_camera, StartTime = s_start, EndTime = s_start.AddMinutes(5), UniqueSource = source, SequenceSourceType = SequenceSourceType.Unit },
                    new Sequence { SourceGuid = s_camera, StartTime = s_start.AddMinutes(10), EndTime = s_start.AddMinutes(20), Encrypted = true, UniqueSource = source },
                },
            };

            // Type is never set on the message, yet the read message reports Sequence.
            var read = ArchiverSearchResultMessage<Sequence>.Deserialize(ArchiverSearchResultMessage<Sequence>.Serialize(message, s_current), s_current);

            Assert.Equal(3, read.Id);
            Assert.True(read.IsComplete);
            Assert.Equal(ArchiverSearchType.Sequence, read.Type);
            Assert.Equal(new[] { s_start, s_start.AddMinutes(10) }, read.Results.Select(s => s.StartTime));
            // Only the second sequence sets Encrypted; the first keeps the default false.
            Assert.Equal(new[] { false, true }, read.Results.Select(s => s.Encrypted));
            Assert.Equal(source, read.Results[0].UniqueSource);
            // Only the first sequence sets SequenceSourceType, and it comes back as Unit.
            Assert.Equal(SequenceSourceType.Unit, read.Results[0].SequenceSourceType);
        }

        [Fact]
        public void SequencesOfAnOldArchiver_GetTheirSourceBack()
        {
            // Only Results is set; Id, the counts and each sequence's source fields stay at their
            // defaults.
            var message = new ArchiverSearchResultMessage<Sequence>
            {
                Results = new List<Sequence> { new Sequence { SourceGuid = s_camera, StartTime = s_start, EndTime = s_start.AddMinutes(5) } },
            };

            // Written and read at the older version; Single also asserts that exactly one sequence
            // comes back.
            Sequence read = ArchiverSearchResultMessage<Sequence>.Deserialize(ArchiverSearchResultMessage<Sequence>.Serialize(message, s_beforeNStream), s_beforeNStream).Results.Single();

            // The sequence set no source type or UniqueSource, yet at the old version it reads
            // back as Archiver, with a UniqueSource that carries its SourceGuid.
            Assert.Equal(SequenceSourceType.Archiver, read.SequenceSourceType);
            Assert.Equal(s_camera, read.UniqueSource.SourceGuid);
        }

        [Fact]
        public void EventsForAnOldClient_KeepOnlyTheTypesItKnows()
        {
            // The notes "motion" and "g64" show which of the two events survived.
            var message = new ArchiverSearchResultMessage<Event>
            {
                Results = new List<Event>
                {
                    new Event(ArchiverEventType.MotionDetected, s_start, 1, "motion", null),
                    new Event(ArchiverEventType.MotionWithG64, s_start, 1, "g64", null),
                },
            };

            // Written for the older peer; only the "motion" event reads back, so MotionWithG64 is
            // outside the older format.
            string text = ArchiverSearchResultMessage<Event>.Serialize(message, s_beforeNStream);
            IList<Event> read = ArchiverSearchResultMessage<Event>.Deserialize(text, s_beforeNStream).Results;
            // At the current version both events survive, and comparing the lists requires each
            // read Event to equal the one written.
            IList<Event> current = ArchiverSearchResultMessage<Event>.Deserialize(ArchiverSearchResultMessage<Event>.Serialize(message, s_current), s_current).Results;

            Assert.Equal(new[] { "motion" }, read.Select(e => e.Note));
            Assert.Equal(message.Results, current);
        }

        [Fact]
        public void FileHeaderRequest_RoundTrip_DependsOnTheVersion()
        {
            // The final false is read back as IncludePreviousKeyFrame at the current version, and
            // UnitReplacement as OriginType.
            var request = new GetFileHeaderMessage(s_start, s_start.AddMinutes(1), s_camera, Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), OriginType.UnitReplacement, false);

            var current = (GetFileHeaderMessage)ArchiverRequestMessage.Deserialize(ArchiverRequestMessage.Serialize(request, s_current), s_current);
            // At the older version the encoder guid comes back as Guid.Empty and
            // IncludePreviousKeyFrame as true although false was written; the camera guid
            // survives.
            var old = (GetFileHeaderMessage)ArchiverRequestMessage.Deserialize(ArchiverRequestMessage.Serialize(request, s_beforeNStream), s_beforeNStream);

            Assert.Equal(request.EncoderGuid, current.EncoderGuid);
            Assert.Equal(OriginType.UnitReplacement, current.OriginType);
            Assert.False(current.IncludePreviousKeyFrame);
            Assert.Equal(s_start.AddMinutes(1), current.EndTime);
            Assert.Equal(Guid.Empty, old.EncoderGuid);
            Assert.True(old.IncludePreviousKeyFrame);
            Assert.Equal(s_camera, old.CameraGuid);
        }

        [Fact]
        public void FileHeaderResults_RoundTrip()
        {
            // Eight-element StandardDate and a negative DayLightBias; both are checked after the
            // round trip.
            var timezone = new OCTimeZoneInfo { TimezoneIndex = 35, Bias = 300, DayLightBias = -60, StandardDate = new ushort[] { 0, 11, 0, 1, 2, 0, 0, 0 } };
            // The final argument 1024 reads back as FileSize; of the watermark header only the
            // public key is checked.
            var first = new FileHeaderResult(s_start, s_start.AddMinutes(10), "Encoder 1", Guid.NewGuid(), timezone, new WatermarkHeader(new byte[] { 1, 2, 3 }, 2, new byte[] { 9 }), 1024)
            {
                // Properties outside the constructor; each is asserted after the round trip.
                CollectionName = "Lobby",
                CollectionGuid = s_camera,
                IsStreamEncrypted = true,
                ThirdPartyWatermarkingType = 4,
            };
            // NotWatermarked reads back with IsWatermarked false.
            var second = new FileHeaderResult(s_start.AddMinutes(10), s_start.AddMinutes(20), "Encoder 1", first.EncoderGuid, timezone, WatermarkHeader.NotWatermarked, 2048);
            var message = new GetFileHeaderResultMessage(new List<FileHeaderResult> { first, second });

            // Order is kept, since the assertions index the results by position.
            IList<FileHeaderResult> read = GetFileHeaderResultMessage.Deserialize(GetFileHeaderResultMessage.Serialize(message, s_current), s_current).Results;

            Assert.Equal(2, read.Count);
            Assert.Equal("Lobby", read[0].CollectionName);
            Assert.Equal(1024, read[0].FileSize);
            Assert.True(read[0].IsStreamEncrypted);
            Assert.Equal((ushort)4, read[0].ThirdPartyWatermarkingType);
            Assert.Equal(new byte[] { 1, 2, 3 }, read[0].WatermarkInfo.PublicKey);
            Assert.Equal(timezone.StandardDate, read[0].Timezone.StandardDate);
            Assert.Equal(-60, read[0].Timezone.DayLightBias);
            Assert.False(read[1].WatermarkInfo.IsWatermarked);
            Assert.Equal(s_start.AddMinutes(20), read[1].EndTime);
        }

        [Fact]
        public void RequestMessage_OfAnUnknownType_IsNull()
        {
            // A request type the reader does not know gives null rather than an exception, unlike
            // an unknown criteria root, which throws.
            Assert.Null(ArchiverRequestMessage.Deserialize("ArchiverRequestType: Other \r\n", s_current));
        }
    }
}
