/*
 * Copies decoded video frames into Direct3D 9 textures in the default pool. A packed 32-bit frame
 * becomes one X8R8G8B8 texture. YV12, NV12 and P010 frames become three L16 plane textures wrapped
 * in YUVTextures. Each path copies row by row from a CPU buffer into a locked texture level,
 * because the texture pitch may be wider than one row of pixel data. The pooled or stand-alone
 * buffers are released before returning, and the caller receives the textures.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.Memory;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using SharpDX.Direct3D9;

namespace Lantedor.DirectX
{
    /// <summary>
    /// Static class to convert a bitmap in dx surfaces
    /// </summary>
    public static class BitmapToDxSurfaces
    {
        /// <summary>
        /// Used only to log failures in YuvToDxSurfaces.
        /// </summary>
        private static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(BitmapToDxSurfaces));

        #region Public methods

        /// <summary>
        /// Conver a frame to a texture
        /// </summary>
        /// <param name="frame">Input frame</param>
        /// <param name="device">Direct 3d surface device</param>
        /// <param name="bufferPool">Buffer pool for managing memory</param>
        /// <returns>Texture containing frame data</returns>
        public static Texture CreateTextureFromBitmapFrame(IBitmapRenderable frame, global::SharpDX.Direct3D9.Device device, MemoryBufferPool bufferPool)
        {
            // Four bytes per pixel, so a 640x480 frame needs 1,228,800 bytes; the finally block
            // releases this buffer on every path.
            var dataSource = bufferPool.GetBuffer(frame.Size.Height * frame.Size.Width * 4, "DX Renderer");
            try
            {
                frame.RenderToBitmap(dataSource.Data);

                var destinationSurface = new Texture(device, frame.Size.Width, frame.Size.Height, 1, Usage.Dynamic, Format.X8R8G8B8, Pool.Default);

                var destinationLockRect = destinationSurface.LockRectangle(0, 0);
                try
                {
                    for (int i = 0; i < frame.Size.Height; i++)
                    {
                        // Source rows are tightly packed at width*4 bytes, while destination rows
                        // advance by the driver's Pitch, which can be larger; only width*4 bytes
                        // per row are written, so any padding is left untouched.
                        int sourceStart = i * (frame.Size.Width * 4);
                        int destStart = i * destinationLockRect.Pitch;
                        Marshal.Copy(dataSource.Data, sourceStart, destinationLockRect.DataPointer + destStart, frame.Size.Width * 4);
                    }
                }
                finally
                {
                    destinationSurface.UnlockRectangle(0);
                }

                return destinationSurface;
            }
            finally
            {
                dataSource.Release();
            }
        }

        /// <summary>
        /// Converts a frame of YUV native format to YUVTextures.
        /// </summary>
        /// <param name="frame">Frame containing YUV data.</param>
        /// <param name="device">DX surface device.</param>
        /// <param name="bufferPool">Buffer pool for managing memory.</param> 
        /// <returns>YUVTextures containing one texture per YUV components.</returns>
        public static YUVTextures YuvToDxSurfaces(IBitmapRenderable frame, global::SharpDX.Direct3D9.Device device, MemoryBufferPool bufferPool)
        {
            int uvHeight;
            int uvWidth;

            // Both chroma dimensions are halved here, so a 1920x1080 frame gives 960x540 U and V
            // planes.
            if (frame.Format == VideoFrameFormat.Yv12 || frame.Format == VideoFrameFormat.Nv12)
            {
                uvHeight = frame.Size.Height / 2;
                uvWidth = frame.Size.Width / 2;
            }
            else if (frame.Format == VideoFrameFormat.P010)
            {
                // P010 keeps full chroma height and halves only the width.
                uvHeight = frame.Size.Height;
                uvWidth = frame.Size.Width / 2;
            }
            else
            {
                // Thrown before any buffer or texture is taken, so nothing needs cleanup on this
                // path.
                throw new NotSupportedException();
            }

            // NV12 makes CopyComponentToTexture step two source rows per destination row; P010
            // samples take two bytes each.
            var isUvInterlaced = frame.Format == VideoFrameFormat.Nv12;
            var bytesPerSample = frame.Format == VideoFrameFormat.P010 ? 2 : 1;

            YUVTextures textures = null;
            Texture ytexture = null;
            Texture utexture = null;
            Texture vtexture = null;

            // The frame data is read from this stand-alone copy, which is released in the finally
            // block whether or not the copy succeeded.
            var standAlonetFrame = frame.AsStandAloneFrame(bufferPool);
            try
            {
                var frameData = standAlonetFrame.GetInternalFrameData();

                // Y height comes from the frame data's Dimensions, while the width comes from
                // frame.Size.
                ytexture = new Texture(device, frame.Size.Width, frameData.Dimensions.Height, 1, Usage.Dynamic, Format.L16, Pool.Default);
                utexture = new Texture(device, uvWidth, uvHeight, 1, Usage.Dynamic, Format.L16, Pool.Default);
                vtexture = new Texture(device, uvWidth, uvHeight, 1, Usage.Dynamic, Format.L16, Pool.Default);

                textures = new YUVTextures(ytexture, utexture, vtexture);
                ConvertYuv(textures, frameData, isUvInterlaced, bytesPerSample);
            }
            catch (Exception ex)
            {
                // Failures are logged rather than rethrown, so callers get null and must check for
                // it.
                s_logger.TraceError(ex, "YuvToDxSurfaces failed to create or fill textures");
                ytexture?.Dispose();
                utexture?.Dispose();
                vtexture?.Dispose();
                textures?.Dispose();
                textures = null;
            }
            finally
            {
                standAlonetFrame.Release();
            }

            return textures;
        }

        /// <summary>
        /// Conver YUV formated frame to dx surface
        /// </summary>
        /// <param name="textures">Output textures.</param>
        /// <param name="frameData">Input frame</param>
        /// <param name="isUvInterlaced">Is UV inerlaced.</param>
        /// <param name="bytesPerSample">Bytes of one sample of the frame's format.</param>
        private static void ConvertYuv(YUVTextures textures, IDecodedFrameData frameData, bool isUvInterlaced, int bytesPerSample)
        {
            // The Y plane starts at offset 0 with its own stride, while U and V start at their own
            // offsets and share StrideUv.
            CopyComponentToTexture(textures.YTexture, frameData, frameData.StrideY, 0, false, bytesPerSample);
            CopyComponentToTexture(textures.UTexture, frameData, frameData.StrideUv, frameData.UOffset, isUvInterlaced, bytesPerSample);
            CopyComponentToTexture(textures.VTexture, frameData, frameData.StrideUv, frameData.VOffset, isUvInterlaced, bytesPerSample);
        }

        static void CopyComponentToTexture(Texture destination, IDecodedFrameData source, int sourceStride, int offset, bool isInterlaced, int bytesPerSample)
        {
            // The copy size is taken from the texture's level 0, so the plane dimensions chosen in
            // YuvToDxSurfaces decide how much is read.
            int destHeight = destination.GetLevelDescription(0).Height;

            int destWidth = destination.GetLevelDescription(0).Width;

            int stepSize;
            // With interlacing, the source row advances by two per destination row, so destination
            // row 3 reads source row 6.
            if (isInterlaced)
            {
                stepSize = 2;
            }
            else
            {
                stepSize = 1;
            }

            // Discard is used because every row of the level is rewritten; UnlockRectangle in
            // finally runs even if a copy throws.
            var destinationSurfaceRect = destination.LockRectangle(0, LockFlags.Discard);

            try
            {
                int sourceRow = 0;
                for (int destinationRow = 0; destinationRow < destHeight; destinationRow++)
                {
                    int sourceStart = offset + sourceRow * sourceStride;
                    int destStart = destinationRow * destinationSurfaceRect.Pitch;
                    // The row length in bytes is width times sample size, so a 960-wide P010
                    // chroma plane copies 1920 bytes per row.
                    Marshal.Copy(source.InternalData, sourceStart, destinationSurfaceRect.DataPointer + destStart, destWidth * bytesPerSample);
                    sourceRow += stepSize;
                }
            }
            finally
            {
                destination.UnlockRectangle(0);
            }
        }

        #endregion
    }
}
