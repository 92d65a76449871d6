namespace Lantedor.Nvidia
{
    /// <summary>
    /// A hardware decoder whose decoded pictures can be mapped for reading.
    /// </summary>
    public interface IVideoDecoder
    {
        /// <summary>
        /// Maps a decoded picture (NV12, the UV plane after the coded height of Y rows) and returns its device pointer.
        /// </summary>
        ulong MapFrame(int pictureIndex, out uint pitch);

        void UnmapFrame(ulong framePointer);
    }
}
