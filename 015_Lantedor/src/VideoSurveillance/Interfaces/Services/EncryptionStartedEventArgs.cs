using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Event arguments specifically for encryption started notification.
    /// </summary>
    public sealed class EncryptionStartedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs a copy a another EncryptionStartedEventArgs instance.
        /// </summary>
        /// <param name="args">Instance to copy.</param>
        public EncryptionStartedEventArgs(EncryptionStartedEventArgs args)
            : this(args.Index, args.FilePath)
        {
        }
        /// <summary>
        /// Constructs a new instance of this object.
        /// </summary>
        /// <param name="index">The index</param>
        /// <param name="filePath">Video file path.</param>
        public EncryptionStartedEventArgs(int index, string filePath)
        {
            // Main constructor. The overload that takes only a file path passes -1 as the index.
            Index = index;
            FilePath = filePath;
        }
        /// <summary>
        /// Constructs a new instance of this object.
        /// </summary>
        /// <param name="filePath">Video file path.</param>
        public EncryptionStartedEventArgs(string filePath)
            : this(-1, filePath)
        {
        }
        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index
        {
            // This setter is public, so an index can be attached after construction.
            get;
            set;
        }
        /// <summary>
        /// Gets the file path name.
        /// </summary>
        public string FilePath
        {
            get; private set;
        }
    }
}
