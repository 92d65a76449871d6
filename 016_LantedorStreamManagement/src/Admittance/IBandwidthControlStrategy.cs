namespace Lantedor.StreamManagement.Admittance
{
    using Lantedor.Synergis.Common.Enumerations;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// An interface for bandwidth control strategy.
    /// </summary>
    public interface IBandwidthControlStrategy
    {
        /// <summary>
        /// Returns <c>true</c> if this connection is accepted by the strategy, <c>false</c>
        /// if the strategy wishes that no further connectsion of this type be made.
        /// </summary>
        /// <param name="newConnection">Additional information about the sender application.</param>
        /// <returns><c>true</c> if we can add the new connection, <c>false</c> if we must refuse this connection.</returns>
        bool AcceptNewConnection(Session newConnection);

        /// <summary>
        /// Finds the session to replace newConnection.
        /// </summary>
        /// <param name="newConnection">The new connection.</param>
        /// <param name="allSessions">The all sessions.</param>
        /// <returns>The session to replace the new connection. <c>null</c> if no session can be replaced.</returns>
        Session FindSessionToReplace(Session newConnection, IEnumerable<Session> allSessions);

        /// <summary>
        /// Updates the state of the strategy based on soft limit status.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="BandwidthLimitEventArgs"/> instance containing the event data.</param>
        void UpdateSoftLimitStatus(object sender, BandwidthLimitEventArgs args);

        /// <summary>
        /// Updates the state of the strategy based on hard limit status.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="BandwidthLimitEventArgs"/> instance containing the event data.</param>
        void UpdateHardLimitStatus(object sender, BandwidthLimitEventArgs args);

        /// <summary>
        /// Tells the agent that some sessions must be dropped because some new sessions were admitted or we are too close to the ride edge.
        /// How those sessions are determined is the responsibility of the agent.
        /// </summary>
        event EventHandler<EventArgs<StreamingMode>> DropConnection;

        /// <summary>
        /// Occurs when new playback statistics are requested.
        /// </summary>
        /// <remarks>Expects statistics after all notifications are performed.</remarks>
        event EventHandler<PlaybackStatisticsEventArgs> RequestPlaybackStatistics;

        /// <summary>
        /// Finds the sessions to drop given bandwidth control chosen by the strategy to maintain a below the ride edge.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="allSessions">All sessions this server knows about.</param>
        /// <returns>Sessions to drop.</returns>
        IEnumerable<Session> FindSessionToDrop(StreamingMode mode, IEnumerable<Session> allSessions);

        /// <summary>
        /// Gets the associated streaming modes based on a given streaming mode.
        /// </summary>
        /// <param name="mode">The streaming mode.</param>
        /// <returns>The associated streaming modes.</returns>
        IEnumerable<StreamingMode> GetAssociatedStreamingModes(StreamingMode mode);
    }
}
