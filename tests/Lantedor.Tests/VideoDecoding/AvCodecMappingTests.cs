/*
 * Checks how frame formats and color spaces map to and from FFmpeg's pixel formats and color
 * spaces, and that frame, decoder and encoder cleanup copes with FFmpeg being absent.
 */
using System;
using FFmpeg.AutoGen;
using Lantedor.Codec.AvCodec;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Xunit;

namespace Lantedor.Tests.VideoDecoding
{
    public class AvCodecMappingTests
    {
        [Fact]
        public void PixelFormats_UseTheFullRangeFormatsForMjpeg_AndReadBothBack()
        {
            // For Mjpeg, planar YUV maps to FFmpeg's J (full-range) formats, while H264 gets the
            // plain ones; RGB24 becomes BGR24 whatever the encoding.
            Assert.Equal(AVPixelFormat.AV_PIX_FMT_YUVJ420P, AvFrame.ToAVPixelFormat(VideoFrameFormat.I420, EncodingType.Mjpeg));
            Assert.Equal(AVPixelFormat.AV_PIX_FMT_YUV420P, AvFrame.ToAVPixelFormat(VideoFrameFormat.I420, EncodingType.H264));
            Assert.Equal(AVPixelFormat.AV_PIX_FMT_YUVJ422P, AvFrame.ToAVPixelFormat(VideoFrameFormat.YUV422, EncodingType.Mjpeg));
            Assert.Equal(AVPixelFormat.AV_PIX_FMT_BGR24, AvFrame.ToAVPixelFormat(VideoFrameFormat.RGB24, EncodingType.Mjpeg));
            // Read back, the J and plain formats give the same frame format.
            Assert.Equal(VideoFrameFormat.I420, AvFrame.ToVideoFrameFormat(AVPixelFormat.AV_PIX_FMT_YUVJ420P));
            Assert.Equal(VideoFrameFormat.YUV422, AvFrame.ToVideoFrameFormat(AVPixelFormat.AV_PIX_FMT_YUV422P));
            Assert.Equal(VideoFrameFormat.NV12, AvFrame.ToVideoFrameFormat(AVPixelFormat.AV_PIX_FMT_NV12));
        }

        [Fact]
        public void PixelFormats_OutsideTheMappedSet_Throw()
        {
            // Formats outside the mapping throw InvalidOperationException in either direction.
            Assert.Throws<InvalidOperationException>(() => AvFrame.ToAVPixelFormat(VideoFrameFormat.P010, EncodingType.H264));
            Assert.Throws<InvalidOperationException>(() => AvFrame.ToVideoFrameFormat(AVPixelFormat.AV_PIX_FMT_GRAY8));
        }

        [Fact]
        public void ColorSpaces_MapBt709AndSmpte170m_AndCallTheRestUnknown()
        {
            Assert.Equal(YuvColorSpace.BT_709, AvFrame.ToColorSpace(AVColorSpace.AVCOL_SPC_BT709));
            // SMPTE 170M is read as BT.601, and anything unmapped, such as unspecified, becomes
            // Unknown.
            Assert.Equal(YuvColorSpace.BT_601, AvFrame.ToColorSpace(AVColorSpace.AVCOL_SPC_SMPTE170M));
            Assert.Equal(YuvColorSpace.Unknown, AvFrame.ToColorSpace(AVColorSpace.AVCOL_SPC_UNSPECIFIED));
        }

        [Fact]
        public void Cleanup_WithoutFFmpeg_FreesNothingThatWasNeverAllocated()
        {
            // FFmpeg is not on this machine: the frame's allocation fails, and its finalizer must not end the process.
            Assert.ThrowsAny<Exception>(() => new AvFrame());
            // Forces the failed frame to be collected and finalized now, inside this test, rather
            // than at some later point.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Disposing a decoder and an encoder that never opened anything must not throw.
            new AvCodecNativeDecoder().Dispose();
            new AvCodecNativeEncoder().Dispose();
        }
    }
}
