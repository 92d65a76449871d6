// Stand-in for the directory client's camera data (the framework assembly is not here): a time range during which a
// camera's video is blocked from users.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public class CameraBlockingRange
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        /// <summary>
        /// The user level below which the video is blocked.
        /// </summary>
        public int BlockLevel { get; set; }
    }
}
