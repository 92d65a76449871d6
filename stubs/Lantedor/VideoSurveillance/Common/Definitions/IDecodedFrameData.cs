// Stand-in for the framework's frame definitions (the framework assembly is not here): the planes of a decoded YUV
// frame in one byte array.
using System.Drawing;

namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public interface IDecodedFrameData
    {
        /// <summary>The size of the planes as stored (rows may be padded beyond the picture).</summary>
        Size Dimensions { get; }

        byte[] InternalData { get; }

        int StrideY { get; }

        int StrideUv { get; }

        int UOffset { get; }

        int VOffset { get; }
    }
}
