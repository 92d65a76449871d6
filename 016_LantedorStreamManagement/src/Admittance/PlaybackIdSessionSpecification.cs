using Lantedor.SpecificationPattern;

namespace Lantedor.StreamManagement.Admittance
{
    /// <summary>
    /// The sessions of one playback instance, given as its serialized token.
    /// </summary>
    public class PlaybackIdSessionSpecification : CompositeSpecification<Session>
    {
        private readonly string m_playbackSessionId;

        public PlaybackIdSessionSpecification(string playbackSessionId)
        {
            m_playbackSessionId = playbackSessionId;
        }

        public override bool IsSatisfiedBy(Session candidate)
        {
            return string.Equals(candidate.PlaybackSessionId?.ToString(), m_playbackSessionId);
        }
    }
}
