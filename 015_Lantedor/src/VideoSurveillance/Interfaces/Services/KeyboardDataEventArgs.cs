/*
 * Carries a raw keyboard payload and its stated size. Both are data-contract members, so both are
 * serialized.
 */
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;
    using System.Runtime.Serialization;

    using Lantedor.Serialization;

    /// <summary>
    /// KeyboardDataEventArgs
    /// </summary>
    [DataContract]
    [BackwardCompatibilityIgnore(true)]
    public class KeyboardDataEventArgs : EventArgs
    {
        [DataMember]
        public byte[] Data { get; set; }

        /// <summary>
        /// Stored as given; nothing checks it against Data.Length.
        /// </summary>
        [DataMember]
        public uint DataSize { get; set; }

        public KeyboardDataEventArgs(byte[] data, uint dataSize)
        {
            this.Data = data;
            this.DataSize = dataSize;
        }
    }
}
