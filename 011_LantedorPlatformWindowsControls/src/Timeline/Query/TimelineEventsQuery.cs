using System;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Windows.Controls.Timeline.Query
{
    /// <summary>
    /// Asks the timeline providers for the events of the entity a tile shows, over a period.
    /// </summary>
    public class TimelineEventsQuery : ITimelineEventsQuery
    {
        public TimelineEventsQuery(ITileContentGroup contentGroup, DateTime start, DateTime end)
        {
            ContentGroup = contentGroup;
            Start = start;
            End = end;
        }

        public ITileContentGroup ContentGroup { get; }

        public DateTime Start { get; }

        public DateTime End { get; }

        /// <summary>
        /// The entity the tile shows now; Guid.Empty when it shows no entity.
        /// </summary>
        public Guid Entity
        {
            get { return (ContentGroup?.Current as IEntityContent)?.EntityGuid ?? Guid.Empty; }
        }
    }
}
