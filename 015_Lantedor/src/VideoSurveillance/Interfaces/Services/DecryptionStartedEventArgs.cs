using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Event arguments specifically for decryption started notification.
    /// </summary>
    public sealed class DecryptionStartedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs a copy a another DecryptionStartedEventArgs instance.
        /// </summary>
        /// <param name="args">Instance to copy.</param>
        public DecryptionStartedEventArgs(DecryptionStartedEventArgs args)
            : this(args.Index, args.FilePath)
        {
        }
        /// <summary>
        /// Constructs a new instance of this object.
        /// </summary>
        /// <param name="index">The decryption index</param>
        /// <param name="filePath">Video file path.</param>
        public DecryptionStartedEventArgs(int index, string filePath)
        {
            // -1 is the index used when the caller gives none. Index has a public setter, so it
            // can be assigned afterwards.
            Index = index;
            FilePath = filePath;
        }
        /// <summary>
        /// Constructs a new instance of this object.
        /// </summary>
        /// <param name="filePath">Video file path.</param>
        public DecryptionStartedEventArgs(string filePath)
            : this(-1, filePath)
        {
        }
        /// <summary>
        /// Gets or sets the decryption index.
        /// </summary>
        public int Index
        {
            // This setter is public, unlike the FilePath setter, so a listener can assign an index
            // after construction.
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
