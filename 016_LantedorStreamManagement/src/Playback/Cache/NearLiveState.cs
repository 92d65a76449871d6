namespace Lantedor.StreamManagement.Playback.Cache
{
    using System;

    /// <summary>
    /// Describe the state of the backend when very close to the "real now" of the system.
    /// </summary>
    internal sealed class NearLiveState
    {
        /// <summary>
        /// Are we currently waiting for new stuff?
        /// </summary>
        public bool IsWaitingForNearLive => DateTime.UtcNow < m_waitUntil;

        /// <summary>
        /// Compute how much time to wait before askiong again for a result from the backend.
        /// </summary>
        public TimeSpan GetTimeToWait()
        {
            // DateTime.MinValue marks "not waiting": it is both the field's default and what Reset
            // stores, so a fresh or reset state never reports a wait.
            if (m_waitUntil != DateTime.MinValue)
            {
                var timeToWait = m_waitUntil - DateTime.UtcNow;
                // A deadline already passed would give a negative span, so it is clamped to zero.
                if (timeToWait > TimeSpan.Zero)
                {
                    return timeToWait;
                }
            }

            return TimeSpan.Zero;
        }

        public void AwaitUntilNextQuery(TimeSpan timeToWaitInNearLive)
        {
            // A zero or negative span leaves no wait at all; a span that pushes past
            // DateTime.MaxValue throws.
            m_waitUntil = DateTime.UtcNow + timeToWaitInNearLive;
        }

        public void Reset()
        {
            m_waitUntil = DateTime.MinValue;
        }

        private DateTime m_waitUntil;
    }
}
