/*
 * Implements the memory side of a CUDA frame. The constructor creates a per-frame stream and asks
 * Allocate for pitched device memory; Copy then runs every 2D transfer on that stream and waits
 * for it, and Upload, Download, CopyNV12Device and DownloadNV12Device build their transfer
 * descriptors on top of Copy. NativeCudaFrameNv12 and NativeCudaFrameBgra answer each interface
 * copy by converting on the host into their own layout and uploading, or by downloading and
 * converting back, while Resize reads both frames back as BGRA, scales on the host and uploads the
 * result.
 */
using Lantedor.Media.Common;
using System;
using static Module1;

namespace Lantedor.Nvidia
{
    /// <summary>
    /// The frame's memory and its copies. Rows in CUDA memory are Stride bytes apart; frames in host buffers are packed
    /// (NV12: the Y rows, then the interleaved UV rows; I420: Y, then U, then V; BGRA: 4 bytes a pixel; BGR24: 3).
    /// Conversions between formats use BT.601 (limited range) on the host.
    /// </summary>
    public abstract partial class NativeCudaFrame
    {
        /// <summary>
        /// Allocates the frame on the context (Allocate gives the pitch), with its own stream; the frame holds a
        /// reference on the context until it is disposed.
        /// </summary>
        protected unsafe NativeCudaFrame(ICudaContext cudaContext, Resolution resolution)
        {
            // Checked first, so a null context throws before any CUDA object exists.
            Lantedor.Guard.ArgumentNotNull(cudaContext, "cudaContext");
            m_disposeLock = new object();
            // The size fields are set before allocation so the failure message, RowBytes and Rows
            // can use them.
            m_cuContext = cudaContext;
            m_width = resolution.Width;
            m_height = resolution.Height;
            // The stream and memory are created while this context is selected; the using block
            // ends the selection even when ThrowOnFailure throws.
            using (var context = new CudaContextSelect(cudaContext.GetContextNative()))
            {
                CUstream_st* stream;
                // Each frame owns one stream; every Copy of this frame queues on it and waits for
                // it.
                ThrowOnFailure(cuStreamCreate(&stream, 0), "NativeCudaFrame cuStreamCreate failed");
                m_cuStream = stream;
                UInt64 devicePtr = 0;
                // The driver writes the pitch as a 64-bit size.
                UInt64 pitch = 0;
                // Allocate writes through a 32-bit pointer into a 64-bit local that starts at
                // zero; the cast below keeps only the low 32 bits as the stride.
                cudaError_enum result = Allocate(&devicePtr, (UInt32*)&pitch);
                if (result != cudaError_enum.CUDA_SUCCESS)
                {
                    // On failure the stream is destroyed and the frame marked disposed with its
                    // finalizer suppressed before throwing, so no later cleanup frees memory that
                    // was never allocated, and AddRef below is never reached.
                    cuStreamDestroy_v2(stream);
                    m_disposed = true;
                    GC.SuppressFinalize(this);
                    ThrowOnFailure(result, string.Format("NativeCudaFrame allocation of {0}x{1} failed", m_width, m_height));
                }
                m_frameDevicePtr = devicePtr;
                m_stride = (UInt32)pitch;
            }
            // Taken only once allocation has succeeded, after the context selection has ended.
            cudaContext.AddRef();
        }

        /// <summary>
        /// Bytes of one row of the frame's pixels, and rows of the whole frame in CUDA memory.
        /// </summary>
        protected abstract int RowBytes { get; }

        /// <summary>
        /// For NV12 this counts the Y rows plus half as many UV rows, e.g. a height of 1080 gives
        /// 1620.
        /// </summary>
        protected abstract int Rows { get; }

        internal unsafe void Copy(CUDA_MEMCPY2D_st copy, string operation)
        {
            // Every transfer goes through here, so any copy on a disposed frame throws instead of
            // using its device pointer.
            if (m_disposed)
            {
                throw new ObjectDisposedException("NativeCudaFrame");
            }
            using (var context = new CudaContextSelect(m_cuContext.GetContextNative()))
            {
                // The copy is queued and then waited on, so when Copy returns the data is in place
                // and a host buffer pinned by the caller's fixed block is no longer read or
                // written.
                ThrowOnFailure(cuMemcpy2DAsync_v2(&copy, m_cuStream), operation + " failed");
                ThrowOnFailure(cuStreamSynchronize(m_cuStream), operation + " cuStreamSynchronize failed");
            }
        }

