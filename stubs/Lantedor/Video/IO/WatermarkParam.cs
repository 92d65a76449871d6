// Stand-in for the media archive reader (the framework's file format library is not here): a watermarking method of an
// archive file.
namespace Lantedor.Video.IO
{
    public class WatermarkParam
    {
        public WatermarkParam(int type)
        {
            Type = type;
        }

        /// <summary>
        /// The watermarking method.
        /// </summary>
        public int Type { get; }
    }
}
