// Stand-in for the playback timeline contract (the framework assembly is not here; the timeline providers are
// plug-ins that the workspace hands in): events a provider found for a query, and the period they cover.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public class QueryResultEventArgs : EventArgs
    {
        public QueryResultEventArgs(Guid providerIdentifier, IEnumerable<ITimelineEvent> events, DateTime startTime, DateTime endTime)
        {
            ProviderIdentifier = providerIdentifier;
            Events = events;
            StartTime = startTime;
            EndTime = endTime;
        }

        public Guid ProviderIdentifier { get; }

        public IEnumerable<ITimelineEvent> Events { get; }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }
    }
}
