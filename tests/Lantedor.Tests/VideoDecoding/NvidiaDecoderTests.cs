/*
 * Runs the NVDEC decoder and the CUDA frame helpers on GPU 0 with stored sample streams. The tests
 * cover output order and flushing for HEVC, drawing a JPEG onto a Direct3D surface, errors for an
 * unsupported codec and for failed allocations, and color conversions through CUDA memory. Every
 * test creates a CudaContext on device 0 and releases it in finally, after the decoders and frames
 * that use it have been disposed by their using blocks. The frame id passed to DecodeFrame comes
 * back as the Timestamp of the frame it produced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Lantedor.DirectX;
using Lantedor.Nvidia;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Xunit;

namespace Lantedor.Tests.VideoDecoding
{
    public class NvidiaDecoderTests
    {
        /// <summary>
        /// The returned list holds the frames ready for display after this input, which can be
        /// none.
        /// </summary>
        private static List<DecodedFrame> Decode(INativeNvidiaDecoder decoder, string entry, long frameId)
        {
            byte[] data = BenchmarkFrames.Read(entry);
            return decoder.DecodeFrame(data, 0, data.Length, frameId, new Stopwatch(), CancellationToken.None);
        }

        [Fact]
        public void DecodeFrame_ShowsEachPictureAfterTheDisplayDelay_FlushShowsTheRest_AndResetStartsANewGeneration()
        {
            var context = new CudaContext(new CudaDevice(0));
            try
            {
                using (var decoder = new NativeNvidiaDecoder())
                {
                    decoder.Initialize(context, EncodingType.H265, 8, 1);

                    // The first picture gives no output, each later input releases one frame and
                    // the flush gives the last, so timestamps come out 10, 11, 12.
                    Assert.Empty(Decode(decoder, "854x480_hevc/0.hevc", 10));
                    DecodedFrame first = Decode(decoder, "854x480_hevc/1.hevc", 11).Single();
                    DecodedFrame second = Decode(decoder, "854x480_hevc/2.hevc", 12).Single();
                    DecodedFrame last = decoder.FlushBuffers(CancellationToken.None).Single();

                    Assert.Equal(new long[] { 10, 11, 12 }, new[] { first.Timestamp, second.Timestamp, last.Timestamp });
                    // The frame is 856 wide while the crop ends at 854 by 480, so the decoded
                    // buffer is wider than the picture and readers need the crop rectangle.
                    Assert.Equal(856, first.Frame.Width);
                    Assert.Equal(854, first.Cropping.Right);
                    Assert.Equal(480, first.Cropping.Bottom);
                    var pixels = new byte[first.Frame.DataSize];
                    first.Frame.CopyToBuffer(pixels);
                    Assert.All(pixels, value => Assert.Equal(128, value));

                    // After Reset the same stream again gives nothing at first, and the next
                    // frame's Generation is one higher than before.
                    decoder.Reset();
                    Assert.Empty(Decode(decoder, "854x480_hevc/0.hevc", 20));
                    DecodedFrame afterReset = Decode(decoder, "854x480_hevc/1.hevc", 21).Single();
                    Assert.Equal(first.Generation + 1, afterReset.Generation);

                    foreach (DecodedFrame frame in new[] { first, second, last, afterReset })
                    {
                        frame.Dispose();
                    }
                    // With a token that is already cancelled, FlushBuffers returns null rather
                    // than a list.
                    Assert.Null(decoder.FlushBuffers(new CancellationToken(true)));
                }
            }
            finally
            {
                context.Release();
            }
        }

        [Fact]
        public unsafe void RenderTo_DrawsTheDecodedJpegOnTheDirect3DSurface()
        {
            var context = new CudaContext(new CudaDevice(0));
            try
            {
                using (var decoder = new NativeNvidiaDecoder())
                using (var d3dContext = new D3DContext())
                using (ID3DDevice device = d3dContext.CreateDeviceForAdapter(0))
                {
                    decoder.Initialize(context, EncodingType.Jpeg, 1, 1);
                    DecodedFrame frame = Decode(decoder, "RenderFrames/854x480.jpg", 0).Single();
                    // The surface takes the decoded frame width, so the read-back buffer has
                    // width*480*4 bytes.
                    int width = frame.Frame.Width;
                    using (frame)
                    using (var surface = new InteropSurface(context, width, 480, device))
                    {
                        frame.Frame.RenderTo(surface);

                        var pixels = new byte[width * 480 * 4];
                        fixed (byte* buffer = pixels)
                        {
                            // The array is pinned only for the copy, which fills the whole
                            // width*480*4 bytes.
                            surface.GetD3DSurface().CopyTo((IntPtr)buffer, pixels.Length);
                        }
                        // The picture runs from dark blue (top left) to orange (bottom right); pixels are B, G, R, A.
                        int topLeft = 0;
                        // Pixel (853, 479), the last one of the picture, in rows of width pixels;
                        // with a width of 854 that is byte (479*854+853)*4 = 1639676.
                        int bottomRight = (479 * width + 853) * 4;
                        Assert.True(pixels[topLeft] > 100 && pixels[topLeft + 2] < 40);
                        Assert.True(pixels[bottomRight + 2] > 200 && pixels[bottomRight] < 60);
                    }
                }
            }
            finally
            {
                context.Release();
            }
        }

        [Fact]
        public void NativeNvidiaDecoder_ForACodecNvdecLacks_Throws()
        {
            var context = new CudaContext(new CudaDevice(0));
            try
            {
                // The Unknown encoding type is rejected with NotSupportedException when the
                // decoder is constructed.
                Assert.Throws<NotSupportedException>(() => new NativeNvidiaDecoder("camera", context, Lantedor.Media.Common.EncodingType.Unknown, 4, new NativeCudaFramePool(context, Lantedor.Media.Common.VideoFrameFormat.NV12)));
            }
            finally
            {
                context.Release();
            }
        }

        [Fact]
        public unsafe void CudaErrors_MapOutOfMemoryToItsOwnException_AndOthersToTheDriverText()
        {
            var context = new CudaContext(new CudaDevice(0));
            try
            {
                int* device = stackalloc int[1];
                // The driver's error for ordinal 3 becomes an InvalidOperationException whose
                // message is the driver's own text.
                var invalid = Assert.Throws<InvalidOperationException>(() => Cuda.DeviceGet(device, 3));
                Assert.Equal("invalid device ordinal", invalid.Message);

                using (new CudaContextSelect(context.GetContextNative()))
                {
                    void** memory = stackalloc void*[1];
                    ulong* pitch = stackalloc ulong[1];
                    // 2^20 bytes by 2^14 rows asks for 16 GiB, and an out-of-memory result becomes
                    // OutOfGpuMemoryException instead of InvalidOperationException.
                    var runtime = Assert.Throws<OutOfGpuMemoryException>(() => Cuda.MallocPitch(memory, pitch, 1UL << 20, 1UL << 14));
                    Assert.Equal("out of memory", runtime.Message);
                }

                // A 60000x60000 frame fails the same way, but the message names the frame size
                // instead of the driver text.
                var frame = Assert.Throws<OutOfGpuMemoryException>(() => NativeCudaFrame.Build(Lantedor.Media.Common.VideoFrameFormat.NV12, context, new Lantedor.Media.Common.Resolution(60000, 60000)));
                Assert.Equal("NativeCudaFrame allocation of 60000x60000 failed", frame.Message);
            }
            finally
            {
                context.Release();
            }
        }

        [Fact]
        public void NativeCudaFrame_ConvertsBetweenHostFormats_ThroughCudaMemory()
        {
            var context = new CudaContext(new CudaDevice(0));
            try
            {
                var resolution = new Lantedor.Media.Common.Resolution(4, 2);
                // Eight pixels of B 0, G 0, R 255, A 255 fill a 4x2 BGRA frame.
                byte[] bgra = Enumerable.Range(0, 8).SelectMany(i => new byte[] { 0, 0, 255, 255 }).ToArray();
                using (NativeCudaFrame nv12 = NativeCudaFrame.Build(Lantedor.Media.Common.VideoFrameFormat.NV12, context, resolution))
                using (NativeCudaFrame copy = NativeCudaFrame.Build(Lantedor.Media.Common.VideoFrameFormat.BGRA, context, resolution))
                {
                    nv12.CopyFromBGRA(bgra, null);
                    // I420 for 4x2 is 8 Y bytes plus 2 U and 2 V bytes, one chroma sample per 2x2
                    // block, 12 bytes in all.
                    var i420 = new byte[12];
                    nv12.CopyToI420Buffer(i420, null);
                    // Pure red in BT.601: Y 82, U 90, V 240.
                    Assert.Equal(new byte[] { 82, 82, 82, 82, 82, 82, 82, 82, 90, 90, 240, 240 }, i420);

                    copy.CopyFromI420(i420, 4, null);
                    var bgr = new byte[24];
                    copy.CopyToBGR24Buffer(bgr, null);
                    // Each of the 8 BGR24 pixels coming back from I420 only has to be close to
                    // red: R above 240, B and G below 15.
                    Assert.All(Enumerable.Range(0, 8), i => Assert.True(bgr[3 * i + 2] > 240 && bgr[3 * i] < 15 && bgr[3 * i + 1] < 15));
                }
            }
            finally
            {
                context.Release();
            }
        }
    }
}
