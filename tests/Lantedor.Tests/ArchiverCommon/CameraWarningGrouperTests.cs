/*
 * Checks that CameraWarningGrouper turns archiver agents' too-old-file events into one grouped
 * warning and raises CameraWarningsForRoleChanged when that warning changes. Each test gets a new
 * grouper with an inline worker, so events are raised before each call returns and are collected
 * in m_raised. It also gets a finder that maps encoder ids to camera ids and can report cameras as
 * removed. Dispose releases the grouper after each test.
 */
using System;
using System.Collections.Generic;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Common.Enums;
using Lantedor.Archiver.Common.HeathMonitoring;
using Xunit;

namespace Lantedor.Tests.ArchiverCommon
{
    public class CameraWarningGrouperTests : IDisposable
    {
        /// <summary>
        /// Runs each work item at once, on the caller's thread.
        /// </summary>
        sealed class InlineWorkerThread : IBasicWorkerThread
        {
            public void Push(Action action) { action(); }

            public void PushAndBlock(Action action) { action(); }
        }

        /// <summary>
        /// Maps a video-encoder id to its camera id and any other id to Guid.Empty, which the tests
        /// expect the grouper to ignore.
        /// </summary>
        sealed class CameraFinder : ICameraGuidFinder
        {
            public event EventHandler<EventArgs<IEnumerable<Guid>>> EntitiesRemoved;

            public Guid GetCameraGuid(Guid entityId) { return entityId.IsVideoEncoderGuid() ? GuidUtilities.ToCameraId(entityId) : Guid.Empty; }

            public Guid GetFusionStreamGuid(Guid entityId) { return Guid.Empty; }

            /// <summary>
            /// Raises EntitiesRemoved as if these cameras had been deleted.
            /// </summary>
            public void Remove(params Guid[] cameras) { EntitiesRemoved(this, new EventArgs<IEnumerable<Guid>>(cameras)); }
        }

        /// <summary>
        /// Event payload whose DaysExceedsRetentionBy value, 12, is expected to appear in the
        /// warning details.
        /// </summary>
        const string Retention = "<TooOldExpiredFileFound DaysExceedsRetentionBy=\"12\" AllowedExcessRetentionHours=\"120\" HoursBeforeExcessRetentionAreAccepted=\"24\"/>";

        readonly Guid m_agent = Guid.NewGuid();
        /// <summary>
        /// Built in encoder form so that the finder maps it to a camera.
        /// </summary>
        readonly Guid m_encoder = GuidUtilities.ToVideoEncoderId(Guid.NewGuid());
        readonly CameraFinder m_finder = new CameraFinder();
        readonly List<CameraWarningsForRoleChangedEventArgs> m_raised = new List<CameraWarningsForRoleChangedEventArgs>();
        readonly CameraWarningGrouper m_grouper;

        public CameraWarningGrouperTests()
        {
            m_grouper = new CameraWarningGrouper(new InlineWorkerThread(), m_finder);
            m_grouper.CameraWarningsForRoleChanged += (sender, e) => m_raised.Add(e);
        }

        public void Dispose()
        {
            m_grouper.Dispose();
        }

        [Fact]
        public void ProcessEvent_RaisesOneWarningForTheCamera_WithTheAgentsRow()
        {
            // 3 is the number passed with this agent's report; the details row is expected to read
            // the camera id, then 3, then 12 from the payload.
            m_grouper.ProcessEvent(OmnicastEvent.Application_TooOldExpiredFileFound, 3, m_agent, m_encoder, Retention);

            var warning = Assert.Single(m_raised);
            Guid camera = GuidUtilities.ToCameraId(m_encoder);
            Assert.Equal(OmnicastEvent.Application_TooOldExpiredFileFound, warning.WarningType);
            Assert.Equal(new[] { camera }, warning.AffectedCameras);
            Assert.NotNull(warning.LocalizedMessage);
            Assert.Contains(camera + " | 3 | 12", warning.LocalizedDetails);
        }

        [Fact]
        public void ProcessEvent_RaisesAgainOnlyWhenTheTextChanges()
        {
            // The same text twice raises only once; a changed payload raises again.
            m_grouper.ProcessEvent(OmnicastEvent.Application_TooOldExpiredFileFound, 3, m_agent, m_encoder, Retention);
            m_grouper.ProcessEvent(OmnicastEvent.Application_TooOldExpiredFileFound, 3, m_agent, m_encoder, Retention);
            Assert.Single(m_raised);

            m_grouper.ProcessEvent(OmnicastEvent.Application_TooOldExpiredFileFound, 3, m_agent, m_encoder, Retention.Replace("\"12\"", "\"13\""));
            Assert.Equal(2, m_raised.Count);
            Assert.Contains(" | 3 | 13", m_raised[1].LocalizedDetails);
        }

        [Fact]
        public void ProcessEvent_IgnoresOtherEvents_AndEntitiesOfNoCamera()
        {
            // A non-warning event and an entity id already in camera form both map to nothing, so
            // no event is raised.
            m_grouper.ProcessEvent(OmnicastEvent.None, 3, m_agent, m_encoder, Retention);
            m_grouper.ProcessEvent(OmnicastEvent.Application_TooOldExpiredFileFound, 3, m_agent, GuidUtilities.ToCameraId(m_encoder), Retention);

            Assert.Empty(m_raised);
        }

        [Fact]
        public void RemoveSource_ClearsTheWarning_WhenNoOtherAgentReportsIt()
        {
            var otherAgent = Guid.NewGuid();
            // Two agents report the same camera with the numbers 3 and 4, raising two events.
            m_grouper.ProcessEvent(OmnicastEvent.Application_TooOldExpiredFileFound, 3, m_agent, m_encoder, Retention);
            m_grouper.ProcessEvent(OmnicastEvent.Application_TooOldExpiredFileFound, 4, otherAgent, m_encoder, Retention);

            // Removing one agent raises a third event whose details no longer hold its row;
            // removing the last one clears the warning with a null message and no cameras.
            m_grouper.RemoveSource(m_agent);
            Assert.Equal(3, m_raised.Count);
            Assert.DoesNotContain(" | 3 | ", m_raised[2].LocalizedDetails);

            m_grouper.RemoveSource(otherAgent);
            Assert.Null(m_raised[3].LocalizedMessage);
            Assert.Empty(m_raised[3].AffectedCameras);
        }

        [Fact]
        public void DeletedCamera_LeavesTheWarning()
        {
            var otherEncoder = GuidUtilities.ToVideoEncoderId(Guid.NewGuid());
            m_grouper.ProcessEvent(OmnicastEvent.Application_TooOldExpiredFileFound, 3, m_agent, m_encoder, Retention);
            m_grouper.ProcessEvent(OmnicastEvent.Application_TooOldExpiredFileFound, 3, m_agent, otherEncoder, Retention);

            // Deleting the first camera raises a new event that still lists the other camera.
            m_finder.Remove(GuidUtilities.ToCameraId(m_encoder));

            Assert.Equal(new[] { GuidUtilities.ToCameraId(otherEncoder) }, m_raised[m_raised.Count - 1].AffectedCameras);
        }
    }
}
