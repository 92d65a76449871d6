// Stand-in for the playback timeline contract (the framework assembly is not here; the timeline providers are
// plug-ins that the workspace hands in): a provider told which recorded sequences the player found, so that it shows
// them.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public interface IAcceptSequences
    {
        void AcceptSequences(Guid camera, DateTime start, DateTime end, List<IDateTimeRange> sequences);

        /// <summary>
        /// Asks the archive again for the sequences of the period.
        /// </summary>
        void ForceRefreshSequences(Guid camera, DateTime start, DateTime end, IList<Guid> archiveSources);

        void RefreshEvents();
    }
}
