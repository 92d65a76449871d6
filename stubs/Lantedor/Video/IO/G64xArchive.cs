// Stand-in for the media archive reader (the framework's file format library is not here): the kinds of archive and
// the description of an archive file, shared by G64xArchiveFile (containers) and plain archive files.
using System;

namespace Lantedor.Video.IO
{
    public static class G64xArchive
    {
        /// <summary>
        /// The kinds of archive a container can hold.
        /// </summary>
        public static class ArchiveType
        {
            /// <summary>
            /// A plain archive (.g64) file.
            /// </summary>
            public static readonly Guid G64File = new Guid("5c0d7a8e-2f1b-4d53-9a4e-3c6f1b2d0a64");
        }

        /// <summary>
        /// An archive file of a container, or the description of a plain archive file.
        /// </summary>
        public sealed class ArchiveFileInfo : IArchiveFileInfo
        {
            public ArchiveFileInfo(string fileName, DateTime startTime, DateTime endTime, int sourceId, bool watermarked, short thirdPartyWatermarkType, bool encrypted, TimeZoneInfo timeZone)
            {
                FileName = fileName;
                StartTime = startTime;
                EndTime = endTime;
                SourceId = sourceId;
                Watermarked = watermarked;
                ThirdPartyWatermarkType = thirdPartyWatermarkType;
                Encrypted = encrypted;
                TimeZone = timeZone;
            }

            public string FileName { get; }

            public DateTime StartTime { get; }

            public DateTime EndTime { get; }

            public int SourceId { get; }

            public bool Watermarked { get; }

            /// <summary>
            /// The third-party watermarking method, 0 for none.
            /// </summary>
            public short ThirdPartyWatermarkType { get; }

            public bool ThirdPartyWatermarked => ThirdPartyWatermarkType != 0;

            public bool Encrypted { get; }

            public TimeZoneInfo TimeZone { get; }
        }
    }
}
