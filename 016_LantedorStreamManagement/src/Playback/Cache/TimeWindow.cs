using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Represents a time window with its list of associated sequence
    /// </summary>
    public sealed class TimeWindow
    {
        /// <summary>
        /// Gets the time window.
        /// </summary>
        /// <value>
        /// The range.
        /// </value>
        public IDateTimeRange Range { get; private set; }
        /// <summary>
        /// Gets the sequences.
        /// </summary>
        /// <value>
        /// The sequences.
        /// </value>
        public ICollection<SourceSequence> Sequences { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeWindow"/> class.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <param name="sequences">The sequences.</param>
        internal TimeWindow(IDateTimeRange range, ICollection<SourceSequence> sequences)
        {
            Range = range;
            Sequences = sequences;
        }

        /// <summary>
        /// Keeps the start and moves only the end, so a window can absorb a following gap that
        /// holds no sequence.
        /// </summary>
        internal void Expand(DateTime newEnd)
        {
            // Replaces the range object rather than mutating it, so any caller holding the old
            // range keeps the earlier end.
            Range = new DateTimeRange(Range.StartTime, newEnd);
        }
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            return string.Format("{0} with {1} sequences", Range.ToString(true), Sequences.Count);
        }
    }
}
