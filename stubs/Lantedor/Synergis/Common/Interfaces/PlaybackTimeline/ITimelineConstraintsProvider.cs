// Stand-in for the playback timeline contract (the framework assembly is not here; the timeline providers are
// plug-ins that the workspace hands in): a provider that limits its answers to a period.
using System;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public interface ITimelineConstraintsProvider
    {
        DateTime StartConstraint { get; set; }

        DateTime EndConstraint { get; set; }

        DateTime StartSequenceConstraint { get; set; }

        DateTime EndSequenceConstraint { get; set; }
    }
}
