namespace Lantedor.StreamManagement.Admittance
{
    using System;

    /// <summary>
    /// Determines if a stream request will be honored according to pre-defined admittance strategies.
    /// </summary>
    public interface IStreamAdmittanceAgent : IDisposable
    {
        /// <summary>
        /// Gets a disposable object that activates the on-demand admittance computation.
        /// When this scope is exited, admittance restrictions are released. A new on-demand
        /// scope can be entered afterward, in which case the counter that keeps track
        /// of current admittance requests is again reset to 0.
        /// </summary>
        IDisposable AdmittanceScope { get; }

        /// <summary>
        /// Initializes the stream admittance agent.
        /// </summary>
        /// <param name="maximumLiveOutput">The maximum live output.</param>
        /// <param name="maximumPlaybackOutput">The maximum playback output.</param>
        void Initialize(int maximumLiveOutput, int maximumPlaybackOutput);

        /// <summary>
        /// Determines if a streaming request will be honored according to pre-defined admittance strategies.
        /// </summary>
        /// <param name="session">Information provided regarding the current session.</param>
        /// <returns>True if admitance was granted, false otherwise.</returns>
        bool GrantAdmittance(Session session);

        /// <summary>
        /// Registers a stream server with the agent, so the agent can query active sessions as needed.
        /// </summary>
        /// <param name="sessionTracker">The stream session host.</param>
        void RegisterSessionTracker(ISessionTracker sessionTracker);

        /// <summary>
        /// Unregisters the stream server from the stream admittance server.
        /// </summary>
        /// <param name="sessionTracker">The stream server.</param>
        void UnregisterSessionTracker(ISessionTracker sessionTracker);

        /// <summary>
        /// Enables the bandwidth based session admittance.
        /// </summary>
        /// <param name="bwc">The bandwidth control algorithm that will decide if a new session is accepted or not.</param>
        void EnableBandwidthControl(IBandwidthControlStrategy bwc);

        /// <summary>
        /// Disables the bandwidth based session admittance.
        /// </summary>
        void DisableBandwidthControl();
    }
}
