// Stand-in for the media archive reader (the framework's file format library is not here): one archive (.g64) file, as
// a container lists it or as a plain file describes itself.
using System;

namespace Lantedor.Video.IO
{
    public interface IArchiveFileInfo
    {
        string FileName { get; }

        DateTime StartTime { get; }

        DateTime EndTime { get; }

        /// <summary>
        /// The number of the UniqueSource the file belongs to.
        /// </summary>
        int SourceId { get; }

        bool Watermarked { get; }

        bool ThirdPartyWatermarked { get; }

        bool Encrypted { get; }

        /// <summary>
        /// The time zone the file was recorded in, or null when it gives none.
        /// </summary>
        TimeZoneInfo TimeZone { get; }
    }
}
