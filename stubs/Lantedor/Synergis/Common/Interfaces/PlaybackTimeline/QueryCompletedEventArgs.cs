// Stand-in for the playback timeline contract (the framework assembly is not here; the timeline providers are
// plug-ins that the workspace hands in): a provider has answered its query.
using System;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public class QueryCompletedEventArgs : EventArgs
    {
        public QueryCompletedEventArgs(Guid providerIdentifier)
        {
            ProviderIdentifier = providerIdentifier;
        }

        public Guid ProviderIdentifier { get; }
    }
}
