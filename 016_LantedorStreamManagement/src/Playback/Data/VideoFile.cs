using System;
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// A recorded video file of a source: the time range it covers and whether it was lost.
    /// </summary>
    [DataContract]
    public class VideoFile : ArchiverPersistenceData<VideoFile>
    {
        [DataMember]
        public DateTime StartTime { get; set; }

        [DataMember]
        public DateTime EndTime { get; set; }

        [DataMember]
        public bool Lost { get; set; }
    }
}
