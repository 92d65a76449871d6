namespace Lantedor.StreamManagement.Admittance
{
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Net.Streaming.Rtsp;
    using Lantedor.Net.Streaming.Rtsp.Header;
    using Lantedor.StreamManagement.Playback.Rtcp;

    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.SpecificationPattern;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Determines if a stream request will be honored according to pre-defined admittance strategies.
    /// </summary>
	public class StreamAdmittanceAgent : IStreamAdmittanceAgent
	{
        /// <summary>
        /// Contains the admittance scope.
        /// </summary>
        private readonly AdmittanceScope m_admittanceScope;

        /// <summary>
        /// Contains the logger for this class.
        /// </summary>
        private readonly Diagnostics.Logging.ILogger m_logger;

        /// <summary>
        /// Gets or sets a value indicating whether [act on bandwidth control strategy].
        /// </summary>
        public bool ActOnBandwidthControlStrategy { get; set; }

        /// <summary>
        /// Contains the list of stream trackers to validate the number of sessions that are started.
        /// </summary>
        private readonly List<ISessionTracker> m_trackers;

        /// <summary>
        /// Contains the max live output.
        /// </summary>
        private int? m_maximumLiveOutput;

        /// <summary>
        /// Contains the max playback output.
        /// </summary>
        private int? m_maximumPlaybackOutput;

        /// <summary>
        /// Contains the bandwidth control strategy.
        /// </summary>
        private IBandwidthControlStrategy m_bandwidthControlStrategy;

        /// <summary>
        /// A flag for debugging and testing purposes, to manually refuse all new connections.
        /// </summary>
        private bool m_DebugRefuseAllNewConnections;

        public IDisposable AdmittanceScope
        {
            get
            {
                m_admittanceScope.Use();
                return m_admittanceScope;
            }
        }

        #region Construction / Disposal

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamAdmittanceAgent"/>
        /// class.
        /// </summary>
        public StreamAdmittanceAgent()
        {
            m_trackers = new List<ISessionTracker>();
            m_admittanceScope = new AdmittanceScope();
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            m_bandwidthControlStrategy = null;
            m_DebugRefuseAllNewConnections = false;
        }

        /// <summary>
        /// Releases all resources.
        /// </summary>
        public void Dispose()
        {
            m_logger.Dispose();
        }

        #endregion

        /// <summary>
        /// Drops the sessions chosen by the bandwidth control strategy for the given streaming mode.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The streaming mode for which sessions must be dropped.</param>
        private void OnDropConnection(object sender, EventArgs<StreamingMode> e)
        {
            if (m_bandwidthControlStrategy == null)
            {
                return;
            }

            m_logger.TraceInformation($"Finding a {e.Data} session to drop...");
            IEnumerable<Session> sessionsToDrop = m_bandwidthControlStrategy.FindSessionToDrop(
                                                    e.Data, GetSessions(BuildStreamingModeSessionSpecification(e.Data)));

            if (sessionsToDrop == null || !sessionsToDrop.Any())
            {
                m_logger.TraceInformation("  nothing to do, no sessions returned.");
                return;
            }

            foreach (Session sessionToDrop in sessionsToDrop)
            {
                if (!ActOnBandwidthControlStrategy)
                {
                    m_logger.TraceInformation($"Would have dropped session {(sessionToDrop != null ? sessionToDrop.PlaybackSessionId.ToString() : "<null>")} because of bandwidth control.");
                    continue;
                }

                m_logger.TraceInformation($"Dropping all {sessionToDrop.StreamingMode} session that have the same playback session id as {sessionToDrop.Id} : {sessionToDrop.PlaybackSessionId.ToString()}");
                var relatedSessions = GetSessions(new StreamingModeSessionSpecification(sessionToDrop.StreamingMode).And(new PlaybackIdSessionSpecification(sessionToDrop.PlaybackSessionId.ToString())));
                foreach (Session s in relatedSessions)
                {
                    m_logger.TraceInformation($"Dropping {sessionToDrop.StreamingMode} session {s.PlaybackSessionId} - {s.Id} because bandwidth exceeded");
                    s?.RtspServerSession.DropConnection(s.Args, EndOfParticipationReasonToLeave.ZoneManagerConnectionReset);
                }
            }
        }

        #region Public method
        /// <summary>
        /// Disables the bandwidth based session admittance.
        /// </summary>
        public void DisableBandwidthControl()
        {
            if (m_bandwidthControlStrategy != null)
            {
                m_bandwidthControlStrategy.DropConnection -= OnDropConnection;
            }
            m_bandwidthControlStrategy = null;
        }

        /// <summary>
        /// Enables the bandwidth based session admittance.
        /// </summary>
        /// <param name="bwc">The bandwidth control algorithm that will decide if a new session is accepted or not.</param>
        public void EnableBandwidthControl(IBandwidthControlStrategy bwc)
        {
            if (bwc != m_bandwidthControlStrategy)
            {
                if (m_bandwidthControlStrategy != null)
                    m_bandwidthControlStrategy.DropConnection -= OnDropConnection;

                m_bandwidthControlStrategy = bwc;

                if (m_bandwidthControlStrategy != null)
                    m_bandwidthControlStrategy.DropConnection += OnDropConnection;
            }
        }

        /// <summary>
        /// Determines if a streaming request will be honored according to pre-defined admittance strategies.
        /// </summary>
        /// <param name="session">Information provided regarding the current session.</param>
        /// <returns>True if admitance was granted, false otherwise.</returns>
        public bool GrantAdmittance(Session session)
        {
            if (session == null)
            {
                return false;
            }

            StreamingMode mode = session.StreamingMode;

            if (m_bandwidthControlStrategy != null && !session.SourceAndDestinationInSameSubnet)
            {
                // For testing, manually refuse all connections.
                if (m_DebugRefuseAllNewConnections)
                    return false;

                bool accept = m_bandwidthControlStrategy.AcceptNewConnection(session);

                if (!accept)
                {
                    // In case of over bandwidth, try to kill an existing connection associated with the same streaming mode but with a different PlaybackId as that 
                    // would generate overflow of the buffer.
                    Session sessionToReplace = m_bandwidthControlStrategy.FindSessionToReplace(
                                                    session, GetSessions(BuildStreamingModeSessionSpecification(session.StreamingMode)));

                    if (sessionToReplace != null)
                    {
                        accept = true;
                        if (ActOnBandwidthControlStrategy)
                        {
                            m_logger.TraceInformation($"Session {session.Id} is replacing session {sessionToReplace.Id} because of bandwidth control");
                            sessionToReplace.RtspServerSession.DropConnection(sessionToReplace.Args, EndOfParticipationReasonToLeave.ZoneManagerConnectionReset);
                        }
                        else
                        {
                            m_logger.TraceInformation($"Session {sessionToReplace.Id} would be dropped because of bandwidth control.");
                        }
                    }
                    else
                    {
                        accept = false; //keep old state, session is refused
                        if (!ActOnBandwidthControlStrategy)
                        {
                            accept = true; //Return accept in case ActonBanwidthStrategy is false
                            m_logger.TraceInformation($"Session {session.Id} would be refused because of bandwidth control.");
                        }
                        else
                        {
                            m_logger.TraceInformation($"Session {session.Id} is refused because of bandwidth control");
                        }
                    }
                }

                if (!accept)
                {
                    return false;
                }
            }

            // Normal solution for the admittance (number of sessions per mode defined at init)

            // Only if we have limits for the given streaming mode
            ISpecification<Session> admissionSpecification = CreateAdmissionSpecification(mode);

            // We have limits for this mode, so we need to check the admittance
            if (admissionSpecification != null)
            {
                var allSessions = GetSessions(admissionSpecification.Not());

                bool accept = false;

                lock (m_trackers)
                {
                    accept = !allSessions.Any();

                    m_logger.TraceInformation("{0} connection was {1} for number for sessions", mode, accept ? "admitted" : "denied" );

                    return accept;
                }
            }

            // No limits for this mode
            return true;
        }

        /// <summary>
        /// Initializes the stream admittance agent.
        /// </summary>
        /// <param name="maximumLiveOutput">The maximum live output.</param>
        /// <param name="maximumPlaybackOutput">The maximum playback output.</param>
		public void Initialize(int maximumLiveOutput, int maximumPlaybackOutput)
		{
			m_maximumLiveOutput = maximumLiveOutput;

			if (m_maximumLiveOutput <= 0)
            {
				m_maximumLiveOutput = null;
            }

			m_maximumPlaybackOutput = maximumPlaybackOutput;

			if (m_maximumPlaybackOutput <= 0)
            {
				m_maximumPlaybackOutput = null;
            }
		}

        /// <summary>
        /// Registers a stream server with the agent, so the agent can query active sessions as needed.
        /// </summary>
        /// <param name="sessionTracker">The stream session host.</param>
        public void RegisterSessionTracker(ISessionTracker sessionTracker)
        {
            lock (m_trackers)
            {
                m_trackers.Add(sessionTracker);
            }
        }

        /// <summary>
        /// Unregisters the stream server from the stream admittance server.
        /// </summary>
        /// <param name="sessionTracker">The stream server.</param>
        public void UnregisterSessionTracker(ISessionTracker sessionTracker)
        {
            lock (m_trackers)
            {
                m_trackers.Remove(sessionTracker);
            }
        }

        #endregion

        #region Private method

        #region Debug Commands

        [UserCommand("Redirector commands")]
        [DebugMethod(DisplayName = "Summarize stream admittance status")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Temporary debug statement.")]
        [SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Needed for call order.")]
        internal void AdmittanceSummary()
        {
            StringBuilder output = DebugMethodContext.Output;

            output.AppendLine("---------------------------------------------------------");
            output.AppendLine(string.Format("Admitance Agent on {0} PID:{1} Server:{2}\n",
                Process.GetCurrentProcess().ProcessName, Process.GetCurrentProcess().Id, Environment.MachineName));

            if (m_bandwidthControlStrategy != null)
            {
                output.AppendLine(string.Format("Bandwidth control is ON with strategy {0}", m_bandwidthControlStrategy));
            }
            else
            {
                output.AppendLine("Bandwidth control is OFF");
            }

            StreamingMode[] modes = { StreamingMode.Live, StreamingMode.Playback };
            foreach (var streamingMode in modes)
            {
                var admissionSpecification = (LimitedSessionSpecification)CreateAdmissionSpecification(streamingMode);

                // there are as many account as there are sessions, but playback sessions can be grouped by playbackid
                if (admissionSpecification == null)
                {
                    output.AppendLine($"Unlimited number of {streamingMode} stream sessions allowed on the current server");
                    continue;
                }

                List<Session> sessions = GetSessions(admissionSpecification).Where(s => s.StreamingMode == streamingMode).ToList();

                // Don't do useless calculations if there are no sessions at all
                if (sessions.Count == 0)
                {
                    output.AppendLine($"No {streamingMode} sessions streaming in this mode (Available: {admissionSpecification.MaximumSession})");
                    continue;
                }

                List<PlaybackInstanceToken> activePlaybackSessionIds = new List<PlaybackInstanceToken>(); //in playback mode, different objects are part of the same video being played, grouping by playbackId = grouping by video shown on monitor
                foreach (var session in sessions)
                {
                    if (session.Args.Message.Header.GetHeaderField("X-PlaybackSessionIdentifier") is RtspHeaderPlaybackSessionIdentifier headerField)
                    {
                        var instanceToken = PlaybackInstanceToken.Deserialize(headerField.Value);
                        if (instanceToken != null && !instanceToken.Equals(PlaybackInstanceToken.Unlimited) && !activePlaybackSessionIds.Contains(instanceToken))
                        {
                            activePlaybackSessionIds.Add(instanceToken);
                        }
                    }
                }

                int availablePlaybackSessionIds = admissionSpecification.MaximumSession - activePlaybackSessionIds.Count;

                output.AppendLine($"There are {availablePlaybackSessionIds} {streamingMode.ToString().ToLowerInvariant()} sessions available left on the current server (Max ={admissionSpecification.MaximumSession})");
                output.AppendLine($"Currently using {sessions.Count} RTSP connections\n");
            }

            if (output.Length == 0)
            {
                output.AppendLine("No information yet.");
            }

            output.AppendLine("---------------------------------------------------------\n");
        }

        [UserCommand("Redirector commands")]
        [DebugMethod(DisplayName = "List all sessions in Admittance Agent")]
        [SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Needed for call order.")]
        internal void ListAllSessions()
        {
            StringBuilder output = DebugMethodContext.Output;
            output.AppendLine("---------------------------------------------------------");
            output.AppendLine(string.Format("Admitance Agent on {0} PID:{1} Server:{2}\n",
                Process.GetCurrentProcess().ProcessName, Process.GetCurrentProcess().Id, Environment.MachineName));

            foreach (var session in m_trackers.SelectMany(x => x.Sessions).OrderBy(x => x.PlayRequested ? 0 : 1))
            {
                var authToken = session.Args.Message.Header.GetHeaderField("X-SecurityToken") as RtspHeaderSecurityToken;
                output.AppendLine($"Session {session.Id} : mode {session.StreamingMode}{(session.PlayRequested ? "" : "*")}  {(!string.IsNullOrEmpty(session.UserName) ? "UserName: " + session.UserName : "UserId: " + session.UserId)} ViewLevel: {session.ViewLevel ?? (byte)0}  {session.PlaybackSessionId}");
            }
        }

        [DebugMethod]
        [SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Needed for call order.")]
        internal void AutomatedTestListAllSessions()
        {
            StringBuilder output = DebugMethodContext.Output;
            output.AppendLine("---------------------------------------------------------");
            output.AppendLine(string.Format("Process:\"{0}\" PID:{1} Server:\"{2}\"\n",
                Process.GetCurrentProcess().ProcessName, Process.GetCurrentProcess().Id, Environment.MachineName));

            foreach (var session in m_trackers.SelectMany(x => x.Sessions).OrderBy(x => x.PlayRequested ? 0 : 1))
            {
                output.AppendLine(
                    $"Session:\"{session.Id}\" Mode:\"{session.StreamingMode}\" PlayRequested:{session.PlayRequested}" +
                    $" UserName:\"{session.UserName}\" UserId:\"{session.UserId}\" ViewLevel:{session.ViewLevel ?? (byte)0} PlaybackSessionId:\"{session.PlaybackSessionId}\"");
            }
        }

        [UserCommand("Redirector commands")]
        [DebugMethod(DisplayName = "BandwidthControl TEST refuse all")]
        internal void TestToggleRefuseAllNewConnections()
        {
            TestRefuseAllNewConnections(!m_DebugRefuseAllNewConnections);
        }

        [DebugMethod]
        [SuppressMessage("Microsoft.Performance", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Needed for call order.")]
        internal void AutomatedTestRefuseAllConnections(bool value)
        {
            TestRefuseAllNewConnections(value);
        }

        internal void TestRefuseAllNewConnections(bool value)
        {
            if (m_bandwidthControlStrategy == null)
            {
                return;
            }

            StringBuilder output = DebugMethodContext.Output;
            output.AppendLine("---------------------------------------------------------");
            output.AppendLine(string.Format("Admitance Agent on {0} PID:{1} Server:{2}\n",
                Process.GetCurrentProcess().ProcessName, Process.GetCurrentProcess().Id, Environment.MachineName));

            m_DebugRefuseAllNewConnections = value;
            output.AppendLine(m_DebugRefuseAllNewConnections ? "Now refusing all new connections for testing purposes" : "Normal behavior - test flag is now off");
        }

        [UserCommand("Redirector commands")]
        [DebugMethod(DisplayName = "BandwidthControl TEST drop session")]
        internal void TestDropConnections(string sessionId)
        {
            if (m_bandwidthControlStrategy == null)
            {
                return;
            }

            StringBuilder output = DebugMethodContext.Output;
            output.AppendLine("---------------------------------------------------------");
            output.AppendLine(string.Format("Admitance Agent on {0} PID:{1} Server:{2}\n",
                Process.GetCurrentProcess().ProcessName, Process.GetCurrentProcess().Id, Environment.MachineName));

            output.Append($"  looking up session {sessionId}...");

            // we need a playback session id, that's what we test.
            var session = m_trackers.SelectMany(x => x.Sessions).FirstOrDefault
                (s => string.Equals(s.Id, sessionId, StringComparison.InvariantCultureIgnoreCase));

            if (session == null)
            {
                output.AppendLine(" not found.");
                return;
            }

            output.AppendLine(" got it.");
            output.AppendLine($"Dropping all {session.StreamingMode} session that have the same playback session id as {session.Id} : {session.PlaybackSessionId}");
            var allSessions = GetSessions(new StreamingModeSessionSpecification(session.StreamingMode).And(new PlaybackIdSessionSpecification(session.PlaybackSessionId.ToString())));
            foreach (Session s in allSessions)
            {
                output.AppendLine($"Dropping {s.StreamingMode} session {s.PlaybackSessionId} - {s.Id} because testing.");
                s?.RtspServerSession.DropConnection(s.Args, EndOfParticipationReasonToLeave.ZoneManagerConnectionReset);
            }
        }

        #endregion

        /// <summary>
        /// Creates an admission specification for a given session.
        /// </summary>
        /// <param name="streamingMode">The session.</param>
        /// <returns></returns>
        private ISpecification<Session> CreateAdmissionSpecification(StreamingMode streamingMode)
        {
            if (streamingMode == StreamingMode.Live)
            {
                if (!m_maximumLiveOutput.HasValue)
                {
                    return null; //unlimited!
                }

                return new PlaybackLimitedSessionSpecification(m_maximumLiveOutput.Value, streamingMode);
            }
            if (streamingMode == StreamingMode.Playback)
            {
                if (!m_maximumPlaybackOutput.HasValue)
                {
                    return null; //unlimited!
                }

                return new PlaybackLimitedSessionSpecification(m_maximumPlaybackOutput.Value, streamingMode);
            }

            return null;
        }

        /// <summary>
        /// Gets the sessions that apply to a specific image source.
        /// </summary>
        /// <param name="admissionSpecification">The admission specification.</param>
        /// <returns>The sessions that apply to a specific image source</returns>
        private IEnumerable<Session> GetSessions(ISpecification<Session> admissionSpecification)
        {
            var items =
            from e in m_trackers.SelectMany(tracker => tracker.Sessions, (tracker, session) => new { tracker, session })
            where admissionSpecification.IsSatisfiedBy(e.session)
            select e.session;

            return items;
        }

        /// <summary>
        /// The specification depends on the algo for the streaming mode beginning with the target streaming mode.
        /// For example bandwidth control may apply to playback sessions but also to live sessions.
        /// </summary>
        /// <param name="mode">The Streaming mode for a new session.</param>
        /// <returns>A compound specification that is combined in such a way that any session of any streaming mode it needs to watch over is not over its limit.</returns>
        ISpecification<Session> BuildStreamingModeSessionSpecification(StreamingMode mode)
        {
            ISpecification<Session> spec = new StreamingModeSessionSpecification(mode);
            IEnumerable<StreamingMode> associatedModes = this.m_bandwidthControlStrategy?.GetAssociatedStreamingModes(mode);

            if (associatedModes == null)
            {
                return spec;
            }

            associatedModes.ForEach(x =>
            {
                spec = spec.Or(new StreamingModeSessionSpecification(x));
            });

            return spec;
        }
        #endregion
    }
}
