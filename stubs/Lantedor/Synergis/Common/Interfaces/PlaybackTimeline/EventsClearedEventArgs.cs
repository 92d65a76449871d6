// Stand-in for the playback timeline contract (the framework assembly is not here; the timeline providers are
// plug-ins that the workspace hands in): events a provider took back.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public class EventsClearedEventArgs : EventArgs
    {
        public EventsClearedEventArgs(Guid providerIdentifier, IEnumerable<ITimelineEvent> events)
        {
            ProviderIdentifier = providerIdentifier;
            Events = events;
        }

        public Guid ProviderIdentifier { get; }

        public IEnumerable<ITimelineEvent> Events { get; }
    }
}
