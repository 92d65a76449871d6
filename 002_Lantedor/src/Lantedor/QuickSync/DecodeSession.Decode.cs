/*
 * Wraps one Media SDK session and its H.264 decoder, whose output surfaces live in a single block
 * of system memory. AppendData grows and compacts a native bitstream buffer, InternalDecode feeds
 * that buffer to DecodeFrameAsync, and InitializeDecoder runs on the first call that carries a
 * complete header. Free surface indices sit in a blocking queue: each decode attempt takes one,
 * gives it back when no picture comes out or the picture lands in another surface, and otherwise
 * leaves it with the returned Frame. DisposeNativeResources closes the decoder before the session
 * and frees the native blocks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Common;
using msclr;

namespace Lantedor.QuickSync
{
    /// <summary>
    /// One Media SDK session with its H.264 decoder. The decoder starts on the first stream header; its surfaces are
    /// system memory (NV12) that a decoded Frame points into until it is recycled.
    /// </summary>
    partial class DecodeSession
    {
        /// <summary>
        /// One mebibyte (1,048,576 bytes), the smallest capacity the bitstream buffer grows to.
        /// </summary>
        private const int InitialBitstreamSize = 1 << 20;

        /// <summary>Milliseconds to wait for a decode to finish.</summary>
        private const uint SyncTimeout = 60000;

        public unsafe DecodeSession(int implementation, PerformanceMode performanceMode, ILogger logger)
        {
            m_performanceMode = performanceMode;
            m_logger = new LoggerHandle(logger);
            m_recycledBuffers = new Queue<byte[]>();
            m_freeFrameIndices = new BlockingQueueHandle();
            m_memoryPressure = new MemoryPressureHandle();
            m_response = new FrameAllocResponseHandle();

            // The session pointer starts null, so DisposeNativeResources skips MFXClose if MFXInit
            // below fails.
            m_session = (SessionContext*)Module1.@new((ulong)sizeof(SessionContext));
            m_session->Session = null;
            m_decoder = (DecoderContext*)Module1.@new((ulong)sizeof(DecoderContext));
            // Zero makes InternalDecode run InitializeDecoder on its first call that has data.
            m_decoder->Initialized = 0;
            m_params = (ParamsBlock*)Module1.@new((ulong)sizeof(ParamsBlock));
            *m_params = default(ParamsBlock);
            m_params->Param.CodecId = mfxVideoParam.MFX_CODEC_AVC;
            m_params->Param.IOPattern = mfxVideoParam.MFX_IOPATTERN_OUT_SYSTEM_MEMORY;
            // LowLatency gives depth 1, Balanced gives 2, and any other mode gives 4.
            m_params->Param.AsyncDepth = (ushort)(performanceMode == PerformanceMode.LowLatency ? 1 : performanceMode == PerformanceMode.Balanced ? 2 : 4);
            m_allocator = (AllocatorContext*)Module1.@new((ulong)sizeof(AllocatorContext));
            *m_allocator = default(AllocatorContext);
            m_bitStream = (mfxBitstream*)Module1.@new((ulong)sizeof(mfxBitstream));
            *m_bitStream = default(mfxBitstream);

            // Requests API version 1.0 as the minimum the implementation must offer.
            var version = new mfxVersion { Major = 1, Minor = 0 };
            _mfxSession* session;
            // A negative status throws here, which leaves m_session->Session null.
            Module1.ThrowOnFailure(Module1.MFXInit(implementation, &version, &session));
            m_session->Session = session;
        }

        /// <summary>
        /// Adds a frame of the stream after the data the decoder has not read yet.
        /// </summary>
        public unsafe void AppendData(byte[] data, int offset, int size, long reference)
        {
            mfxBitstream* bitstream = m_bitStream;
            // Compacts the buffer. For example, with DataOffset 300 and DataLength 200, bytes
            // 300..499 move to 0..199, dropping what the decoder already consumed.
            if (bitstream->DataOffset > 0)
            {
                Buffer.MemoryCopy(bitstream->Data + bitstream->DataOffset, bitstream->Data, bitstream->MaxLength, bitstream->DataLength);
                bitstream->DataOffset = 0;
            }
            if (bitstream->DataLength + (uint)size > bitstream->MaxLength)
            {
                // Grows to twice the needed length, with InitialBitstreamSize as the floor. For
                // example, 600,000 held bytes plus 100,000 new bytes give 1,400,000, while a first
                // 5,000-byte append gives 1,048,576.
                uint capacity = Math.Max((uint)InitialBitstreamSize, (bitstream->DataLength + (uint)size) * 2);
                byte* grown = (byte*)Module1.@new(capacity);
                if (bitstream->Data != null)
                {
                    Buffer.MemoryCopy(bitstream->Data, grown, capacity, bitstream->DataLength);
                    // The old buffer is freed with MaxLength, the size it was allocated with.
                    Module1.delete(bitstream->Data, bitstream->MaxLength);
                }
                bitstream->Data = grown;
                bitstream->MaxLength = capacity;
            }
            fixed (byte* source = data)
            {
                // New bytes go after the unread data, which starts at offset 0 after the
                // compaction above.
                Buffer.MemoryCopy(source + offset, bitstream->Data + bitstream->DataLength, size, size);
            }
            bitstream->DataLength += (uint)size;
            // Only the latest reference is kept. ToFrame reads it back from the output surface's
            // Data.TimeStamp.
            bitstream->TimeStamp = (ulong)reference;
        }

        /// <summary>
        /// Decodes what the bitstream holds (dataSize 0 drains the decoder) into free surfaces, and adds a Frame for
        /// each decoded picture. The stopwatch runs while the decoder works.
        /// </summary>
        public unsafe DecodeFrameResult InternalDecode(int dataSize, List<Frame> decodedFrames, Stopwatch stopwatch, CancellationToken ct)
        {
            if (m_decoder->Initialized == 0)
            {
                // A drain before the decoder has started, or data without a complete header yet,
                // reports MoreDataRequested and decodes nothing.
                if (dataSize == 0 || !InitializeDecoder())
                {
                    return DecodeFrameResult.MoreDataRequested;
                }
            }

            // A null bitstream tells DecodeFrameAsync to return the pictures it still buffers.
            mfxBitstream* bitstream = dataSize == 0 ? null : m_bitStream;
            int framesBefore = decodedFrames.Count;
            while (!ct.IsCancellationRequested)
            {
                // Blocks until a surface index is free. Cancellation ends the wait with an
                // exception rather than a result.
                int index = m_freeFrameIndices.op_MemberSelection().Take(ct);
                mfxFrameSurface1* output;
                _mfxSyncPoint* syncPoint;
                // The stopwatch covers the decode call, busy retries and the sync, but not the
                // wait for a free surface.
                stopwatch.Start();
                mfxStatus status = Module1.MFXVideoDECODE_DecodeFrameAsync(m_session->Session, bitstream, m_decodeSurfaces + index, &output, &syncPoint);
                // While the device is busy, the code waits a millisecond and retries with the same
                // surface.
                while (status == mfxStatus.MFX_WRN_DEVICE_BUSY)
                {
                    Thread.Sleep(1);
                    status = Module1.MFXVideoDECODE_DecodeFrameAsync(m_session->Session, bitstream, m_decodeSurfaces + index, &output, &syncPoint);
                }
                // With no sync point no picture came out, so the taken surface index goes back to
                // the queue.
                if (status < 0 || syncPoint == null)
                {
                    stopwatch.Stop();
                    m_freeFrameIndices.op_MemberSelection().Add(index);
                    // MORE_DATA ends the loop: the input is consumed, or when draining nothing is
                    // left.
                    if (status == mfxStatus.MFX_ERR_MORE_DATA)
                    {
                        break;
                    }
                    // MORE_SURFACE, or a warning without a picture, loops to take another surface
                    // and call again.
                    if (status == mfxStatus.MFX_ERR_MORE_SURFACE || status >= 0)
                    {
                        continue;
                    }
                    Module1.ThrowOnFailure(status);
                }
                // Waits up to SyncTimeout (60 s) for the picture, and a failure throws.
                Module1.ThrowOnFailure(Module1.MFXVideoCORE_SyncOperation(m_session->Session, syncPoint, SyncTimeout));
                stopwatch.Stop();
                // The pointer difference gives the output surface's slot in m_decodeSurfaces.
                int outputIndex = (int)(output - m_decodeSurfaces);
                // When the picture lands in a different surface than the one passed, the passed
                // surface is free again. The output index stays with the Frame.
                if (outputIndex != index)
                {
                    m_freeFrameIndices.op_MemberSelection().Add(index);
                }
                decodedFrames.Add(ToFrame(output, outputIndex));
            }
            // Returns Success if this call added at least one frame, whatever the list held
            // before.
            return decodedFrames.Count > framesBefore ? DecodeFrameResult.Success : DecodeFrameResult.MoreDataRequested;
        }

        private unsafe Frame ToFrame(mfxFrameSurface1* surface, int index)
        {
            // Resolution is the crop size, and the crop rectangle is given by its right and bottom
            // edges; for example, CropX 8 with CropW 1904 gives a right edge of 1912.
            mfxFrameInfo info = surface->Info;
            return new Frame(
                (long)surface->Data.TimeStamp,
                new Resolution(info.CropW, info.CropH),
                info.AspectRatioW,
                info.AspectRatioH,
                new CropDimension(info.CropX, info.CropY, info.CropX + info.CropW, info.CropY + info.CropH),
                surface->Data.Pitch,
                (nint)surface->Data.Y,
                (nint)surface->Data.UV,
                index);
        }

        /// <summary>
        /// Reads the stream header, then allocates the surfaces the decoder asks for and starts it; false while no
        /// header has come.
        /// </summary>
        private unsafe bool InitializeDecoder()
        {
            _mfxSession* session = m_session->Session;
            // DecodeHeader fills m_params->Param from the stream. MORE_DATA means no complete
            // header has arrived yet.
            mfxStatus status = Module1.MFXVideoDECODE_DecodeHeader(session, m_bitStream, &m_params->Param);
            if (status == mfxStatus.MFX_ERR_MORE_DATA)
            {
                return false;
            }
            Module1.ThrowOnFailure(status);
            // QueryIOSurf writes the frame info and the suggested surface count into Request.
            Module1.ThrowOnFailure(Module1.MFXVideoDECODE_QueryIOSurf(session, &m_params->Param, &m_params->Request));

            mfxFrameInfo info = m_params->Request.Info;
            int count = m_params->Request.NumFrameSuggested;
            // Rounds the width up to a multiple of 32: 1920 stays 1920, and 1366 becomes 1376.
            int pitch = (info.Width + 31) & ~31;
            // NV12 holds a Y plane of pitch times height plus a UV plane half that size. Pitch
            // 1920 with height 1088 gives 3,133,440 bytes.
            long surfaceBytes = (long)pitch * info.Height * 3 / 2;
            // All surfaces share one block of count times surfaceBytes.
            m_allocator->Bytes = surfaceBytes * count;
            m_allocator->Memory = (byte*)Module1.@new((ulong)m_allocator->Bytes);
            m_decodeSurfaces = (mfxFrameSurface1*)Module1.@new((ulong)(sizeof(mfxFrameSurface1) * count));
            var response = (mfxFrameAllocResponse*)Module1.@new(32ul);
            *response = default(mfxFrameAllocResponse);
            // Only the surface count is set in the response, which m_response then holds.
            response->NumFrameActual = (ushort)count;
            m_response.reset(response);
            m_memoryPressure.reset(new MemoryPressure(m_allocator->Bytes));
            // A new queue replaces the one held before, and the loop below fills it with every
            // index.
            m_freeFrameIndices.reset(new BlockingCollection<int>(new ConcurrentQueue<int>()));
            for (int i = 0; i < count; i++)
            {
                mfxFrameSurface1* surface = m_decodeSurfaces + i;
                *surface = default(mfxFrameSurface1);
                surface->Info = info;
                surface->Data.Pitch = (ushort)pitch;
                // Surface i starts i*surfaceBytes into the block, and its UV plane follows
                // directly after its Y plane.
                surface->Data.Y = m_allocator->Memory + surfaceBytes * i;
                surface->Data.UV = surface->Data.Y + (long)pitch * info.Height;
                m_freeFrameIndices.op_MemberSelection().Add(i);
            }
            // Kept so DisposeNativeResources can free the surface array with its allocated size.
            m_numDecodeSurfaces = count;

            // Init runs only after the surfaces exist. The flag is set only once Init has returned
            // without an error.
            Module1.ThrowOnFailure(Module1.MFXVideoDECODE_Init(session, &m_params->Param));
            m_decoder->Initialized = 1;
            m_logger.GetLogger().TraceInformation("QuickSync decoder started: {0}x{1}, {2} surfaces", info.CropW, info.CropH, count);
            return true;
        }

        /// <summary>
        /// Closes the decoder and the session and frees the surfaces, the bitstream and the native blocks, once.
        /// </summary>
        private unsafe void DisposeNativeResources()
        {
            // Repeat calls return at once, so each block is freed only once.
            if (m_disposed)
            {
                return;
            }
            m_disposed = true;
            if (m_session != null)
            {
                // The decoder is closed before the session that holds it.
                if (m_decoder != null && m_decoder->Initialized != 0)
                {
                    Module1.MFXVideoDECODE_Close(m_session->Session);
                }
                if (m_session->Session != null)
                {
                    Module1.MFXClose(m_session->Session);
                }
                Module1.delete(m_session, (ulong)sizeof(SessionContext));
                m_session = null;
            }
            if (m_decoder != null)
            {
                Module1.delete(m_decoder, (ulong)sizeof(DecoderContext));
                m_decoder = null;
            }
            if (m_params != null)
            {
                Module1.delete(m_params, (ulong)sizeof(ParamsBlock));
                m_params = null;
            }
            if (m_allocator != null)
            {
                // Frees the surface memory with the byte count recorded in InitializeDecoder.
                Module1.delete(m_allocator->Memory, (ulong)m_allocator->Bytes);
                Module1.delete(m_allocator, (ulong)sizeof(AllocatorContext));
                m_allocator = null;
            }
            if (m_decodeSurfaces != null)
            {
                Module1.delete(m_decodeSurfaces, (ulong)(sizeof(mfxFrameSurface1) * m_numDecodeSurfaces));
                m_decodeSurfaces = null;
            }
            if (m_bitStream != null)
            {
                // Bitstream data is freed with MaxLength, the size AppendData allocated.
                Module1.delete(m_bitStream->Data, m_bitStream->MaxLength);
                Module1.delete(m_bitStream, (ulong)sizeof(mfxBitstream));
                m_bitStream = null;
            }
        }
    }
}
