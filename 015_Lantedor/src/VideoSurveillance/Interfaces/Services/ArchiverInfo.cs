/*
 * Describes one archived source and the files holding its video. ArchiveInfo keeps a list of
 * ArchiveFileInfo entries and widens its own StartTime/EndTime span each time AddArchiveFileInfo
 * appends one. Files added straight through the exposed ArchiveFileInfos list skip that update, so
 * the span only stays in step when AddArchiveFileInfo is used.
 */
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;
    using System.Collections.Generic;

    public sealed class ArchiveFileInfo
    {
        public DateTime EndTime { get; internal set; }

        public string Path { get; private set; }

        public DateTime StartTime { get; internal set; }

        public ArchiveFileInfo(string path, DateTime startTime, DateTime endTime)
        {
            this.Path = path;
            this.StartTime = startTime;
            this.EndTime = endTime;
        }
    }

    public sealed class ArchiveInfo
    {
        private readonly List<ArchiveFileInfo> m_archiveFileInfos = new List<ArchiveFileInfo>();

        public IList<ArchiveFileInfo> ArchiveFileInfos
        {
            get { return this.m_archiveFileInfos; }
        }

        public Guid ArchiverAgentId { get; private set; }

        public Guid ArchiveSourceId { get; private set; }

        public DateTime EndTime { get; set; }

        public Guid SourceId { get; private set; }

        public string SourceName { get; private set; }

        public DateTime StartTime { get; set; }

        public TimeZoneInfo Timezone { get; private set; }

        public ArchiveInfo(Guid sourceId, string sourceName, Guid archiverSourceId, Guid archiverAgentId, TimeZoneInfo timezone)
        {
            this.SourceId = sourceId;
            this.SourceName = sourceName;
            this.ArchiverAgentId = archiverAgentId;
            this.ArchiveSourceId = archiverSourceId;
            this.Timezone = timezone;
        }

        /// <summary>
        /// StartTime begins at DateTime.MinValue, so the first file always sets it, and later files
        /// only move it earlier. EndTime also begins at MinValue, so the first end time wins and
        /// later ones only move it later. For example, adding files 10:00–11:00 and then
        /// 09:00–09:30 gives a span of 09:00–11:00.
        /// </summary>
        public void AddArchiveFileInfo(string path, DateTime startTime, DateTime endTime)
        {
            m_archiveFileInfos.Add(new ArchiveFileInfo(path, startTime, endTime));
            if (startTime < this.StartTime || this.StartTime == DateTime.MinValue)
            {
                this.StartTime = startTime;
            }

            if (endTime > this.EndTime || this.EndTime == DateTime.MaxValue)
            {
                this.EndTime = endTime;
            }
        }
    }
}