        /// <summary>
        /// Copies packed rows from the host into the frame, from its first row.
        /// </summary>
        protected unsafe void Upload(byte[] source, int sourceOffset, int sourcePitch, int rowBytes, int rows, int firstRow)
        {
            // The last row starts sourcePitch*(rows-1) bytes in and needs rowBytes; the long
            // product keeps a large frame from overflowing int. Example: packed 1920x1080 NV12
            // with pitch 1920 and 1620 rows needs 1920*1619+1920 = 3,110,400 bytes.
            if (source.Length < sourceOffset + (long)sourcePitch * (rows - 1) + rowBytes)
            {
                throw new ArgumentException("Source buffer is too small for the frame", nameof(source));
            }
            fixed (byte* host = source)
            {
                // dstY starts the write at row firstRow of the frame; rows land m_stride apart
                // while source rows are sourcePitch apart, and only rowBytes of each row are
                // copied.
                Copy(new CUDA_MEMCPY2D_st
                {
                    srcMemoryType = CUmemorytype_enum.CU_MEMORYTYPE_HOST,
                    srcHost = host + sourceOffset,
                    srcPitch = (ulong)sourcePitch,
                    dstMemoryType = CUmemorytype_enum.CU_MEMORYTYPE_DEVICE,
                    dstDevice = m_frameDevicePtr,
                    dstY = (ulong)firstRow,
                    dstPitch = m_stride,
                    WidthInBytes = (ulong)rowBytes,
                    Height = (ulong)rows,
                }, "NativeCudaFrame upload");
            }
        }

        /// <summary>
        /// Copies the frame, packed, into a host buffer.
        /// </summary>
        protected unsafe byte[] Download(byte[] destination)
        {
            // The host copy is packed with pitch RowBytes, so the padding between the device pitch
            // and the row width is dropped. Example: a 640x480 NV12 frame needs 640*720 = 460,800
            // bytes.
            int size = RowBytes * Rows;
            if (destination.Length < size)
            {
                throw new ArgumentException("Buffer is too small for the frame", nameof(destination));
            }
            fixed (byte* host = destination)
            {
                Copy(new CUDA_MEMCPY2D_st
                {
                    srcMemoryType = CUmemorytype_enum.CU_MEMORYTYPE_DEVICE,
                    srcDevice = m_frameDevicePtr,
                    srcPitch = m_stride,
                    dstMemoryType = CUmemorytype_enum.CU_MEMORYTYPE_HOST,
                    dstHost = host,
                    dstPitch = (ulong)RowBytes,
                    WidthInBytes = (ulong)RowBytes,
                    Height = (ulong)Rows,
                }, "NativeCudaFrame download");
            }
            return destination;
        }

        protected byte[] Download()
        {
            // Allocates a buffer of exactly RowBytes*Rows bytes.
            return Download(new byte[RowBytes * Rows]);
        }

        /// <summary>
        /// Copies an NV12 picture in CUDA memory (UV rows after the height of Y rows) into this frame's memory.
        /// </summary>
        protected void CopyNV12Device(UInt64 source, int srcStride, int width, int height, UInt64 destination, UInt64 destinationPitch)
        {
            // Y and UV are copied separately because each side places UV at its own pitch times
            // height. Example: source stride 2048 and height 1080 put UV 2048*1080 = 2,211,840
            // bytes after the source start, while the destination's UV starts
            // destinationPitch*1080 bytes in.
            Copy(new CUDA_MEMCPY2D_st
            {
                srcMemoryType = CUmemorytype_enum.CU_MEMORYTYPE_DEVICE,
                srcDevice = source,
                srcPitch = (ulong)srcStride,
                dstMemoryType = CUmemorytype_enum.CU_MEMORYTYPE_DEVICE,
                dstDevice = destination,
                dstPitch = destinationPitch,
                WidthInBytes = (ulong)width,
                Height = (ulong)height,
            }, "NativeCudaFrame copy of Y");
            // UV has half the rows but the full width in bytes, since U and V bytes alternate
            // along each row.
            Copy(new CUDA_MEMCPY2D_st
            {
                srcMemoryType = CUmemorytype_enum.CU_MEMORYTYPE_DEVICE,
                srcDevice = source + (ulong)srcStride * (ulong)height,
                srcPitch = (ulong)srcStride,
                dstMemoryType = CUmemorytype_enum.CU_MEMORYTYPE_DEVICE,
                dstDevice = destination + destinationPitch * (ulong)height,
                dstPitch = destinationPitch,
                WidthInBytes = (ulong)width,
                Height = (ulong)(height / 2),
            }, "NativeCudaFrame copy of UV");
        }

