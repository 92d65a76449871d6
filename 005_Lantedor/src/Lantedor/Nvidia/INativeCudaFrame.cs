/*
 * Declares what a CUDA frame does for the pipeline: copies from and to host buffers in NV12, I420,
 * BGR24 and BGRA, a copy from a mapped decoder picture, drawing into an interop surface, and
 * scaling into another frame.
 */
using System;
using Lantedor.Media.Common;

namespace Lantedor.Nvidia
{
    /// <summary>
    /// A frame in CUDA memory.
    /// </summary>
    public interface INativeCudaFrame : IDisposable
    {
        int Width { get; }

        int Height { get; }

        Resolution Resolution { get; }

        int Stride { get; }

        /// <summary>
        /// Size of a packed host copy; NativeCudaFrame sizes its read-back buffer with it before
        /// calling CopyToBuffer.
        /// </summary>
        int DataSize { get; }

        VideoFrameFormat Format { get; }

        bool SupportsHardwareConversion { get; }

        ICudaContext CudaContext { get; }

        UIntPtr FrameDevicePtr { get; }

        IntPtr CUstreamPtr { get; }

        void Sync();

        void CopyFromNV12(byte[] yuv, int srcStride);

        void CopyToBuffer(byte[] buffer);

        void CopyFromI420(byte[] yuv, int srcStride, CudaScratchpad scratchpad);

        void CopyFromBGR24(byte[] bgr, CudaScratchpad scratchpad);

        void CopyFromBGRA(byte[] bgra, CudaScratchpad scratchpad);

        void CopyToI420Buffer(byte[] buffer, CudaScratchpad scratchpad);

        void CopyToBGR24Buffer(byte[] buffer, CudaScratchpad scratchpad);

        void CopyFrom(IVideoDecoder decoder, int surfaceIndex);

        void RenderTo(InteropSurface surface);

        void ResizeTo(INativeCudaFrame dest, CropDimension srcCropping, CropDimension dstCropping);
    }
}
