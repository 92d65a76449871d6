// Stand-in for the playback timeline contract (the framework assembly is not here; the timeline providers are
// plug-ins that the workspace hands in): a source of timeline events, which answers queries asynchronously through its events.
using System;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public interface ITimelineProvider
    {
        Guid Identifier { get; }

        /// <summary>
        /// Whether the provider can look for the next events (to seek to them).
        /// </summary>
        bool CanSeekEvents { get; }

        bool IsSeekingEvents { get; set; }

        bool IsQuerySupported(ITimelineEventsQuery query);

        /// <summary>
        /// Whether the provider has not answered this query yet.
        /// </summary>
        bool NeedsRefresh(ITimelineEventsQuery query);

        /// <summary>
        /// Starts the query; the events come through QueryResult, then QueryCompleted.
        /// </summary>
        void LaunchQuery(ITimelineEventsQuery query);

        void Reset();

        void ClearCache();

        event EventHandler<QueryResultEventArgs> QueryResult;

        event EventHandler<QueryCompletedEventArgs> QueryCompleted;

        event EventHandler<EventsClearedEventArgs> EventsCleared;
    }
}
