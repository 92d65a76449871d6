namespace Lantedor.StreamManagement.Playback.Data
{
    using System;

    /// <summary>
    /// List of flags that are or'd together to create a filter to exclude sequences in a video based on the encryption of the video data.
    /// </summary>
    [Flags]
    public enum SequenceSearchEncryptionFlags : uint
    {
        /// <summary>
        /// Not encrypted.
        /// </summary>
        NotEncrypted = 1,

        /// <summary>
        /// Encrypted.
        /// </summary>
        Encrypted = 2,

        /// <summary>
        /// All sequences no matter their encryption status.
        /// </summary>
        All = NotEncrypted | Encrypted,
    }
}
