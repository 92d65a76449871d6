using Lantedor.Net.Streaming.Rtcp;
using System;

namespace Lantedor.StreamManagement.Playback.Rtcp
{
    /// <summary>
    /// Stream receiver profile specific extension
    /// </summary>
    public class RtcpFrameInfoExtension : ProfileSpecificExtension
    {
        /// <summary>
        /// Size of data to read in bytes
        /// </summary>
        private const int DataSize = sizeof(bool) + sizeof(uint);

        /// <summary>
        /// Index of bool in array
        /// </summary>
        private const int IsHiddenIndex = 0;

        /// <summary>
        /// Index of int in array
        /// </summary>
        private const int TimestampingFrequencyIndex = sizeof(bool);

        /// <summary>
        /// Unique identifier of message
        /// </summary>
        protected sealed override ushort UniqueTypeIdentifier => 0x1;

        /// <summary>
        /// Gets or sets whether or not the frame is hidden
        /// </summary>
        public bool IsHidden
        {
            get => BitConverter.ToBoolean(Data, IsHiddenIndex);
            set => Data[IsHiddenIndex] = BitConverter.GetBytes(value)[0];
        }

        /// <summary>
        /// Gets or sets Frequency used to generate database timestamps
        /// </summary>
        public uint TimestampingFrequency
        {
            get => BitConverter.ToUInt32(Data, TimestampingFrequencyIndex);
            set
            {
                var bytes = BitConverter.GetBytes(value);
                Data[TimestampingFrequencyIndex + 0] = bytes[0];
                Data[TimestampingFrequencyIndex + 1] = bytes[1];
                Data[TimestampingFrequencyIndex + 2] = bytes[2];
                Data[TimestampingFrequencyIndex + 3] = bytes[3];
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RtcpFrameInfoExtension"/> class.
        /// </summary>
        public RtcpFrameInfoExtension()
        {
            Data = new byte[DataSize];
            Type = UniqueTypeIdentifier;
        }
    }
}
