/*
 * Drives the Intel Media SDK decoder with two stored H.264 units, a stream header and a slice, and
 * checks the status text table and when the shared encoder session is dropped. Decode appends
 * frames to a list the caller owns and returns a DecodeFrameResult. Each frame goes back through
 * Recycle. The reference passed with an input comes back on the frame it produced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Lantedor.QuickSync;
using Xunit;

namespace Lantedor.Tests.VideoDecoding
{
    public class QuickSyncDecoderTests
    {
        [Fact]
        public void Decode_WaitsForTheStreamHeader_ThenGivesFramesOfTheStreamSize_UntilFlushed()
        {
            byte[] header = BenchmarkFrames.Read("854x480_h264/0.h264");
            byte[] slice = BenchmarkFrames.Read("854x480_h264/1.h264");
            var frames = new List<Frame>();
            using (var decoder = new NativeQuickSyncDecoder(1, PerformanceMode.Balanced))
            {
                // A slice before any header yields MoreDataRequested and no frame, and no later
                // frame carries reference 5.
                Assert.Equal(DecodeFrameResult.MoreDataRequested, decoder.Decode(slice, 0, slice.Length, 5, frames, new Stopwatch(), CancellationToken.None));
                Assert.Empty(frames);

                // Once the header is in, each input gives one frame tagged with the reference
                // passed with it, at the stream's 854x480 size.
                Assert.Equal(DecodeFrameResult.Success, decoder.Decode(header, 0, header.Length, 6, frames, new Stopwatch(), CancellationToken.None));
                Assert.Equal(DecodeFrameResult.Success, decoder.Decode(slice, 0, slice.Length, 7, frames, new Stopwatch(), CancellationToken.None));

                Assert.Equal(new long[] { 6, 7 }, new[] { frames[0].Reference, frames[1].Reference });
                Assert.Equal(854, frames[0].Resolution.Width);
                Assert.Equal(480, frames[0].Resolution.Height);
                Assert.Equal(854, frames[0].Cropping.Right);
                // Each frame has its own Y buffer, and the first UV byte of the second frame is
                // 128.
                Assert.NotEqual(frames[0].Y, frames[1].Y);
                Assert.Equal(128, Marshal.ReadByte(frames[1].UV));
                // Frames are handed back with Recycle before the decoder is disposed.
                frames.ForEach(decoder.Recycle);

                // A flush with nothing pending reports MoreDataRequested.
                Assert.Equal(DecodeFrameResult.MoreDataRequested, decoder.Flush(new List<Frame>(), CancellationToken.None));
            }
        }

        [Fact]
        public void Decode_OnAnImplementationTheMediaSdkLacks_ThrowsTheStatusText()
        {
            byte[] header = BenchmarkFrames.Read("854x480_h264/0.h264");
            using (var decoder = new NativeQuickSyncDecoder(9, PerformanceMode.Balanced))
            {
                // The failure surfaces as InvalidOperationException whose message is the
                // StringTable text for the status.
                var error = Assert.Throws<InvalidOperationException>(() => decoder.Decode(header, 0, header.Length, 0, new List<Frame>(), new Stopwatch(), CancellationToken.None));
                Assert.Equal("MFX_ERR_UNSUPPORTED: undeveloped feature", error.Message);
            }
        }

        [Fact]
        public void StringTable_NamesTheStatuses_AndKnowsNoOthers()
        {
            Assert.Equal("MFX_ERR_MORE_DATA: expect more data at input", StringTable.Get(mfxStatus.MFX_ERR_MORE_DATA));
            Assert.Equal("MFX_ERR_GPU_HANG: device operation failure caused by GPU hang", StringTable.Get(mfxStatus.MFX_ERR_GPU_HANG));
            Assert.Equal("MFX_TASK_WORKING: there is some more work to do", StringTable.Get(mfxStatus.MFX_TASK_WORKING));
            // A status with no entry throws KeyNotFoundException rather than getting a default
            // text.
            Assert.Throws<KeyNotFoundException>(() => StringTable.Get((mfxStatus)(-99)));
        }

        [Fact]
        public unsafe void EncoderSessionProvider_DropsTheSharedSessionOnlyForItsFailures_AndWaitsBeforeOpeningAnother()
        {
            MfxSessionHolder session = IntelMediaSdkEncoderSessionProvider.AcquireSession();
            var older = new MfxSessionHolder(null);

            // A failure reported for another holder, or a not-enough-buffer failure on this one,
            // leaves the shared session in place.
            IntelMediaSdkEncoderSessionProvider.NotifyEncoderFailure(older, mfxStatus.MFX_ERR_UNKNOWN);
            session.NotifyEncoderFailure(mfxStatus.MFX_ERR_NOT_ENOUGH_BUFFER);
            Assert.Same(session, IntelMediaSdkEncoderSessionProvider.AcquireSession());

            // A memory allocation failure drops the session, and the next AcquireSession throws
            // with MFX_ERR_DEVICE_FAILED instead of opening a new one at once.
            session.NotifyEncoderFailure(mfxStatus.MFX_ERR_MEMORY_ALLOC);
            var recovering = Assert.Throws<IntelMediaSdkException>(() => IntelMediaSdkEncoderSessionProvider.AcquireSession());
            Assert.Equal(IntelMediaSdkException.IntelMediaSdkStatusCode.MFX_ERR_DEVICE_FAILED, recovering.StatusCode);
        }
    }
}
