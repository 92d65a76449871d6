using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// Sequence filter
    /// </summary>
    [Serializable]
    public class SequenceFilter
    {
        /// <summary>
        /// Gets or sets the time in seconds to extend a sequence after the DataChunk that triggered the event.
        /// </summary>
        public int RecordAfterEventTime { get; set; }

        /// <summary>
        /// Gets or sets the time in seconds to extend a sequence before the DataChunk that triggered the event.
        /// </summary>
        public int RecordBeforeEventTime { get; set; }

        /// <summary>
        /// Gets or sets sequence filter flags
        /// </summary>
        public SequenceFilterFlags SequenceFilterFlags { get; set; }

        /// <summary>
        /// Gets a value indicating whether or not an additionnal of the day archiver playback period to should be used with the rest of the time.
        /// </summary>
        public bool UseAdditionnalRange
        {
            get { return AdditionnalRangeInMinutes > 0; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the additionnal archiver play back range is the last X minutes of the day.
        /// </summary>
        public bool AdditionnaRangeIsLastXMinutes { get; set; }

        /// <summary>
        /// Gets or sets the duration of the additionnal archiver playback period.
        /// </summary>
        public int AdditionnalRangeInMinutes { get; set; }

        /// <summary>
        /// Gets or sets the start of the additionnal archiver playback period.
        /// </summary>
        public DateTime AdditionnalRangeStartTime { get; set; }

        /// <summary>
        /// Gets a list of ranges containing a normal time, not to be confused with the archiver play back time.
        /// </summary>
        public readonly List<DateTimeRange> AbsoluteRanges = new List<DateTimeRange>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceFilter"/> class.
        /// </summary>
        public SequenceFilter()
        {
            SequenceFilterFlags = SequenceFilterFlags.None;
        }

        ///<inheritdoc/>
        public override string ToString()
        {
            var builder = new StringBuilder();

            if (SequenceFilterFlags == SequenceFilterFlags.None)
            {
                builder.Append("None");
            }
            else
            {
                if (SequenceFilterFlags == SequenceFilterFlags.All)
                {
                    builder.Append("All");
                }
                else
                {
                    if ((SequenceFilterFlags & SequenceFilterFlags.Alarm) != 0)
                    {
                        builder.Append("Alarms,");
                    }

                    if ((SequenceFilterFlags & SequenceFilterFlags.InputTrigger) != 0)
                    {
                        builder.Append("InputTrigger,");
                    }

                    if ((SequenceFilterFlags & SequenceFilterFlags.VideoAnalyticsEvent) != 0)
                    {
                        builder.Append("VideoAnalyticsEvent,");
                    }

                    if ((SequenceFilterFlags & SequenceFilterFlags.Motion) != 0)
                    {
                        builder.Append("Motion,");
                    }

                    if ((SequenceFilterFlags & SequenceFilterFlags.Bookmarks) != 0)
                    {
                        builder.Append("Bookmarks,");
                    }

                    if ((SequenceFilterFlags & SequenceFilterFlags.ProtectedVideos) != 0)
                    {
                        builder.Append("ProtectedVideos,");
                    }
                }

                builder.AppendFormat(" Before:{0}s After:{1}s", RecordBeforeEventTime, RecordAfterEventTime);
            }

            if (UseAdditionnalRange)
            {
                if (AdditionnaRangeIsLastXMinutes)
                {
                    builder.AppendFormat(" AddRange: Last {0} minutes", AdditionnalRangeInMinutes);
                }
                else
                {
                    var end = AdditionnalRangeStartTime.AddMinutes(AdditionnalRangeInMinutes);
                    builder.AppendFormat(" AddRange: From {0}:{1} to {2}:{3} each day",
                                         AdditionnalRangeStartTime.Hour, AdditionnalRangeStartTime.Minute, end.Hour, end.Minute);
                }
            }

            if (AbsoluteRanges.Any())
            {
                foreach (var absoluteRange in AbsoluteRanges)
                {
                    builder.AppendFormat(" Absolute: {0}", absoluteRange.ToString(true));
                }
            }

            return builder.ToString();
        }
    }
}
