using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls.Timeline
{
    /// <summary>
    /// What the playback timelines share.
    /// </summary>
    public static class PlaybackTimeline
    {
        /// <summary>
        /// The spacings of the ticks, from the finest to the coarsest; a timeline takes the first that leaves enough room
        /// between its ticks.
        /// </summary>
        public static readonly List<TickInterval> TickIntervals = new List<TickInterval>
        {
            new TickInterval(100, 10),
            new TickInterval(1000, 10),
            new TickInterval(5000, 6),
            new TickInterval(10000, 6),
            new TickInterval(30000, 2),
            new TickInterval(60000, 5),
            new TickInterval(300000, 6),
            new TickInterval(900000, 4),
            new TickInterval(1800000, 2),
            new TickInterval(3600000, 6),
            new TickInterval(10800000, 2),
            new TickInterval(21600000, 4),
            new TickInterval(43200000, 2),
            new TickInterval(86400000, 7)
        };
    }
}
