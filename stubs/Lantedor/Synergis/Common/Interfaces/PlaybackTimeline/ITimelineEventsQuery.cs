// Stand-in for the playback timeline contract (the framework assembly is not here; the timeline providers are
// plug-ins that the workspace hands in): the period whose events a timeline asks its providers for.
using System;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public interface ITimelineEventsQuery
    {
        DateTime Start { get; }

        DateTime End { get; }
    }
}
