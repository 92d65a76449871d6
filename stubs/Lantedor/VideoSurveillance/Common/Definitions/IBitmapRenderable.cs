// Stand-in for the framework's frame definitions (the framework assembly is not here): a frame that can be drawn.
using System.Drawing;
using Lantedor.Memory;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public interface IBitmapRenderable
    {
        Size Size { get; }

        VideoFrameFormat Format { get; }

        /// <summary>Writes the frame as 32-bit pixels, four bytes each, rows of Size.Width pixels.</summary>
        void RenderToBitmap(byte[] destination);

        /// <summary>A copy of the frame that owns its data, taken from the pool; Release gives it back.</summary>
        IBitmapRenderable AsStandAloneFrame(MemoryBufferPool bufferPool);

        IDecodedFrameData GetInternalFrameData();

        void Release();
    }
}