        /// <summary>
        /// Reads an NV12 picture in CUDA memory into a packed host buffer.
        /// </summary>
        protected unsafe byte[] DownloadNV12Device(UInt64 source, int srcStride, int width, int height)
        {
            // One copy of height*3/2 rows reads UV straight after Y at the same stride, and the
            // host rows are packed to width bytes. Example: 1280x720 gives a 1,382,400-byte
            // buffer.
            var packed = new byte[width * height * 3 / 2];
            fixed (byte* host = packed)
            {
                Copy(new CUDA_MEMCPY2D_st
                {
                    srcMemoryType = CUmemorytype_enum.CU_MEMORYTYPE_DEVICE,
                    srcDevice = source,
                    srcPitch = (ulong)srcStride,
                    dstMemoryType = CUmemorytype_enum.CU_MEMORYTYPE_HOST,
                    dstHost = host,
                    dstPitch = (ulong)width,
                    WidthInBytes = (ulong)width,
                    Height = (ulong)(height * 3 / 2),
                }, "NativeCudaFrame read of NV12");
            }
            return packed;
        }

        /// <summary>
        /// Maps a decoded picture and copies it in; the picture is unmapped even when the copy fails.
        /// </summary>
        protected void CopyFromDecoder(IVideoDecoder decoder, int surfaceIndex)
        {
            uint pitch;
            // The pitch the decoder returns is used as the source stride; the copy uses this
            // frame's width and height.
            ulong framePointer = decoder.MapFrame(surfaceIndex, out pitch);
            try
            {
                CopyFromNV12(framePointer, (int)pitch, m_width, m_height);
            }
            finally
            {
                // Runs even if the copy throws, so the decoded picture does not stay mapped.
                decoder.UnmapFrame(framePointer);
            }
        }

        /// <summary>
        /// Scales the source's cropped part into the destination's cropped part (nearest pixel); the rest of the
        /// destination keeps its pixels.
        /// </summary>
        protected void Resize(INativeCudaFrame dest, CropDimension srcCropping, CropDimension dstCropping)
        {
            // Both frames come back to the host as BGRA; the destination keeps its current pixels,
            // so only the cropped area changes when the whole buffer is uploaded again.
            byte[] source = ToBgra(this);
            byte[] destination = ToBgra(dest);
            for (int y = 0; y < dstCropping.Height; y++)
            {
                // Integer division picks the source row at or before the exact position. Example:
                // scaling 1080 source rows into 540 gives source row Top+2 for y=1.
                int sourceY = srcCropping.Top + y * srcCropping.Height / dstCropping.Height;
                for (int x = 0; x < dstCropping.Width; x++)
                {
                    int sourceX = srcCropping.Left + x * srcCropping.Width / dstCropping.Width;
                    // Offsets are in BGRA pixels: a source row is this frame's width long, a
                    // destination row dest.Width long, and each move copies 4 bytes.
                    Buffer.BlockCopy(source, (sourceY * m_width + sourceX) * 4, destination, ((dstCropping.Top + y) * dest.Width + dstCropping.Left + x) * 4, 4);
                }
            }
            // The scratchpad is passed as null; the CopyFromBGRA implementations here do not use
            // it.
            dest.CopyFromBGRA(destination, null);
        }

        private static byte[] ToBgra(INativeCudaFrame frame)
        {
            var packed = new byte[frame.DataSize];
            frame.CopyToBuffer(packed);
            // Any format other than BGRA is read as packed NV12.
            return frame.Format == VideoFrameFormat.BGRA ? packed : Nv12ToBgra(packed, frame.Width, frame.Height);
        }

        #region Host conversions

