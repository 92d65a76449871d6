using System;
using System.Globalization;
using System.IO;
using System.Text;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.StreamManagement.Playback
{
    /// <summary>
    /// Result of a file header request
    /// </summary>
    public class FileHeaderResult
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="encoderName"></param>
        /// <param name="encoderGuid"></param>
        /// <param name="timezone"></param>
        /// <param name="watermarkInfo"></param>
        /// <param name="fileSize"></param>
        public FileHeaderResult(DateTime startTime, DateTime endTime, string encoderName, Guid encoderGuid, OCTimeZoneInfo timezone, WatermarkHeader watermarkInfo, long fileSize)
        {
            StartTime = startTime;
            EndTime = endTime;
            EncoderName = encoderName;
            EncoderGuid = encoderGuid;
            Timezone = timezone;
            WatermarkInfo = watermarkInfo;
            FileSize = fileSize;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">The <see cref="FileHeaderResult"/> to copy</param>
        public FileHeaderResult(FileHeaderResult other)
        {
            StartTime = other.StartTime;
            EndTime = other.EndTime;
            EncoderName = other.EncoderName;
            EncoderGuid = other.EncoderGuid;
            Timezone = other.Timezone;
            WatermarkInfo = other.WatermarkInfo;
            FileSize = other.FileSize;
            CollectionGuid = other.CollectionGuid;
            CollectionName = other.CollectionName;
            UsageGuid = other.UsageGuid;
            OriginGuid = other.OriginGuid;
            MediaTypeGuid = other.MediaTypeGuid;
            ProtectionStatus = other.ProtectionStatus;
            ProtectionEndDate = other.ProtectionEndDate;
            InfiniteProtection = other.InfiniteProtection;
            IsStreamEncrypted = other.IsStreamEncrypted;
            ThirdPartyWatermarkingType = other.ThirdPartyWatermarkingType;
        }

        #endregion

        internal static class MessageKeys
        {
            public const string BeginDate = "StartTime";
            public const string CollectionGuid = "CollectionGuid";
            public const string CollectionName = "CollectionName";
            public const string EncoderGuid = "EncoderGuid";
            public const string EncoderName = "EncoderName";
            public const string EncryptionData = "EncryptionData";
            public const string EncryptionKey = "EncryptionKey";
            public const string EncryptionType = "EncryptionType";
            public const string Enddate = "EndTime";
            public const string IsWatermarked = "IsWatermarked";
            public const string ThirdPartyWatermarking = "TPWatermarking";
            public const string IsStreamEncrypted = "IsStreamEncrypted";
            public const string MediaTypeGuid = "MediaTypeGuid";
            public const string OriginGuid = "OriginGuid";
            public const string ProtectionStatus = "ProtectionStatus";
            public const string ProtectionEndDate = "ProtectionEndDate";
            public const string InfiniteProtection = "InfiniteProtection";
            public const string TimeZoneBias = "TimeZoneBias";
            public const string TimeZoneDlBias = "TimeZoneDlBias";
            public const string TimeZoneDlDate = "TimeZoneDlDate";
            public const string TimeZoneIndex = "TimeZoneIndex";
            public const string TimeZoneStdBias = "TimeZoneStdBias";
            public const string TimeZoneStdDate = "TimeZoneStdDate";
            public const string UsageGuid = "UsageGuid";
            public const string FileSize = "FileSize";
            public const int LegacyKeyNumbers = 14;
            public const int NStreamKeyNumbers = 23;
            public const int FusionStreamKeyNumbers = 24;
            public const int BoschWatermarkingKeyNumbers = 25;
        }

        #region Properties

        /// <summary>
        /// Gets the collection guid where the header data belongs to
        /// </summary>
        public Guid CollectionGuid { get; set; }

        /// <summary>
        /// Gets the collection name where the header data belongs to
        /// </summary>
        public string CollectionName { get; set; }

        /// <summary>
        /// Gets the encoder guid 
        /// </summary>
        public Guid EncoderGuid { get; set; }

        /// <summary>
        /// Gets the encoder name
        /// </summary>
        public string EncoderName { get; set; }

        /// <summary>
        /// Gets the end date of the header data set
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets the media type guid where the header data belongs to
        /// </summary>
        public Guid MediaTypeGuid { get; set; }

        /// <summary>
        /// Gets the origin GUID where the header data belongs to
        /// </summary>
        public Guid OriginGuid { get; set; }

        /// <summary>
        /// Gets the start date of the header data set
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets the protection end date
        /// </summary>
        public DateTime ProtectionEndDate { get; set; }

        /// <summary>
        /// Gets the protection status
        /// </summary>
        public int ProtectionStatus { get; set; }

        /// <summary>
        /// Gets a value indicating whether the protection is infinite
        /// </summary>
        public bool InfiniteProtection { get; set; }

        /// <summary>
        /// Gets the timezone associated to this timeline
        /// </summary>
        public OCTimeZoneInfo Timezone { get; set; }

        /// <summary>
        /// Gets the usage GUID where the header data belongs to
        /// </summary>
        public Guid UsageGuid { get; set; }

        /// <summary>
        /// Gets the watermark information associated to this timeline
        /// </summary>
        public WatermarkHeader WatermarkInfo { get; set; }

        /// <summary>
        /// Gets the third party watermarking type associated to this timeline
        /// </summary>
        public ushort ThirdPartyWatermarkingType { get; set; }

        /// <summary>
        /// Gets the file size
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// Gets a value indicating whether the stream is encrypted or not.
        /// </summary>
        public bool IsStreamEncrypted { get; set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Deserialize a string message into a <see cref="FileHeaderResult"/>
        /// </summary>
        /// <param name="message">Message to be deserialized into a <see cref="FileHeaderResult"/></param>
        /// <param name="version">The version of the message to deserialize</param>
        /// <returns>A <see cref="FileHeaderResult"/></returns>
        public static FileHeaderResult Deserialize(String message, Version version)
        {
            var reader = new StringReader(message);

            DateTime startTime = reader.GetDateTimeValue(MessageKeys.BeginDate);
            DateTime endTime = reader.GetDateTimeValue(MessageKeys.Enddate);

            string encoderName = reader.GetStringValue(MessageKeys.EncoderName);
            Guid encoderGuid = reader.GetGuidValue(MessageKeys.EncoderGuid);

            OCTimeZoneInfo timezone = new OCTimeZoneInfo();
            timezone.TimezoneIndex = UInt64.Parse(reader.GetStringValue(MessageKeys.TimeZoneIndex));
            timezone.Bias = reader.GetInt32Value(MessageKeys.TimeZoneBias);
            timezone.StandardBias = reader.GetInt32Value(MessageKeys.TimeZoneStdBias);
            timezone.DayLightBias = reader.GetInt32Value(MessageKeys.TimeZoneDlBias);
            timezone.StandardDate = ConvertToSystemTime(reader.GetBytes(MessageKeys.TimeZoneStdDate));
            timezone.DaylightDate = ConvertToSystemTime(reader.GetBytes(MessageKeys.TimeZoneDlDate));

            bool isWatermarked = reader.GetBooleanValue(MessageKeys.IsWatermarked);
            WatermarkHeader watermarkInfo = new WatermarkHeader(reader.GetBytes(MessageKeys.EncryptionKey), (short)reader.GetInt32Value(MessageKeys.EncryptionType), reader.GetBytes(MessageKeys.EncryptionData));
            if (!isWatermarked)
            {
                watermarkInfo = WatermarkHeader.NotWatermarked;
            }
            FileHeaderResult result = new FileHeaderResult(startTime, endTime, encoderName, encoderGuid, timezone, watermarkInfo, 0);

            if (version >= FeatureVersions.NStream)
            {
                //// NStream file need to read collection infos.
                result.CollectionName = reader.GetStringValue(MessageKeys.CollectionName);
                result.CollectionGuid = reader.GetGuidValue(MessageKeys.CollectionGuid);
                result.UsageGuid = reader.GetGuidValue(MessageKeys.UsageGuid);
                result.OriginGuid = reader.GetGuidValue(MessageKeys.OriginGuid);
                result.MediaTypeGuid = reader.GetGuidValue(MessageKeys.MediaTypeGuid);
                result.ProtectionStatus = reader.GetInt32Value(MessageKeys.ProtectionStatus);
                result.ProtectionEndDate = reader.GetDateTimeValue(MessageKeys.ProtectionEndDate);
                result.InfiniteProtection = reader.GetBooleanValue(MessageKeys.InfiniteProtection);
                result.FileSize = reader.GetInt64Value(MessageKeys.FileSize);
            }

            if (version >= FeatureVersions.StreamEncryption)
            {
                //// StreamEncryption version adds a flag to indicate if stream is encrypted.
                result.IsStreamEncrypted = reader.GetBooleanValue(MessageKeys.IsStreamEncrypted);
            }

            if (version >= FeatureVersions.BoschWatermarking)
            {
                //// Third party watermarking type
                result.ThirdPartyWatermarkingType = (ushort)reader.GetInt32Value(MessageKeys.ThirdPartyWatermarking);
            }

            return result;
        }

        /// <summary>
        /// Serialize a <see cref="FileHeaderResult"/> into a string
        /// </summary>
        /// <param name="version">The version of the message to serialize</param>
        /// <returns>A string representing the <see cref="FileHeaderResult"/></returns>
        public String Serialize(Version version)
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.BeginDate, StartTime.ToString("yyyy-MM-ddTHH:mm:ss.ffff", CultureInfo.InvariantCulture));
            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.Enddate, EndTime.ToString("yyyy-MM-ddTHH:mm:ss.ffff", CultureInfo.InvariantCulture));
            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.EncoderName, EncoderName);
            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.EncoderGuid, EncoderGuid);

            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.TimeZoneIndex, Timezone.TimezoneIndex);
            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.TimeZoneBias, Timezone.Bias);
            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.TimeZoneStdBias, Timezone.StandardBias);
            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.TimeZoneDlBias, Timezone.DayLightBias);
            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.TimeZoneStdDate, Convert.ToBase64String(ConvertToBytes(Timezone.StandardDate)));
            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.TimeZoneDlDate, Convert.ToBase64String(ConvertToBytes(Timezone.DaylightDate)));

            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.IsWatermarked, WatermarkInfo.IsWatermarked);
            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.EncryptionKey, WatermarkInfo.PublicKey != null ? Convert.ToBase64String(WatermarkInfo.PublicKey) : String.Empty);
            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.EncryptionType, WatermarkInfo.EncryptionType);
            builder.AppendFormat("{0}: {1} \r\n", MessageKeys.EncryptionData, WatermarkInfo.EncryptionData != null ? Convert.ToBase64String(WatermarkInfo.EncryptionData) : String.Empty);

            if (version >= FeatureVersions.NStream)
            {
                //// Nstream, collection infos are returned back
                builder.AppendFormat("{0}: {1} \r\n", MessageKeys.CollectionName, CollectionName);
                builder.AppendFormat("{0}: {1} \r\n", MessageKeys.CollectionGuid, CollectionGuid);
                builder.AppendFormat("{0}: {1} \r\n", MessageKeys.UsageGuid, UsageGuid);
                builder.AppendFormat("{0}: {1} \r\n", MessageKeys.OriginGuid, OriginGuid);
                builder.AppendFormat("{0}: {1} \r\n", MessageKeys.MediaTypeGuid, MediaTypeGuid);
                builder.AppendFormat("{0}: {1} \r\n", MessageKeys.ProtectionStatus, ProtectionStatus);
                builder.AppendFormat("{0}: {1} \r\n", MessageKeys.ProtectionEndDate, ProtectionEndDate.ToString("yyyy-MM-ddTHH:mm:ss.ffff", CultureInfo.InvariantCulture));
                builder.AppendFormat("{0}: {1} \r\n", MessageKeys.InfiniteProtection, InfiniteProtection);
                builder.AppendFormat("{0}: {1} \r\n", MessageKeys.FileSize, FileSize);
            }

            if (version >= FeatureVersions.StreamEncryption)
            {
                //// StreamEncryption version flag to indicate if stream is encrypted.
                builder.AppendFormat("{0}: {1} \r\n", MessageKeys.IsStreamEncrypted, IsStreamEncrypted);
            }

            if (version >= FeatureVersions.BoschWatermarking)
            {
                //// Third party watermarking type
                builder.AppendFormat("{0}: {1} \r\n", MessageKeys.ThirdPartyWatermarking, ThirdPartyWatermarkingType);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Gets a representation of the <see cref="FileHeaderResult"/> instance.
        /// </summary>
        /// <returns>Returns a string containing a representation of this instance.</returns>
        public override string ToString()
        {
            return string.Format("Start:{0} End:{1} Size:{5} EncName:{2} WM:{3} CollName:{4} Protect:{6}",
                Utils.Utilities.ToLogTime(StartTime, true),
                Utils.Utilities.ToLogTime(EndTime, true),
                EncoderName,
                WatermarkInfo.IsWatermarked,
                CollectionName,
                FileSize,
                ProtectionStatus);
        }

        private static byte[] ConvertToBytes(ushort[] systemTime)
        {
            return new byte[]
            {
                BitConverter.GetBytes(systemTime[0])[0], BitConverter.GetBytes(systemTime[0])[1],
                BitConverter.GetBytes(systemTime[1])[0], BitConverter.GetBytes(systemTime[1])[1],
                BitConverter.GetBytes(systemTime[2])[0], BitConverter.GetBytes(systemTime[2])[1],
                BitConverter.GetBytes(systemTime[3])[0], BitConverter.GetBytes(systemTime[3])[1],
                BitConverter.GetBytes(systemTime[4])[0], BitConverter.GetBytes(systemTime[4])[1],
                BitConverter.GetBytes(systemTime[5])[0], BitConverter.GetBytes(systemTime[5])[1],
                BitConverter.GetBytes(systemTime[6])[0], BitConverter.GetBytes(systemTime[6])[1],
                BitConverter.GetBytes(systemTime[7])[0], BitConverter.GetBytes(systemTime[7])[1]
            };
        }

        private static ushort[] ConvertToSystemTime(byte[] systemTime)
        {
            return new ushort[]
            {
                BitConverter.ToUInt16(systemTime, 0),
                BitConverter.ToUInt16(systemTime, 2),
                BitConverter.ToUInt16(systemTime, 4),
                BitConverter.ToUInt16(systemTime, 6),
                BitConverter.ToUInt16(systemTime, 8),
                BitConverter.ToUInt16(systemTime, 10),
                BitConverter.ToUInt16(systemTime, 12),
                BitConverter.ToUInt16(systemTime, 14)
            };
        }
        #endregion Methods
    }
}
