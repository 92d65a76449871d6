namespace Lantedor.StreamManagement.Admittance
{
    using System.Collections.Generic;

    /// <summary>
    /// An object that implements this interface is a STS (Stream Tracking System) participant.
    /// That object will be notified when image requests are honoured, are stopped because
    /// requestor has disconnected or more of them are requested that the limit establish by
    /// the admittance agent.
    /// </summary>
    public interface ISessionTracker
    {
        /// <summary>
        /// Gets the sessions.
        /// </summary>
        /// <value>The sessions.</value>
        IEnumerable<Session> Sessions { get; }
    }
}