        protected static byte[] I420ToNv12(byte[] yuv, int srcStride, int width, int height)
        {
            // The output is packed NV12: Y rows width bytes apart, then UV rows.
            var nv12 = new byte[width * height * 3 / 2];
            for (int y = 0; y < height; y++)
            {
                // Y rows are read srcStride apart.
                Buffer.BlockCopy(yuv, y * srcStride, nv12, y * width, width);
            }
            // The U and V planes are taken as half the stride wide, U after stride*height bytes
            // and V after U's height/2 rows. Example: stride 640 and height 480 put U at 307,200
            // and V at 307,200+320*240 = 384,000.
            int chromaStride = srcStride / 2;
            int uPlane = srcStride * height;
            int vPlane = uPlane + chromaStride * (height / 2);
            for (int y = 0; y < height / 2; y++)
            {
                for (int x = 0; x < width / 2; x++)
                {
                    // Each chroma pair is stored U first, then V.
                    nv12[width * height + y * width + 2 * x] = yuv[uPlane + y * chromaStride + x];
                    nv12[width * height + y * width + 2 * x + 1] = yuv[vPlane + y * chromaStride + x];
                }
            }
            return nv12;
        }

        protected static void Nv12ToI420(byte[] nv12, int width, int height, byte[] i420)
        {
            if (i420.Length < width * height * 3 / 2)
            {
                throw new ArgumentException("Buffer is too small for the frame", nameof(i420));
            }
            Buffer.BlockCopy(nv12, 0, i420, 0, width * height);
            int uPlane = width * height;
            // V follows a quarter-size U plane. Example: 640x480 puts U at 307,200 and V at
            // 384,000.
            int vPlane = uPlane + width * height / 4;
            for (int y = 0; y < height / 2; y++)
            {
                for (int x = 0; x < width / 2; x++)
                {
                    // Even bytes of a UV row go to U, odd bytes to V; chroma rows are width/2
                    // bytes long in the output.
                    i420[uPlane + y * width / 2 + x] = nv12[width * height + y * width + 2 * x];
                    i420[vPlane + y * width / 2 + x] = nv12[width * height + y * width + 2 * x + 1];
                }
            }
        }

        /// <summary>
        /// Packs NV12 rows that are srcStride bytes apart.
        /// </summary>
        protected static byte[] PackNv12(byte[] yuv, int srcStride, int width, int height)
        {
            var nv12 = new byte[width * height * 3 / 2];
            // All height*3/2 rows, Y and UV alike, are read srcStride apart, so the UV rows must
            // follow the Y rows at that stride.
            for (int y = 0; y < height * 3 / 2; y++)
            {
                Buffer.BlockCopy(yuv, y * srcStride, nv12, y * width, width);
            }
            return nv12;
        }

