using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Event arguments specifically for start decryption completed notification.
    /// </summary>
    public sealed class DecryptionCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// The path of the file targeted.
        /// </summary>
        public string FilePath
        {
            // The path and the status can only be set by the constructor.
            get; private set;
        }
        /// <summary>
        /// The status of the decryption.
        /// </summary>
        public VideoEncryptionStatus Status
        {
            get; private set;
        }
        /// <summary>
        /// Constructs a copy a another DecryptionCompletedEventArgs instance.
        /// </summary>
        /// <param name="args">Instance to copy.</param>
        public DecryptionCompletedEventArgs(DecryptionCompletedEventArgs args) :
            this(args.FilePath, args.Status)
        {
        }
        /// <summary>
        /// Constructs a new instance of this object.
        /// </summary>
        /// <param name="filePath">The path of the file targeted.</param>
        /// <param name="status">The status of the decryption.</param>
        public DecryptionCompletedEventArgs(string filePath, VideoEncryptionStatus status)
        {
            // The copy constructor passes its values through this constructor, so the two build
            // the same state.
            FilePath = filePath;
            Status = status;
        }
    }
}
