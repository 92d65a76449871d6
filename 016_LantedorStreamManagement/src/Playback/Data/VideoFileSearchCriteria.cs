/*
 * Search criteria for video files within a start-time range, with a key-frame option and an
 * optional lost flag, written to XML under VideoFileSearchCriteria2.
 */
using System;
using System.Xml.Serialization;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Data
{
    [XmlRoot("VideoFileSearchCriteria2")]
    public class VideoFileSearchCriteria : QueryCriteria
    {
        /////////////////////////////////////////////////////////////////

        public DateTime EndTime
        {
            get;
            set;
        }

        public DateTime StartTime
        {
            get;
            set;
        }

        public bool IncludePreviousKeyFrame
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so it has a third, unset state besides true and false.
        /// </summary>
        public bool? Lost
        {
            get;
            set;
        }

        /// <summary>
        /// Not serialized, so it always reads false after an XML round trip.
        /// </summary>
        [XmlIgnore]
        public bool ResumeDownload
        {
            get;
            set;
        }

        /////////////////////////////////////////////////////////////////
        
        public VideoFileSearchCriteria(Guid sourceColl, StreamSourceFilter filter = null) : base(sourceColl, filter)
        {
            // These defaults span the whole DateTime range. The parameterless constructor sets
            // none of them, so both times stay at DateTime.MinValue and IncludePreviousKeyFrame
            // stays false until XML fills them.
            StartTime = DateTime.MinValue;
            EndTime = DateTime.MaxValue;
            IncludePreviousKeyFrame = true;
        }

        /// <summary>
        /// Needed for XML serialization.
        /// </summary>
        // ReSharper disable once UnusedMember.Local
        internal VideoFileSearchCriteria() : base(Guid.Empty)
        {
        }

        /////////////////////////////////////////////////////////////////

        public void SetStartTimeRange(DateTime startTime, DateTime endTime)
        {
            // Both bounds are stored as given; nothing checks that startTime comes before endTime.
            StartTime = startTime;
            EndTime = endTime;
        }

        public override string ToString()
        {
            return string.Format("Start:{0} End:{1} Asc:{2} Coll:{3} Filter:{4}", Utilities.ToLogTime(StartTime), 
                Utilities.ToLogTime(EndTime), DateTimeAscending, SourceCollection, Filter);
        }
    }
}
