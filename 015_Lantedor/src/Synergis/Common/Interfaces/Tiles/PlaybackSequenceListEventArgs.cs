namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Event data listing the recorded sequences found for one camera between StartTime and
    /// EndTime.
    /// </summary>
    public sealed class PlaybackSequenceListEventArgs : EventArgs
    {
        /// <summary>
        /// The list is handed out as is, not copied, so changes made by the sender or a handler are
        /// seen by everyone holding these args.
        /// </summary>
        private readonly List<IDateTimeRange> m_sequenceList;
        private readonly Guid m_camera;
        private readonly DateTime m_startTime;
        private readonly DateTime m_endTime;

        /// <summary>
        /// Gets the list of all available sequences
        /// </summary>
        public List<IDateTimeRange> SequenceList
        {
            get { return this.m_sequenceList; }
        }

        /// <summary>
        /// Gets the camera for the event
        /// </summary>
        public Guid Camera
        {
            get { return this.m_camera; }
        }

        /// <summary>
        /// Gets the start time for the event.
        /// </summary>
        public DateTime StartTime
        {
            get { return this.m_startTime; }
        }

        /// <summary>
        /// Gets the end time for the event.
        /// </summary>
        public DateTime EndTime
        {
            get { return this.m_endTime; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PlaybackSequenceListEventArgs()
        {
            // With the default constructor, Camera is Guid.Empty, both times are DateTime.MinValue
            // and SequenceList is null; handlers must check for null before enumerating.
            this.m_camera = Guid.Empty;
            this.m_startTime = DateTime.MinValue;
            this.m_endTime = DateTime.MinValue;
            this.m_sequenceList = null;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="camera">The related Camera for this event</param>
        /// <param name="start">The start time for this event</param>
        /// <param name="end">The end time for this event</param>
        /// <param name="sequenceList">The available sequence list for this event</param>
        public PlaybackSequenceListEventArgs(Guid camera, DateTime start, DateTime end, List<IDateTimeRange> sequenceList)
        {
            this.m_camera = camera;
            this.m_startTime = start;
            this.m_endTime = end;
            // The list is kept by reference and may be null; nothing here checks that start
            // precedes end or that the ranges lie inside them.
            this.m_sequenceList = sequenceList;
        }
    }
}
