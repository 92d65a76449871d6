namespace Lantedor.VideoSurveillance.Interfaces.Video
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;

    using Lantedor.Platform.Interfaces.Video;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Utils;
    using Lantedor.Video;
    using Lantedor.Video.IO;
    using Lantedor.VideoSurveillance.Common;

    using G64xArchive = Lantedor.Video.IO.G64xArchive;

    #region VideoFile

    /// <summary>
    /// Defines a video file contained in a media archive
    /// </summary>
    [DataContract]
    public class VideoFile : IVideoFile, IComparable
    {
        /// <summary>
        /// Set to true only as the last step of RetrieveInformation, so any exception during
        /// parsing leaves the file invalid.
        /// </summary>
        [DataMember]
        private bool m_isValid;

        [DataMember]
        private readonly string m_filePath = string.Empty;

        [DataMember]
        private string m_fileUrl = string.Empty;

        [DataMember]
        private DateTime m_startTime = DateTime.MinValue;

        [DataMember]
        private DateTime m_endTime = DateTime.MinValue;

        [DataMember]
        private string m_cameraName = string.Empty;

        [DataMember]
        private bool m_watermarked;

        [DataMember]
        private bool m_thirdPartyWatermarked;

        [DataMember]
        private bool m_encrypted;

        [DataMember]
        private Guid m_archiveType = Guid.Empty;

        [DataMember]
        private Guid m_entityId = Guid.Empty;

        [DataMember]
        private string m_specificData = string.Empty;

        /// <summary>
        /// Size and write time are not data members, so after deserialization they hold 0 and
        /// DateTime.MinValue and CheckFileIntegrity returns false for any file with content.
        /// </summary>
        private long m_fileSize;

        private DateTime m_lastFileWriteTime;

        /// <summary>
        /// Time zone is not serialized directly; it goes through its serialized string form.
        /// </summary>
        private TimeZoneInfo m_timeZone;

        /// <summary>
        /// Serializes the time zone as a string through TimeZone, so a missing zone is written as
        /// the local zone and read back as a concrete zone, not null.
        /// </summary>
        [DataMember]
        private string _timeZoneSerialized
        {
            get { return TimeZone.ToSerializedString(); }
            set 
            {
                // FromSerializedString throws on malformed input, which makes deserialization
                // fail.
                m_timeZone = TimeZoneInfo.FromSerializedString(value);
            }
        }

        [DataMember]
        private readonly List<UniqueSource> m_sources = new List<UniqueSource>();

        /// <summary>
        /// Holds the inner files of a container archive, or a single entry built from the file's
        /// own header for a plain archive file.
        /// </summary>
        [DataMember]
        private readonly List<IArchiveFileInfo> m_g64fileList = new List<IArchiveFileInfo>();

        /// <summary>
        /// Plain archive extensions are all supported media extensions minus the container ones, so
        /// a given extension is accepted by at most one of IsValidVideoFile and IsValidMediaFile.
        /// </summary>
        private static readonly string[] G64FileExtensions = GlobalDefinitions.SupportedMediaExtensions
                                                                              .Except(GlobalDefinitions.FileContainerMediaExtensions)
                                                                              .ToArray();

        private string m_metadata;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filepath">the file path.</param>
        /// <param name="canThrow">whether or not to search throw exception or not.</param>
        public VideoFile(string filepath, bool canThrow = false)
        {
            // Only a throwing caller gets an error for an empty path; otherwise the object is
            // created and simply stays invalid.
            if (canThrow && string.IsNullOrEmpty(filepath))
            {
                throw new Exception("Null or empty filename");
            }

            m_filePath = filepath;
            m_isValid = false;
            m_cameraName = string.Empty;
            m_endTime = DateTime.MinValue;
            m_startTime = DateTime.MinValue;
            m_watermarked = false;
            m_encrypted = false;

            // Parsing errors are swallowed unless canThrow is set; callers must then check
            // IsValid() before trusting the other properties.
            try
            {
                RetrieveInformation();
            }
            catch (Exception)
            {
                if (canThrow)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Default constructor used in serialization only
        /// </summary>
        private VideoFile()
        {
        }

        /// <summary>
        /// Returns the last file write time.
        /// </summary>
        /// <value>The last file write time.</value>
        public DateTime LastFileWriteTime
        {
            get
            {
                return m_lastFileWriteTime;
            }
        }

        /// <summary>
        /// Returns the time zone based on the first file found in G64s, default to local.
        /// </summary>
        public TimeZoneInfo TimeZone
        {
            get
            {
                // Falls back to the local time zone when the file gave none, so this never returns
                // null.
                return m_timeZone ?? TimeZoneInfo.Local;
            }
        }

        /// <summary>
        /// Is video encrypted
        /// </summary>
        /// <value></value>
        public bool Encrypted
        {
            get { return m_encrypted; }
        }

        /// <summary>
        /// Size of the file
        /// </summary>
        public long FileSize
        {
            get
            {
                return m_fileSize;
            }
        }

        #region IVideoFile Members

        /// <summary>
        /// Gets the physical path of the file.
        /// </summary>
        /// <value></value>
        public string FilePath
        {
            get { return m_filePath; }
        }

        /// <summary>
        /// Gets or sets the name of the source video that matches this file.
        /// </summary>
        /// <value></value>
        public string FileUrl
        {
            get
            {
                return m_fileUrl;
            }

            set
            {
                m_fileUrl = value;
            }
        }

        /// <summary>
        /// Gets the video start time.
        /// </summary>
        /// <value>It is DateTime.MinValue if this file has never been read
        /// by a VideoDocumentReader.</value>
        public DateTime StartTime
        {
            get { return m_startTime; }
        }

        /// <summary>
        /// Gets the video end time.
        /// </summary>
        /// <value>It is DateTimeMinValue if this file has never been read
        /// by a VideoDocumentReader.</value>
        public DateTime EndTime
        {
            get { return m_endTime; }
        }

        /// <summary>
        /// Gets the name of the source of this file (or camera name).
        /// </summary>
        /// <value></value>
        public string CameraName
        {
            get { return m_cameraName; }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating if the file is an encrypted GEK file
        /// </summary>
        /// <value></value>
        public bool IsGekFile { get; set; }

        /// <summary>
        /// Is the video watermarked
        /// </summary>
        public bool Watermarked
        {
            get { return m_watermarked; }
        }

        /// <summary>
        /// Gets a boolean value indicating if the file has third-party watermarking
        /// </summary>
        /// <value></value>
        public bool UsesThirdPartyWatermarkingValidation
        {
            get { return m_thirdPartyWatermarked; }
        }

        /// <summary>
        /// Gets the detected G64x archive type
        /// </summary>
        public Guid ArchiveType
        {
            get { return m_archiveType; }
        }

        /// <summary>
        /// Gets the detected G64x archive entityId
        /// </summary>
        public Guid EntityId
        {
            get { return m_entityId; }
        }

        /// <summary>
        /// Gets the detected G64x archive specific data
        /// </summary>
        public string SpecificData
        {
            get { return m_specificData; }
        }

        /// <summary>
        /// Gets the detected G64x archive metadata
        /// </summary>
        public string Metadata
        {
            get { return m_metadata; }
        }

        /// <summary>
        /// Gets the unique sources found in the file
        /// </summary>
        public IEnumerable<UniqueSource> UniqueSources
        {
            get { return m_sources; }
        }

        #region IComparable Members

        /// <summary>
        /// Compares VideoFile and IVideoFile
        /// </summary>
        /// <param name="value">VideoFile or IVideoFile</param>
        /// <returns>
        /// A positive value if this VideoFile &gt; value provided
        /// 0 if this VideoFile == value provided
        /// A negative value if this VideoFile &lt; value provided
        /// </returns>
        public int CompareTo(object value)
        {
            // A null value sorts before every file; comparing with anything that is not a
            // VideoFile throws.
            if (value == null)
            {
                return 1;
            }

            if (!(value is VideoFile))
            {
                throw new ArgumentException("value");
            }

            var video = (VideoFile)value;
            // Ordinal comparison, so paths differing only in letter case are ordered and not
            // treated as equal.
            return string.Compare(FilePath, video.FilePath, StringComparison.Ordinal);
        }

        #endregion

        /// <summary>
        /// Returns if filename is valid for a VideoFile
        /// </summary>
        /// <param name="filename">Filename to verify.</param>
        /// <returns>True if filename is valid</returns>
        public static bool IsValidFilename(string filename)
        {
            // Accepts plain archive, container media and encrypted files; only the first two check
            // for invalid path characters.
            return IsValidVideoFile(filename) || IsValidMediaFile(filename) || IsValidEncryptedVideoFile(filename);
        }

        /// <summary>
        /// Returns if file is valide video archive file.
        /// </summary>
        /// <param name="filename">Filename to validate.</param>
        /// <returns>True if file is valide video archive file.</returns>
        public static bool IsValidVideoFile(string filename)
        {
            // validate that file contains no illegal characters
            if (string.IsNullOrEmpty(filename) || filename.IndexOfAny(Path.GetInvalidPathChars()) != -1)
            {
                return false;
            }

            // validate that path is valid
            try
            {
                // Called only for its exception; a path GetFullPath rejects makes the name
                // invalid.
                Path.GetFullPath(filename);
            }
            catch (Exception)
            {
                return false;
            }

            // validate on extension
            var extension = Path.GetExtension(filename);
            if (!string.IsNullOrEmpty(extension))
            {
                // ToLower uses the current culture; the extension lists are compared lower-case.
                extension = extension.ToLower();
                return G64FileExtensions.Contains(extension);
            }

            return false;
        }

        /// <summary>
        /// Returns if file is valid encrypted video file.
        /// </summary>
        /// <param name="filename">Filename to validate.</param>
        /// <returns>True if file is valid encrypted video file.</returns>
        public static bool IsValidEncryptedVideoFile(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            var extension = Path.GetExtension(filename);
            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }

            extension = extension.ToLower();
            // Only the extension is checked; the path itself is not validated as in the other two
            // checks.
            return extension == ".gek";
        }

        /// <summary>
        /// Returns if file is valid media file.
        /// </summary>
        /// <param name="filename">Filename to verify.</param>
        /// <returns>True if file is valid media file.</returns>
        public static bool IsValidMediaFile(string filename)
        {
            if (string.IsNullOrEmpty(filename) || filename.IndexOfAny(Path.GetInvalidPathChars()) != -1)
            {
                return false;
            }

            // validate that path is valid
            try
            {
                Path.GetFullPath(filename);
            }
            catch (Exception)
            {
                return false;
            }

            // validate on extension
            var extension = Path.GetExtension(filename);
            if (!string.IsNullOrEmpty(extension))
            {
                extension = extension.ToLower();
                return GlobalDefinitions.FileContainerMediaExtensions.Contains(extension);
            }

            return false;
        }

        /// <summary>
        /// Determine if VideoFile has been properly parsed.
        /// </summary>
        /// <returns>True if VideoFile is valid otherwise false.</returns>
        public bool IsValid()
        {
            return m_isValid;
        }

        /// <summary>
        /// Returns source name
        /// </summary>
        /// <param name="guidSource">Source id</param>
        /// <returns>Source name</returns>
        public string GetMediaSourceName(Guid guidSource)
        {
            var sourceName = string.Empty;
            // Returns the name of the first source in that collection; an unknown id gives an
            // empty string, never null.
            var source = m_sources.FirstOrDefault(x => x.Collection == guidSource);
            if (source != null)
            {
                sourceName = source.CollectionName;
            }

            return sourceName;
        }

        /// <summary>
        /// Returns g64 files list.
        /// </summary>
        /// <returns>G64 files.</returns>
        public List<IArchiveFileInfo> GetG64Files()
        {
            // Returns the internal list itself, not a copy; changes made by callers alter this
            // object.
            return m_g64fileList;
        }

        #endregion

        /// <summary>
        /// To determine if the file is modified.
        /// </summary>
        /// <returns></returns>
        public bool CheckFileIntegrity()
        {
            // Any error reading the file, such as lack of access, is reported as "modified"
            // instead of being thrown.
            try
            {
                if (!File.Exists(FilePath))
                {
                    return false;
                }

                var fileInfo = new FileInfo(FilePath);
                // The file counts as unchanged only if both its length and its UTC last write time
                // match the values read at parse time.
                return (fileInfo.Length == m_fileSize && fileInfo.LastWriteTimeUtc == m_lastFileWriteTime);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the time zone of the first inner file belonging to the first source of the given
        /// collection; falls back to TimeZone when the collection is empty, unknown or has no file
        /// with a zone.
        /// </summary>
        public TimeZoneInfo GetTimeZone(Guid collection)
        {
            var timezone = TimeZone;

            if (collection != Guid.Empty)
            {
                foreach (var uniqueSource in m_sources)
                {
                    if (uniqueSource.Collection == collection)
                    {
                        foreach (var g64File in m_g64fileList)
                        {
                            if (g64File.SourceId == uniqueSource.Id && g64File.TimeZone != null)
                            {
                                timezone = g64File.TimeZone;
                                break;
                            }
                        }

                        // Only the first source matching the collection is looked at, even if
                        // others share it.
                        break;
                    }
                }
            }

            return timezone;
        }

        /// <summary>
        /// Extracts information about a file.
        /// </summary>
        private void RetrieveInformation()
        {
            if (string.IsNullOrEmpty(m_filePath))
            {
                throw new ArgumentNullException("filepath", "FilePath can't be null or empty");
            }

            if (!File.Exists(m_filePath))
            {
                throw new ArgumentException(string.Format("The file {0} does not exist.", m_filePath));
            }

            // Container media is tested first; the extension sets do not overlap, so the order
            // only sets which branch runs.
            if (IsValidMediaFile(m_filePath))
            {
                // Get files metadata
                using (var archive = ArchiveFile.OpenG64xArchive(m_filePath))
                {
                    m_archiveType = archive.ArchiveType;
                    m_specificData = archive.SpecificData;
                    m_entityId = archive.EntityId;
                    // Lists are appended to, not replaced; this relies on RetrieveInformation
                    // running once per instance.
                    m_sources.AddRange(archive.Sources);
                    m_g64fileList.AddRange(archive.Files);
                    if (m_g64fileList.Count > 0)
                    {
                        // The first inner file decides the whole file's time zone; a null there
                        // leaves TimeZone on the local fallback.
                        m_timeZone = m_g64fileList[0].TimeZone;
                    }

                    m_cameraName = archive.EntityName;
                    m_watermarked = archive.Files.Any(x => x.Watermarked);
                    m_encrypted = archive.Files.Any(x => x.Encrypted);
                    m_thirdPartyWatermarked = archive.Files.Any(x => x.ThirdPartyWatermarked);

                    m_startTime = archive.StartTimeVideo;
                    m_endTime = archive.EndTimeVideo;
                    m_metadata = archive.Metadata;

                    // These checks run after all fields are set, so a rejected archive still
                    // leaves its partial data in place, with IsValid still false.
                    if (!m_g64fileList.Any())
                    {
                        throw new FileFormatException("There is no G64 file inside");
                    }

                    if (!m_sources.Any())
                    {
                        throw new FileFormatException("There is no unique sources to describe the g64 files");
                    }

                    // A missing start or an end of DateTime.MaxValue marks the archive as
                    // unusable.
                    if (m_startTime == DateTime.MinValue || m_endTime == DateTime.MaxValue)
                    {
                        throw new FileFormatException("The start/end time of the file are invalid");
                    }
                }
            }
            else if (IsValidVideoFile(m_filePath)) // Get file informations
            {
                using (var fileFormat = ArchiveFile.OpenG64Archive(m_filePath))
                {
                    // A plain archive file is described as a one-source archive, so callers can
                    // treat both kinds of file alike.
                    m_archiveType = G64xArchive.ArchiveType.G64File;
                    m_specificData = string.Empty;
                    m_entityId = fileFormat.Header.CollectionGuid;
                    m_cameraName = fileFormat.Header.CollectionName;
                    m_watermarked = fileFormat.Header.WatermarkInfo != null && fileFormat.Header.WatermarkInfo.IsWatermarked;
                    m_encrypted = fileFormat.Header.IsEncrypted;
                    m_thirdPartyWatermarked = fileFormat.Header.ThirdPartyWatermarkInfo != null && fileFormat.Header.ThirdPartyWatermarkInfo.IsWatermarked;
                    try
                    {
                        // A header whose time zone cannot be read is tolerated; the local zone is
                        // then used.
                        m_timeZone = fileFormat.Header.TimeZone;
                    }
                    catch { }

                    // Add the unique source
                    m_sources.Add(new UniqueSource(fileFormat.Header.CollectionGuid, fileFormat.Header.EncoderGuid, fileFormat.Header.UsageGuid, fileFormat.Header.OriginGuid, fileFormat.Header.MediaTypeGuid) { Id = 0 });

                    m_startTime = fileFormat.Header.StartTimeUtc ?? DateTime.MinValue;
                    // OLE automation minimum and maximum dates in the header mean "no time" and
                    // are mapped to DateTime.MinValue.
                    if (m_startTime == DateTimeHelper.OleDateTimeMax || m_startTime == DateTimeHelper.OleDateTimeMin)
                    {
                        m_startTime = DateTime.MinValue;
                    }

                    m_endTime = fileFormat.Header.EndTimeUtc ?? DateTime.MinValue;
                    if (m_endTime == DateTimeHelper.OleDateTimeMax || m_endTime == DateTimeHelper.OleDateTimeMin)
                    {
                        m_endTime = DateTime.MinValue;
                    }

                    m_g64fileList.Add(new G64xArchive.ArchiveFileInfo
                        (
                            m_filePath,
                            m_startTime,
                            m_endTime,
                            0,
                            m_watermarked,
                            m_thirdPartyWatermarked ? (short)fileFormat.Header.ThirdPartyWatermarkInfo.WatermarkParams.First().Type : (short)0,
                            m_encrypted,
                            TimeZone
                        ));
                }
            }
            else if (IsValidEncryptedVideoFile(m_filePath))
            {
                // Encrypted files are not opened, so their time range is left fully open, MinValue
                // to MaxValue, and no source or inner file is listed.
                m_startTime = DateTime.MinValue;
                m_endTime = DateTime.MaxValue;
            }
            else
            {
                throw new FormatException("The file is not a valid media file " + m_filePath);
            }

            // Size and UTC write time are recorded last, as the baseline CheckFileIntegrity
            // compares against.
            var file = new FileInfo(FilePath);
            m_fileSize = file.Length;
            m_lastFileWriteTime = file.LastWriteTimeUtc;
            m_isValid = true;
        }
    }

    #endregion
}
