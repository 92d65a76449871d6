using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Event arguments specifically for start encryption completed notification.
    /// </summary>
    public sealed class EncryptionCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs a copy a another EncryptionCompletedEventArgs instance.
        /// </summary>
        /// <param name="args">Instance to copy.</param>
        public EncryptionCompletedEventArgs(EncryptionCompletedEventArgs args) :
            this(args.Index, args.FilePath, args.Status)
        {
        }
        /// <summary>
        /// Constructs a new instance of this object.
        /// </summary>
        /// <param name="filePath">The path of the file targeted.</param>
        /// <param name="status">The status of the encryption.</param>
        public EncryptionCompletedEventArgs(string filePath, VideoEncryptionStatus status)
            : this(-1, filePath, status)
        {
        }
        /// <summary>
        /// Constructs a new instance of this object.
        /// </summary>
        /// <param name="index">The index</param>
        /// <param name="filePath">The path of the file targeted.</param>
        /// <param name="status">The status of the encryption.</param>
        public EncryptionCompletedEventArgs(int index, string filePath, VideoEncryptionStatus status)
        {
            // Main constructor. The overload that takes no index passes -1.
            Index = index;
            FilePath = filePath;
            Status = status;
        }
        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index
        {
            // This setter is public, so the index can be assigned after the event is built.
            get;
            set;
        }
        /// <summary>
        /// The path of the file targeted.
        /// </summary>
        public string FilePath
        {
            get;
            private set;
        }
        /// <summary>
        /// The status of the encryption.
        /// </summary>
        public VideoEncryptionStatus Status
        {
            get;
            private set;
        }
    }
}
