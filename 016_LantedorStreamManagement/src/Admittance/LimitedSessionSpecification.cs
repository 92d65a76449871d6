using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.StreamManagement.Admittance
{
    /// <summary>
    /// Defines a specification used to limit how many sessions can be started.
    /// </summary>
    public class LimitedSessionSpecification : Lantedor.SpecificationPattern.CompositeSpecification<Session>
    {
        /// <summary>
        /// getter fo the max number of sessions.
        /// </summary>
        public int MaximumSession { get; private set; }

        /// <summary>
        /// Defines which stream operation is being used.
        /// </summary>
        protected readonly StreamingMode StreamingMode;

        private int m_actual;

        /// <summary>
        /// Creates and returns a new <see cref="LimitedSessionSpecification" /> object.
        /// </summary>
        /// <param name="maximumSession">The maximum sessions that are allowed.</param>
        /// <param name="streamingMode">The stream operation.</param>
        public LimitedSessionSpecification(int maximumSession, StreamingMode streamingMode)
        {
            MaximumSession = maximumSession;
            StreamingMode = streamingMode;
        }

        /// <summary>
        /// Checks if a session is what the specification aims for.Overrides CompositeSpecification
        /// </summary>
        /// <param name="candidate">A prospective session candidate.</param>
        /// <returns>true if the session can be start, false otherwise</returns>
        public override bool IsSatisfiedBy(Session candidate)
        {
            if (!IsSpecificSession(candidate))
                return true;

            IncrementSessionCount();
            return CheckLimitExceeded();
        }

        /// <summary>
        /// Checks if it is the intended session type.
        /// </summary>
        /// <param name="candidate">A prospective session candidate.</param>
        /// <returns>true if it is the intended session type</returns>
        protected bool IsSpecificSession(Session candidate) => candidate.StreamingMode == StreamingMode;

        /// <summary>
        /// Checks if the amount of session is inside the accepted bracket.
        /// </summary>
        /// <returns>true if the limit is not exceeded, false otherwise</returns>
        protected bool CheckLimitExceeded() => m_actual <= MaximumSession;

        /// <summary>
        /// Increments by one the number of sessions.
        /// </summary>
        protected void IncrementSessionCount() => m_actual++;
    }
}
