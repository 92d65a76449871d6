using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.StreamManagement.Admittance
{
    /// <summary>
    /// Limits the sessions of a streaming mode by playback instance: the sessions that show one
    /// video (one playback instance token) count once, and the unlimited token is never counted.
    /// </summary>
    public class PlaybackLimitedSessionSpecification : LimitedSessionSpecification
    {
        private readonly HashSet<PlaybackInstanceToken> m_countedInstances = new HashSet<PlaybackInstanceToken>();

        public PlaybackLimitedSessionSpecification(int maximumSession, StreamingMode streamingMode)
            : base(maximumSession, streamingMode)
        {
        }

        public override bool IsSatisfiedBy(Session candidate)
        {
            if (!IsSpecificSession(candidate) || PlaybackInstanceToken.Unlimited.Equals(candidate.PlaybackSessionId))
                return true;

            if (m_countedInstances.Add(candidate.PlaybackSessionId))
                IncrementSessionCount();

            return CheckLimitExceeded();
        }
    }
}
