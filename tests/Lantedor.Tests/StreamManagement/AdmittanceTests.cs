/*
 * Drives the stream admittance agent with sessions kept in a tracker the test controls and checks
 * when it grants a new session. AddSession builds each session from an RTSP SETUP request and puts
 * it in the tracker before GrantAdmittance is asked, so the candidate is itself among the sessions
 * counted. Limits are set with Initialize, bandwidth control uses a strategy whose answers the
 * test fixes, and the test connection records the sessions dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Rtsp.Message.Requests;
using Lantedor.Net.Streaming.Rtsp.Server;
using Lantedor.StreamManagement;
using Lantedor.StreamManagement.Admittance;
using Lantedor.Synergis.Common.Enumerations;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class AdmittanceTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test starts with an empty tracker and a
        /// fresh agent with that tracker registered.
        /// </summary>
        private readonly TestSessionTracker m_tracker = new TestSessionTracker();
        private readonly StreamAdmittanceAgent m_agent = new StreamAdmittanceAgent();

        public AdmittanceTests()
        {
            m_agent.RegisterSessionTracker(m_tracker);
        }

        private Session AddSession(string id, StreamingMode mode, PlaybackInstanceToken instance)
        {
            var request = new RtspRequest("SETUP", new Uri("rtsp://archiver/" + id));
            // When an instance is given it travels serialized in the playback session header of
            // the request.
            if (instance != null)
            {
                request.Header.Add(new RtspHeaderPlaybackSessionIdentifier(instance.Serialize()));
            }
            // The URL ends in the id, so a dropped session is recorded under that id.
            var session = new Session(id, mode, new RtspMessageReceivedEventArgs(request), m_tracker.Connection);
            m_tracker.Sessions.Add(session);
            return session;
        }

        [Fact]
        public void GrantAdmittance_CountsPlaybackSessionsByPlaybackInstance()
        {
            m_agent.Initialize(0, 2);
            var first = new PlaybackInstanceToken();
            var second = new PlaybackInstanceToken();
            AddSession("s1", StreamingMode.Playback, first);
            AddSession("s2", StreamingMode.Playback, first);

            // s1 and s2 share one instance, so s3 makes two instances and is granted; s4 brings a
            // third and is refused with 2 as the second limit.
            Assert.True(m_agent.GrantAdmittance(AddSession("s3", StreamingMode.Playback, second)));
            Assert.False(m_agent.GrantAdmittance(AddSession("s4", StreamingMode.Playback, new PlaybackInstanceToken())));
        }

        [Fact]
        public void GrantAdmittance_UnlimitedInstancesAndOtherModes_AreNotCounted()
        {
            m_agent.Initialize(1, 1);
            AddSession("s1", StreamingMode.Playback, new PlaybackInstanceToken());
            AddSession("s2", StreamingMode.Live, null);

            // The Unlimited instance is expected not to count against the playback limit, while s4
            // is a second live session beside s2 and is refused with limits of 1.
            Assert.True(m_agent.GrantAdmittance(AddSession("s3", StreamingMode.Playback, PlaybackInstanceToken.Unlimited)));
            Assert.False(m_agent.GrantAdmittance(AddSession("s4", StreamingMode.Live, null)));
        }

        [Fact]
        public void GrantAdmittance_NoLimitOrNoSession()
        {
            // With both limits 0 a live session is granted, but a null session is refused.
            m_agent.Initialize(0, 0);

            Assert.True(m_agent.GrantAdmittance(AddSession("s1", StreamingMode.Live, null)));
            Assert.False(m_agent.GrantAdmittance(null));
        }

        [Fact]
        public void GrantAdmittance_OverBandwidth_DropsTheSessionTheStrategyReplaces()
        {
            m_agent.Initialize(0, 0);
            Session old = AddSession("old", StreamingMode.Playback, new PlaybackInstanceToken());
            // The strategy refuses the new connection and names old as the one to give way.
            var strategy = new TestBandwidthStrategy { Accept = false, Replace = old };
            m_agent.EnableBandwidthControl(strategy);
            m_agent.ActOnBandwidthControlStrategy = true;

            Session incoming = AddSession("new", StreamingMode.Playback, new PlaybackInstanceToken());

            Assert.True(m_agent.GrantAdmittance(incoming));
            // Acting on the strategy, the agent grants the incoming session and drops old with the
            // ZoneManagerConnectionReset reason.
            Assert.Equal(new[] { "old: ZoneManagerConnectionReset" }, m_tracker.Connection.Dropped);
        }

        [Fact]
        public void GrantAdmittance_OverBandwidthWithNothingToReplace_RefusesOnlyWhenActing()
        {
            m_agent.Initialize(0, 0);
            m_agent.EnableBandwidthControl(new TestBandwidthStrategy { Accept = false });
            Session incoming = AddSession("new", StreamingMode.Playback, new PlaybackInstanceToken());

            // Without ActOnBandwidthControlStrategy the refusal is not acted on and the session is
            // granted.
            Assert.True(m_agent.GrantAdmittance(incoming));

            m_agent.ActOnBandwidthControlStrategy = true;
            // Once acting, with no session to replace, the same session is refused.
            Assert.False(m_agent.GrantAdmittance(incoming));
        }

        private sealed class TestSessionTracker : ISessionTracker
        {
            public List<Session> Sessions { get; } = new List<Session>();

            IEnumerable<Session> ISessionTracker.Sessions => Sessions;

            public TestConnection Connection { get; } = new TestConnection();
        }

        /// <summary>
        /// Records each drop as id and reason; any other callback throws NotSupportedException, so
        /// a test that reached one would fail.
        /// </summary>
        private sealed class TestConnection : IRtspServerCallback
        {
            public List<string> Dropped { get; } = new List<string>();

            public void DropConnection(RtspMessageReceivedEventArgs rtspargs, string reason)
            {
                Dropped.Add(((RtspRequest)rtspargs.Message).Url.Segments.Last() + ": " + reason);
            }

            /// <summary>
            /// A drop without a reason is recorded with an empty reason.
            /// </summary>
            public void DropConnection(RtspMessageReceivedEventArgs rtspargs) => DropConnection(rtspargs, string.Empty);

            public IAsyncResult BeginSendResponse(RtspMessageReceivedEventArgs rtspargs, RtspResponse response, bool compressBody, AsyncCallback callback, object state) => throw new NotSupportedException();

            public IAsyncResult BeginSendResponse(RtspMessageReceivedEventArgs rtspargs, RtspResponse response, AsyncCallback callback, object state) => throw new NotSupportedException();

            public void EndSendResponse(RtspMessageReceivedEventArgs rtspargs, IAsyncResult asyncResult) => throw new NotSupportedException();

            public IAsyncResult BeginSendAnnounce(RtspMessageReceivedEventArgs rtspargs, RtspAnnounceRequest announceRequest, AsyncCallback callback, object state) => throw new NotSupportedException();

            public void EndSendAnnounce(RtspMessageReceivedEventArgs rtspargs, IAsyncResult asyncResult) => throw new NotSupportedException();

            public void SendResponse(RtspMessageReceivedEventArgs rtspargs, RtspResponse response) => throw new NotSupportedException();

            public void SendResponse(RtspMessageReceivedEventArgs rtspargs, RtspResponseStatusCodes status) => throw new NotSupportedException();

            public void SendErrorResponse(RtspMessageReceivedEventArgs rtspargs, Exception exception) => throw new NotSupportedException();
        }

        private sealed class TestBandwidthStrategy : IBandwidthControlStrategy
        {
            public bool Accept { get; set; }

            public Session Replace { get; set; }

            public event EventHandler<EventArgs<StreamingMode>> DropConnection;

            public event EventHandler<PlaybackStatisticsEventArgs> RequestPlaybackStatistics;

            /// <summary>
            /// Answers fixed by the test, whatever session is passed.
            /// </summary>
            public bool AcceptNewConnection(Session newConnection) => Accept;

            public Session FindSessionToReplace(Session newConnection, IEnumerable<Session> allSessions) => Replace;

            public void UpdateSoftLimitStatus(object sender, BandwidthLimitEventArgs args)
            {
            }

            public void UpdateHardLimitStatus(object sender, BandwidthLimitEventArgs args)
            {
            }

            /// <summary>
            /// Returns all sessions as droppable, and null for the associated modes.
            /// </summary>
            public IEnumerable<Session> FindSessionToDrop(StreamingMode mode, IEnumerable<Session> allSessions) => allSessions;

            public IEnumerable<StreamingMode> GetAssociatedStreamingModes(StreamingMode mode) => null;
        }
    }
}
