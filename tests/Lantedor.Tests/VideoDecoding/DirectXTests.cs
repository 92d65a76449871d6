/*
 * Exercises the Direct3D 9 helpers on adapter 0: a context that names adapters and hands out
 * pooled devices, surfaces that are shared, opened and copied, and the upload of 32-bit and planar
 * YUV frames into textures. Each test builds its own D3DContext in a using block, so its devices
 * and surfaces are released before the next test starts. Every check first writes known bytes and
 * then reads them back through a lock or a surface copy. The result is then compared byte for byte
 * with the input.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Lantedor.DirectX;
using Lantedor.Memory;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using SharpDX.Direct3D9;
using Xunit;

namespace Lantedor.Tests.VideoDecoding
{
    public class DirectXTests
    {
        /// <summary>
        /// A frame as a caller hands it in: 32-bit pixels, or planes of 16-bit samples.
        /// </summary>
        private sealed class TestFrame : IBitmapRenderable, IDecodedFrameData
        {
            /// <summary>
            /// Strides and plane offsets are byte counts into data, matching how the P010 and YV12
            /// arrays below are laid out.
            /// </summary>
            public TestFrame(Size size, VideoFrameFormat format, byte[] data, int strideY, int strideUv, int uOffset, int vOffset)
            {
                Size = size;
                Format = format;
                InternalData = data;
                StrideY = strideY;
                StrideUv = strideUv;
                UOffset = uOffset;
                VOffset = vOffset;
            }

            public Size Size { get; }

            public VideoFrameFormat Format { get; }

            public Size Dimensions => Size;

            public byte[] InternalData { get; }

            public int StrideY { get; }

            public int StrideUv { get; }

            public int UOffset { get; }

            public int VOffset { get; }

            /// <summary>
            /// Copies width*height*4 bytes, so data must hold at least that many; for the 2x2 frame
            /// below that is 16 bytes, the whole bgra array.
            /// </summary>
            public void RenderToBitmap(byte[] destination) => Buffer.BlockCopy(InternalData, 0, destination, 0, Size.Width * Size.Height * 4);

            /// <summary>
            /// Returns the same object, so no pool buffer is taken and Release has nothing to give
            /// back.
            /// </summary>
            public IBitmapRenderable AsStandAloneFrame(MemoryBufferPool bufferPool) => this;

            public IDecodedFrameData GetInternalFrameData() => this;

            public void Release()
            {
            }
        }

        /// <summary>
        /// The array is pinned so its address stays fixed while CopyTo writes through a raw
        /// pointer; the handle is freed even if the copy throws.
        /// </summary>
        private static byte[] ReadSurface(D3DSurface surface)
        {
            var pixels = new byte[surface.Width * surface.Height * 4];
            GCHandle pinned = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                surface.CopyTo(pinned.AddrOfPinnedObject(), pixels.Length);
            }
            finally
            {
                pinned.Free();
            }
            return pixels;
        }

        /// <summary>
        /// Rows of a locked texture start Pitch bytes apart, and Pitch can exceed the bytes a row
        /// needs, so the row offset is row*Pitch rather than row*count.
        /// </summary>
        private static byte[] ReadRow(Texture texture, int row, int count)
        {
            SharpDX.DataRectangle locked = texture.LockRectangle(0, LockFlags.ReadOnly);
            try
            {
                var bytes = new byte[count];
                Marshal.Copy(locked.DataPointer + row * locked.Pitch, bytes, 0, count);
                return bytes;
            }
            finally
            {
                // Unlocking in finally keeps the texture usable for later reads even if the copy
                // throws.
                texture.UnlockRectangle(0);
            }
        }

        [Fact]
        public void D3DContext_PoolsItsDevices_AndMapsAdapterNamesToOrdinals()
        {
            using (ID3DContext context = new D3DContext())
            {
                string name = context.AdapterNameFromOrdinal(0);

                // The name of adapter 0 must map back to ordinal 0, and an unknown name throws
                // rather than giving a default.
                Assert.Equal(0, context.AdapterOrdinalFromName(name));
                Assert.Throws<ArgumentException>(() => context.AdapterOrdinalFromName("no such screen"));
                // GetDevice hands back one pooled device per name, while CreateDeviceForAdapter
                // makes a separate device whose native pointer differs from the pooled one for
                // ordinal 0.
                Assert.Same(context.GetDevice(name), context.GetDevice(name));
                using (ID3DDevice own = context.CreateDeviceForAdapter(0))
                {
                    Assert.NotEqual(context.GetDevicePointer(0), own.GetNativePointer());
                }
            }
        }

        [Fact]
        public void D3DSurface_SharesItsPixels_CopiesToSurfacesOfItsSize_AndReadsBack()
        {
            using (ID3DContext context = new D3DContext())
            {
                IntPtr device = context.GetDevicePointer(0);
                using (D3DSurface shared = D3DSurface.CreateShared(4, 2, device))
                using (D3DSurface opened = D3DSurface.OpenShared(4, 2, device, shared.SharedHandle))
                using (D3DSurface copy = D3DSurface.CreatePrivateFromTexture(4, 2, device))
                using (D3DSurface small = D3DSurface.CreatePrivate(2, 2, device))
                {
                    // 32 distinct bytes fill a 4x2 surface at 4 bytes a pixel, so any misplaced
                    // byte changes the result.
                    byte[] pixels = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
                    SharpDX.DataRectangle locked = shared.SharpDXSurface.LockRectangle(LockFlags.None);
                    Marshal.Copy(pixels, 0, locked.DataPointer, pixels.Length);
                    shared.SharpDXSurface.UnlockRectangle();

                    // The copy is read through a second surface opened from the shared handle, so
                    // matching bytes show both refer to the same pixels.
                    opened.CopyTo(copy);

                    Assert.Equal(pixels, ReadSurface(copy));
                    // A copy to a surface of another size and a read into 31 bytes, one short of
                    // 4*2*4, both throw InvalidOperationException.
                    Assert.Throws<InvalidOperationException>(() => shared.CopyTo(small));
                    Assert.Throws<InvalidOperationException>(() => shared.CopyTo(IntPtr.Zero, 31));
                }
            }
        }

        [Fact]
        public void BitmapToDxSurfaces_UploadsPixels_AndWholeRowsOfEachFormatsPlanes()
        {
            using (ID3DContext context = new D3DContext())
            using (var device = new DeviceEx(context.GetDevicePointer(0)))
            {
                // 16 bytes make a 2x2 BGRA frame; row 1 is bytes 8 to 15.
                byte[] bgra = Enumerable.Range(0, 16).Select(i => (byte)(i * 3)).ToArray();
                using (Texture texture = BitmapToDxSurfaces.CreateTextureFromBitmapFrame(new TestFrame(new Size(2, 2), VideoFrameFormat.Unknown, bgra, 0, 0, 0, 0), device, new MemoryBufferPool()))
                {
                    Assert.Equal(bgra.Skip(8).ToArray(), ReadRow(texture, 1, 8));
                }

                // P010, 4x2: two rows of four 16-bit Y samples, then the U and V planes of two samples a row.
                byte[] planes = Enumerable.Range(0, 32).Select(i => (byte)(i + 1)).ToArray();
                // Y rows are 8 bytes (four 16-bit samples) and U and V rows 4 bytes; with U at 16
                // and V at 24, row 1 of U is bytes 20 to 23 and row 1 of V bytes 28 to 31.
                var frame = new TestFrame(new Size(4, 2), VideoFrameFormat.P010, planes, 8, 4, 16, 24);
                using (YUVTextures textures = BitmapToDxSurfaces.YuvToDxSurfaces(frame, device, new MemoryBufferPool()))
                {
                    Assert.Equal(planes.Skip(8).Take(8).ToArray(), ReadRow(textures.YTexture, 1, 8));
                    Assert.Equal(planes.Skip(20).Take(4).ToArray(), ReadRow(textures.UTexture, 1, 4));
                    Assert.Equal(planes.Skip(28).Take(4).ToArray(), ReadRow(textures.VTexture, 1, 4));
                }

                // YV12, 4x2: one byte a sample; the V plane ends the frame, so a row of two-byte samples would run past it.
                byte[] yv12 = planes.Take(12).ToArray();
                // Strides 4 and 2 with U at 8 and V at 10 give a 12-byte frame; row 1 of Y is
                // bytes 4 to 7 and row 0 of V is bytes 10 and 11, the last two.
                using (YUVTextures textures = BitmapToDxSurfaces.YuvToDxSurfaces(new TestFrame(new Size(4, 2), VideoFrameFormat.Yv12, yv12, 4, 2, 8, 10), device, new MemoryBufferPool()))
                {
                    Assert.Equal(yv12.Skip(4).Take(4).ToArray(), ReadRow(textures.YTexture, 1, 4));
                    Assert.Equal(yv12.Skip(10).Take(2).ToArray(), ReadRow(textures.VTexture, 0, 2));
                }
            }
        }
    }
}
