using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.StreamManagement.Admittance
{
    using SpecificationPattern;

    /// <summary>
    /// Session that are selected as per their a streaming mode
    /// </summary>
    public class StreamingModeSessionSpecification : CompositeSpecification<Session>
    {
        protected readonly StreamingMode StreamingMode;

        /// <summary>
        /// Initalizes the StreamingModeSessionSpecification for a given stream mode
        /// </summary>
        /// <param name="streamingMode"></param>
        public StreamingModeSessionSpecification(StreamingMode streamingMode)
        {
            this.StreamingMode = streamingMode;
        }

        /// <summary>
        /// Check on the specification
        /// </summary>
        /// <param name="candidate">A given session object</param>
        /// <returns>true if it satisfies this specification</returns>
        public override bool IsSatisfiedBy(Session candidate)
        {
            return candidate.StreamingMode == this.StreamingMode;
        }
    }
}