        protected static byte[] Nv12ToBgra(byte[] nv12, int width, int height)
        {
            var bgra = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Integer BT.601 with coefficients scaled by 256 and 128 added for rounding.
                    // Example: Y=235 with U=V=128 gives 298*219+128 = 65,390, shifted right by 8
                    // to 255 (white); Y=16 gives 0 (black).
                    int c = nv12[y * width + x] - 16;
                    // x & ~1 picks the even column of the pixel's chroma pair and y/2 its chroma
                    // row, so each 2x2 block shares one U and V.
                    int uv = width * height + (y / 2) * width + (x & ~1);
                    int d = nv12[uv] - 128;
                    int e = nv12[uv + 1] - 128;
                    int pixel = (y * width + x) * 4;
                    bgra[pixel] = Clamp((298 * c + 516 * d + 128) >> 8);
                    bgra[pixel + 1] = Clamp((298 * c - 100 * d - 208 * e + 128) >> 8);
                    bgra[pixel + 2] = Clamp((298 * c + 409 * e + 128) >> 8);
                    // Alpha is always opaque.
                    bgra[pixel + 3] = 255;
                }
            }
            return bgra;
        }

        protected static byte[] BgraToNv12(byte[] bgra, int width, int height)
        {
            var nv12 = new byte[width * height * 3 / 2];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int pixel = (y * width + x) * 4;
                    int b = bgra[pixel], g = bgra[pixel + 1], r = bgra[pixel + 2];
                    // Example: white (255,255,255) gives (220*255+128)>>8 = 219, plus 16 = 235,
                    // and its U and V both come out at 128.
                    nv12[y * width + x] = (byte)(((66 * r + 129 * g + 25 * b + 128) >> 8) + 16);
                    // Chroma is taken from the top-left pixel of each 2x2 block only, not averaged
                    // over the block.
                    if ((y & 1) == 0 && (x & 1) == 0)
                    {
                        int uv = width * height + (y / 2) * width + x;
                        nv12[uv] = (byte)(((-38 * r - 74 * g + 112 * b + 128) >> 8) + 128);
                        nv12[uv + 1] = (byte)(((112 * r - 94 * g - 18 * b + 128) >> 8) + 128);
                    }
                }
            }
            return nv12;
        }

        protected static byte[] Bgr24ToBgra(byte[] bgr, int width, int height)
        {
            var bgra = new byte[width * height * 4];
            // Both buffers are packed: 3 bytes per pixel in, 4 out, with no row padding.
            for (int i = 0; i < width * height; i++)
            {
                bgra[4 * i] = bgr[3 * i];
                bgra[4 * i + 1] = bgr[3 * i + 1];
                bgra[4 * i + 2] = bgr[3 * i + 2];
                bgra[4 * i + 3] = 255;
            }
            return bgra;
        }

        protected static void BgraToBgr24(byte[] bgra, int width, int height, byte[] bgr)
        {
            if (bgr.Length < width * height * 3)
            {
                throw new ArgumentException("Buffer is too small for the frame", nameof(bgr));
            }
            for (int i = 0; i < width * height; i++)
            {
                // Alpha is dropped.
                bgr[3 * i] = bgra[4 * i];
                bgr[3 * i + 1] = bgra[4 * i + 1];
                bgr[3 * i + 2] = bgra[4 * i + 2];
            }
        }

        private static byte Clamp(int value)
        {
            // Pins the converted value to 0..255 before narrowing it to a byte.
            return (byte)(value < 0 ? 0 : value > 255 ? 255 : value);
        }

        #endregion
    }

    public partial class NativeCudaFrameNv12
    {
        /// <summary>
        /// The packed size is width*height*3/2 bytes.
        /// </summary>
        protected override int RowBytes => m_width;

        protected override int Rows => m_height * 3 / 2;

        internal override void CopyFromNV12(UInt64 source, int srcStride, int width, int height)
        {
            // Decoded pictures stay on the device: this is a device-to-device copy with no trip
            // through the host.
            CopyNV12Device(source, srcStride, width, height, m_frameDevicePtr, m_stride);
        }

        public override void CopyFromNV12(Byte[] yuv, int srcStride)
        {
            // The host buffer's UV rows must follow its Y rows at the same srcStride, since all
            // height*3/2 rows are read srcStride apart.
            Upload(yuv, 0, srcStride, m_width, m_height * 3 / 2, 0);
        }

        public override void CopyToBuffer(Byte[] buffer)
        {
            Download(buffer);
        }

        public override void CopyFromI420(Byte[] yuv, int srcStride, CudaScratchpad scratchpad)
        {
            // The host conversions produce packed NV12, so the source pitch is m_width; the
            // scratchpad is not used.
            Upload(I420ToNv12(yuv, srcStride, m_width, m_height), 0, m_width, m_width, Rows, 0);
        }

        public override void CopyFromBGR24(Byte[] bgr, CudaScratchpad scratchpad)
        {
            // BGR24 goes through BGRA first, then to NV12 with chroma from each block's top-left
            // pixel.
            Upload(BgraToNv12(Bgr24ToBgra(bgr, m_width, m_height), m_width, m_height), 0, m_width, m_width, Rows, 0);
        }

        public override void CopyFromBGRA(Byte[] bgra, CudaScratchpad scratchpad)
        {
            Upload(BgraToNv12(bgra, m_width, m_height), 0, m_width, m_width, Rows, 0);
        }

        public override void CopyToI420Buffer(Byte[] buffer, CudaScratchpad scratchpad)
        {
            // Downloads packed NV12, then splits its UV rows into the I420 planes of the caller's
            // buffer.
            Nv12ToI420(Download(), m_width, m_height, buffer);
        }

        public override void CopyToBGR24Buffer(Byte[] buffer, CudaScratchpad scratchpad)
        {
            // NV12 to BGRA to BGR24, all on the host.
            BgraToBgr24(Nv12ToBgra(Download(), m_width, m_height), m_width, m_height, buffer);
        }

        public override void CopyFrom(IVideoDecoder decoder, int surfaceIndex)
        {
            CopyFromDecoder(decoder, surfaceIndex);
        }

        /// <summary>
        /// Converts the frame to ARGB in the surface's CUDA memory, then into the surface, which must hold the frame.
        /// </summary>
        public override unsafe void RenderTo(InteropSurface surface)
        {
            // The surface's linear memory was allocated for its own width and height, so a larger
            // frame is refused.
            if (surface.Width < m_width || surface.Height < m_height)
            {
                throw new ArgumentException("The surface is smaller than the frame", nameof(surface));
            }
            // Writes ARGB into the surface's linear memory on this frame's stream before that
            // memory is copied into the Direct3D surface.
            m_cuContext.Nv12ToARGB(m_frameDevicePtr, m_stride, surface.LinearMemory, surface.Pitch, m_width, m_height, m_cuStream);
            surface.CopyLinearMemoryToSurface();
        }

        public override void ResizeTo(INativeCudaFrame dest, CropDimension srcCropping, CropDimension dstCropping)
        {
            Resize(dest, srcCropping, dstCropping);
        }
    }

    public partial class NativeCudaFrameBgra
    {
        /// <summary>
        /// Four bytes per pixel in one plane: the packed size is width*height*4.
        /// </summary>
        protected override int RowBytes => m_width * 4;

        protected override int Rows => m_height;

        internal override void CopyFromNV12(UInt64 source, int srcStride, int width, int height)
        {
            // A decoded NV12 picture goes through the host: it is read packed, converted to BGRA
            // and uploaded.
            CopyFromBGRA(Nv12ToBgra(DownloadNV12Device(source, srcStride, width, height), width, height), null);
        }

        public override void CopyFromNV12(Byte[] yuv, int srcStride)
        {
            // PackNv12 drops the stride first because Nv12ToBgra expects rows width bytes apart.
            CopyFromBGRA(Nv12ToBgra(PackNv12(yuv, srcStride, m_width, m_height), m_width, m_height), null);
        }

        public override void CopyToBuffer(Byte[] buffer)
        {
            Download(buffer);
        }

        public override void CopyFromI420(Byte[] yuv, int srcStride, CudaScratchpad scratchpad)
        {
            CopyFromBGRA(Nv12ToBgra(I420ToNv12(yuv, srcStride, m_width, m_height), m_width, m_height), scratchpad);
        }

        public override void CopyFromBGR24(Byte[] bgr, CudaScratchpad scratchpad)
        {
            CopyFromBGRA(Bgr24ToBgra(bgr, m_width, m_height), scratchpad);
        }

        public override void CopyFromBGRA(Byte[] bgra, CudaScratchpad scratchpad)
        {
            // The source pitch equals RowBytes, so the buffer must be packed.
            Upload(bgra, 0, RowBytes, RowBytes, m_height, 0);
        }

        public override void CopyToI420Buffer(Byte[] buffer, CudaScratchpad scratchpad)
        {
            // The I420 output comes via NV12, so its chroma is taken from each block's top-left
            // pixel.
            Nv12ToI420(BgraToNv12(Download(), m_width, m_height), m_width, m_height, buffer);
        }

        public override void CopyToBGR24Buffer(Byte[] buffer, CudaScratchpad scratchpad)
        {
            BgraToBgr24(Download(), m_width, m_height, buffer);
        }

        public override void CopyFrom(IVideoDecoder decoder, int surfaceIndex)
        {
            CopyFromDecoder(decoder, surfaceIndex);
        }

        /// <summary>
        /// Copies the pixels into the surface's CUDA memory, then into the surface, which must hold the frame.
        /// </summary>
        public override void RenderTo(InteropSurface surface)
        {
            // The same size rule as the NV12 frame.
            if (surface.Width < m_width || surface.Height < m_height)
            {
                throw new ArgumentException("The surface is smaller than the frame", nameof(surface));
            }
            int width = m_width;
            int height = m_height;
            // A device-to-device copy of width*4 bytes per row, from this frame's pitch into the
            // surface's pitch, before the surface copy.
            Copy(new CUDA_MEMCPY2D_st
            {
                srcMemoryType = CUmemorytype_enum.CU_MEMORYTYPE_DEVICE,
                srcDevice = m_frameDevicePtr,
                srcPitch = m_stride,
                dstMemoryType = CUmemorytype_enum.CU_MEMORYTYPE_DEVICE,
                dstDevice = surface.LinearMemory,
                dstPitch = surface.Pitch,
                WidthInBytes = (ulong)width * 4,
                Height = (ulong)height,
            }, "NativeCudaFrame render");
            surface.CopyLinearMemoryToSurface();
        }

        public override void ResizeTo(INativeCudaFrame dest, CropDimension srcCropping, CropDimension dstCropping)
        {
            Resize(dest, srcCropping, dstCropping);
        }
    }
}
