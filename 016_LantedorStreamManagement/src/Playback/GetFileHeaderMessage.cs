using System;
using System.Globalization;
using System.IO;
using System.Text;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Implementations;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.StreamManagement.Playback
{
    /// <summary>
    /// A class to define the options to request an header for a file
    /// </summary>
    public class GetFileHeaderMessage : ArchiverRequestMessage
    {
        /// <summary>
        /// Format used to serialize the dates of the message
        /// </summary>
        public const string DateTimeStringFormat = "yyyy-MM-ddTHH:mm:ss.ffff";

        private const string SerializeFormat = "{0}: {1} \r\n";

        private static class MessageKeys
        {
            public const string BeginDate = "begin";
            public const string Enddate = "end";
            public const string CameraGuid = "camera";
            public const string EncoderGuid = "enc";
            public const string UsageGuid = "usage";
            public const string OriginGuid = "origin";
            public const string MediaTypeGuid = "mediaType";
            public const string OriginType = "originType";
            /// <summary>
            /// Flag indicating if first frame of response should be the key frame just before the requested 'begin', or the frame at the requested 'begin' directly.
            /// </summary>
            public const string IncludeKeyFrame = "IncludeKeyFrame";
        }

        #region Properties
        /// <summary>
        ///  Gets start date
        /// </summary>
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// Gets end date
        /// </summary>
        public DateTime EndTime { get; private set; }

        /// <summary>
        /// Gets camera guid
        /// </summary>
        public Guid CameraGuid { get; private set; }

        /// <summary>
        /// Gets the encoder guid
        /// </summary>
        public Guid EncoderGuid { get; private set; }

        /// <summary>
        /// Gets the usage guid
        /// </summary>
        public Guid UsageGuid { get; private set; }

        /// <summary>
        /// Gets the origin guid
        /// </summary>
        public Guid OriginGuid { get; private set; }

        /// <summary>
        /// Gets the media type Guid
        /// </summary>
        public Guid MediaTypeGuid { get; private set; }

        /// <summary>
        /// Gets the type of origin
        /// </summary>
        public OriginType OriginType { get; private set; }

        /// <summary>
        /// Gets a value indicating that the response should start with the last key frame before the requested 'Begin', or the frame matching the requested 'Begin'.
        /// </summary>
        public bool IncludePreviousKeyFrame { get; private set; }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="cameraGuid"></param>
        /// <param name="includePreviousKeyFrame"></param>
        public GetFileHeaderMessage(DateTime startTime, DateTime endTime, Guid cameraGuid, bool includePreviousKeyFrame = true)
            : this(startTime, endTime, cameraGuid, Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty, OriginType.Unknown, includePreviousKeyFrame)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="cameraGuid"></param>
        /// <param name="encoderGuid"></param>
        /// <param name="usageGuid"></param>
        /// <param name="originGuid"></param>
        /// <param name="mediaType"></param>
        /// <param name="originType"></param>
        /// <param name="includePreviousKeyFrame"></param>
        public GetFileHeaderMessage(DateTime startTime, DateTime endTime, Guid cameraGuid, Guid encoderGuid, Guid usageGuid, Guid originGuid, Guid mediaType, OriginType originType, bool includePreviousKeyFrame = true)
            : base(ArchiverRequestType.GetEncryption)
        {
            StartTime = startTime;
            EndTime = endTime;
            CameraGuid = cameraGuid;
            EncoderGuid = encoderGuid;
            UsageGuid = usageGuid;
            OriginGuid = originGuid;
            MediaTypeGuid = mediaType;
            OriginType = originType;
            IncludePreviousKeyFrame = includePreviousKeyFrame;
        }
        #endregion Constructor

        #region Methods
        internal static GetFileHeaderMessage InternalDeserialize(String message, Version version)
        {
            var reader = new StringReader(message);

            DateTime startTime = reader.GetDateTimeValue(MessageKeys.BeginDate);
            DateTime endTime = reader.GetDateTimeValue(MessageKeys.Enddate);

            Guid camera = reader.GetGuidValue(MessageKeys.CameraGuid);
            Guid encoder = Guid.Empty;
            Guid usage = Guid.Empty;
            Guid origin = Guid.Empty;
            Guid mediaType = Guid.Empty;
            OriginType originType = OriginType.Unknown;
            bool includePreviousKeyFrame = true;

            if (version != null && version >= FeatureVersions.NStream)
            {
                encoder = reader.GetGuidValue(MessageKeys.EncoderGuid);
                usage = reader.GetGuidValue(MessageKeys.UsageGuid);
                origin = reader.GetGuidValue(MessageKeys.OriginGuid);
                mediaType = reader.GetGuidValue(MessageKeys.MediaTypeGuid);
                originType = (OriginType)reader.GetInt32Value(MessageKeys.OriginType);
            }

            if (version != null && version >= FeatureVersions.StreamEncryption)
            {
                includePreviousKeyFrame = reader.GetBooleanValue(MessageKeys.IncludeKeyFrame);
            }

            return new GetFileHeaderMessage(startTime, endTime, camera, encoder, usage, origin, mediaType, originType, includePreviousKeyFrame);
        }

        internal static String InternalSerialize(GetFileHeaderMessage request, Version version)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat(SerializeFormat, MessageKeys.BeginDate, request.StartTime.ToString(DateTimeStringFormat, CultureInfo.InvariantCulture));
            builder.AppendFormat(SerializeFormat, MessageKeys.Enddate, request.EndTime.ToString(DateTimeStringFormat, CultureInfo.InvariantCulture));
            builder.AppendFormat(SerializeFormat, MessageKeys.CameraGuid, request.CameraGuid);

            if (version != null && version >= FeatureVersions.NStream)
            {
                builder.AppendFormat(SerializeFormat, MessageKeys.EncoderGuid, request.EncoderGuid);
                builder.AppendFormat(SerializeFormat, MessageKeys.UsageGuid, request.UsageGuid);
                builder.AppendFormat(SerializeFormat, MessageKeys.OriginGuid, request.OriginGuid);
                builder.AppendFormat(SerializeFormat, MessageKeys.MediaTypeGuid, request.MediaTypeGuid);
                builder.AppendFormat(SerializeFormat, MessageKeys.OriginType, (int)request.OriginType);
            }

            if (version != null && version >= FeatureVersions.StreamEncryption)
            {
                builder.AppendFormat(SerializeFormat, MessageKeys.IncludeKeyFrame, request.IncludePreviousKeyFrame);
            }

            return builder.ToString();
        }

        #endregion Methods
    }
}
