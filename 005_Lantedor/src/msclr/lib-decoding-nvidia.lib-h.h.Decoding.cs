/*
 * Feeds compressed video packets to a native NVIDIA parser and collects the frames it shows. Parse
 * and FlushBuffers take m_lock, create the CuvidParser on first use, and call RunParser. RunParser
 * stores a fresh result list, the stopwatch and the cancellation token in fields, then calls
 * ParseVideoData. The parser's callbacks reach OnSequence, OnDecodePicture and OnDisplayPicture,
 * which share those fields and fill the list that RunParser returns. NativeNvidiaDecoder must be
 * initialized once before Render, because Render uses the CUDA context that Initialize stores.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Common;
using msclr;

namespace Lantedor.Nvidia
{
    internal partial class CuvidParser
    {
        // The native parser calls these; static, so they stay alive for every parser.
        private static readonly unsafe PFNVIDSEQUENCECALLBACK s_sequenceCallback = Module1.OnSequenceCallback;
        private static readonly unsafe PFNVIDDECODECALLBACK s_decodePictureCallback = Module1.OnDecodePictureCallback;
        private static readonly unsafe PFNVIDDISPLAYCALLBACK s_displayPictureCallback = Module1.OnDisplayPictureCallback;

        /// <summary>
        /// Creates the native parser; its callbacks reach the handlers through the GCHandle that m_self holds.
        /// </summary>
        public unsafe CuvidParser(string friendlyName, cudaVideoCodec_enum codec, int maxDecodeSurfaces, int maxDisplayDelay,
            SequenceCallbackHandler sequenceCallbackHandler, DecodePictureCallbackHandler decodePictureCallbackHandler,
            DisplayPictureCallbackHandler displayPictureCallbackHandler)
        {
            __sequenceCallbackHandler = sequenceCallbackHandler;
            __decodePictureCallbackHandler = decodePictureCallbackHandler;
            __displayPictureCallbackHandler = displayPictureCallbackHandler;
            m_logger = new LoggerHandle(GlobalLogManager.CreateInstanceLogger(this, friendlyName));
            m_self = new NativePointer();
            // The 8-byte block matches ParserHandle's size, and the same pointer goes into
            // pUserData, so every native callback receives this block first.
            ParserHandle* handle = (ParserHandle*)Module1.@new(8ul);
            // m_self owns the initialized block that ties the native callbacks back to this
            // instance.
            m_self.Assign(Module1.InitParserHandle(handle, this));
            // ulClockRate and ulErrorThreshold stay zero; the function pointers come from the
            // static delegates, not per-instance ones.
            var parameters = new _CUVIDPARSERPARAMS
            {
                CodecType = codec,
                ulMaxNumDecodeSurfaces = (uint)maxDecodeSurfaces,
                ulMaxDisplayDelay = (uint)maxDisplayDelay,
                pUserData = handle,
                pfnSequenceCallback = Marshal.GetFunctionPointerForDelegate(s_sequenceCallback),
                pfnDecodePicture = Marshal.GetFunctionPointerForDelegate(s_decodePictureCallback),
                pfnDisplayPicture = Marshal.GetFunctionPointerForDelegate(s_displayPictureCallback),
            };
            void* parser;
            // A failed create throws here, so m_cuVideoParser is set only for a parser that
            // exists.
            Module1.ThrowOnCudaError(Module1.cuvidCreateVideoParser(&parser, &parameters));
            m_cuVideoParser = parser;
        }
    }

    internal partial class VideoParser
    {
        /// <summary>
        /// Parse sends TIMESTAMP so the frameId comes back as the timestamp of each shown picture;
        /// FlushBuffers sends ENDOFSTREAM with no payload.
        /// </summary>
        private const uint CUVID_PKT_ENDOFSTREAM = 1;
        private const uint CUVID_PKT_TIMESTAMP = 2;

        private readonly string m_friendlyName;
        private readonly int m_maxDisplayDelay;

        /// <summary>
        /// Creates nothing native: the parser is made lazily by Parse, and the decoder by the first
        /// sequence callback.
        /// </summary>
        public VideoParser(string friendlyName, cudaVideoCodec_enum codec, int numRefFrames, ICudaContext cudaContext,
            INativeCudaFramePool cudaFramePool, int maxDisplayDelay = 0)
        {
            m_friendlyName = friendlyName;
            m_codec = codec;
            m_numRefFrames = numRefFrames;
            m_cudaContext = cudaContext;
            m_cudaFramePool = cudaFramePool;
            m_maxDisplayDelay = maxDisplayDelay;
            m_logger = new LoggerHandle(GlobalLogManager.CreateInstanceLogger(this, friendlyName));
            m_cuvidParser = new CuvidParserHandle();
            m_videoDecoder = new VideoDecoderHandle();
            m_decodedFrames = new List<DecodedFrame>();
            // One lock serializes Parse and FlushBuffers, because both go through RunParser and
            // overwrite the same per-call fields.
            m_lock = new object();
        }

        /// <summary>
        /// Feeds one packet (a frame of the stream) to the parser and returns the frames it shows; the stopwatch runs
        /// while pictures decode. After a reset a new parser starts, and its frames carry the next generation.
        /// </summary>
        public unsafe List<DecodedFrame> Parse(byte[] buffer, int dataOffset, int dataSize, long frameId, Stopwatch stopwatch, CancellationToken ct)
        {
            ThrowIfDisposed();
            lock (m_lock)
            {
                // An empty handle means no parser was ever made or it was reset; the new one gets
                // m_numRefFrames as its maximum number of decode surfaces.
                if (m_cuvidParser.get() == null)
                {
                    m_cuvidParser.reset(new CuvidParser(m_friendlyName, m_codec, m_numRefFrames, m_maxDisplayDelay,
                        OnSequence, OnDecodePicture, OnDisplayPicture));
                    // Each new parser bumps the generation, so frames shown before and after a
                    // reset differ in DecodedFrame's generation.
                    m_generation++;
                }
                // Pinning keeps the buffer in place while the native parser reads it; with offset
                // 4 and size 100, the parser reads bytes 4 to 103.
                fixed (byte* data = buffer)
                {
                    var packet = new _CUVIDSOURCEDATAPACKET
                    {
                        flags = CUVID_PKT_TIMESTAMP,
                        payload_size = (uint)dataSize,
                        payload = data + dataOffset,
                        timestamp = frameId,
                    };
                    return RunParser(&packet, stopwatch, ct);
                }
            }
        }

        /// <summary>
        /// Shows the pictures that the parser still holds.
        /// </summary>
        public unsafe List<DecodedFrame> FlushBuffers(CancellationToken ct)
        {
            ThrowIfDisposed();
            lock (m_lock)
            {
                // Without a parser there is nothing buffered, so an empty list is returned and no
                // parser is created.
                if (m_cuvidParser.get() == null)
                {
                    return new List<DecodedFrame>();
                }
                var packet = new _CUVIDSOURCEDATAPACKET { flags = CUVID_PKT_ENDOFSTREAM };
                // A fresh stopwatch keeps the decoding time of a flush out of any caller's
                // measurement.
                return RunParser(&packet, new Stopwatch(), ct);
            }
        }

        private unsafe List<DecodedFrame> RunParser(_CUVIDSOURCEDATAPACKET* packet, Stopwatch stopwatch, CancellationToken ct)
        {
            // A new list per call means the list returned earlier is never changed by later
            // callbacks.
            m_decodedFrames = new List<DecodedFrame>();
            // The callbacks take no stopwatch or token, so these fields carry them for the length
            // of this call.
            m_stopwatch = stopwatch;
            m_cancellationToken = ct;
            m_cuvidParser.get().ParseVideoData(packet);
            return m_decodedFrames;
        }

        /// <summary>
        /// A new format: the decoder is made again when the coded size changes.
        /// </summary>
        private unsafe int OnSequence(CUVIDEOFORMAT* videoFormat)
        {
            // With 4 reference frames and a format minimum of 8, this gives 8; the value is
            // returned to the parser and used only when a decoder is built.
            int numDecodeSurfaces = Math.Max(m_numRefFrames, videoFormat->min_num_decode_surfaces);
            // The decoder is kept when only the surface count or cropping changes; it is rebuilt
            // when none exists or the coded width or height differs.
            if (m_videoDecoder.get() == null || m_codedWidth != (int)videoFormat->coded_width || m_codedHeight != (int)videoFormat->coded_height)
            {
                // The old decoder is released before the new one is created.
                m_videoDecoder.reset(null);
                m_codedWidth = (int)videoFormat->coded_width;
                m_codedHeight = (int)videoFormat->coded_height;
                m_videoDecoder.reset(new VideoDecoder(m_friendlyName, m_cudaContext, m_codec, videoFormat, numDecodeSurfaces));
            }
            // Cropping and aspect ratio are refreshed on every sequence and apply to every picture
            // shown after it.
            m_cropping = new CropDimension(videoFormat->display_left, videoFormat->display_top, videoFormat->display_right, videoFormat->display_bottom);
            m_aspectRatioNumerator = videoFormat->display_aspect_ratio_x;
            m_aspectRatioDenominator = videoFormat->display_aspect_ratio_y;
            return numDecodeSurfaces;
        }

        private unsafe int OnDecodePicture(_CUVIDPICPARAMS* picParams)
        {
            // Only the time spent in Decode is added to the caller's stopwatch.
            m_stopwatch.Start();
            cudaError_enum result = m_videoDecoder.get().Decode(picParams);
            m_stopwatch.Stop();
            // A failed decode is logged and reported to the parser as 0 instead of throwing.
            if (result != cudaError_enum.CUDA_SUCCESS)
            {
                m_logger.get().TraceError("Decoding of {0} picture {1} failed: {2}", CudaVideoCodecToString(m_codec), picParams->CurrPicIdx, Module1.GetCudaErrorString(result));
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Copies the shown picture into a frame of the pool; nothing is copied once cancellation is requested.
        /// </summary>
        private unsafe int OnDisplayPicture(_CUVIDPARSERDISPINFO* parserDispInfo)
        {
            // Returning 1 lets parsing go on while the picture is dropped.
            if (m_cancellationToken.IsCancellationRequested)
            {
                return 1;
            }
            INativeCudaFrame frame = GetCudaFrame();
            try
            {
                // If the copy throws, the pool frame is disposed before the exception is rethrown,
                // so no frame is held by a failed copy.
                frame.CopyFrom(m_videoDecoder.get(), parserDispInfo->picture_index);
            }
            catch (Exception)
            {
                frame.Dispose();
                throw;
            }
            // The timestamp is the frameId that Parse put into the packet.
            m_decodedFrames.Add(new DecodedFrame(frame, parserDispInfo->timestamp, m_cropping, m_generation, m_aspectRatioNumerator, m_aspectRatioDenominator));
            m_decodedFrameCount++;
            return 1;
        }
    }

    public partial class NativeNvidiaDecoder
    {
        /// <summary>
        /// A decoder to prepare with Initialize.
        /// </summary>
        public NativeNvidiaDecoder()
        {
        }

        /// <summary>
        /// Prepares the decoder on the context, with NV12 frames from a pool of its own.
        /// </summary>
        public virtual void Initialize(ICudaContext cudaContext, Lantedor.VideoSurveillance.Common.Enumerations.EncodingType codec, int numRefFrames, int maxDisplayDelay)
        {
            Guard.ArgumentNotNull(cudaContext, "cudaContext");
            // A second Initialize throws without touching the logger, context or parser already
            // set.
            if (m_videoParser != null)
            {
                throw new InvalidOperationException("NativeNvidiaDecoder is already initialized");
            }
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            m_cudaContext = cudaContext;
            // Both enumerations number the codecs alike.
            m_videoParser = new VideoParser(null, Module1.ToCudaCodec((EncodingType)(int)codec), numRefFrames, cudaContext,
                new NativeCudaFramePool(cudaContext, VideoFrameFormat.NV12), maxDisplayDelay);
        }

        /// <summary>
        /// Draws the frame on a render target of the Direct3D 9Ex device.
        /// </summary>
        public virtual unsafe void Render(DecodedFrame frame, IntPtr d3dDevice)
        {
            AccessViolationCheck(5);
            // The surface is sized to the frame and disposed right after RenderTo.
            using (var surface = new InteropSurface(m_cudaContext, frame.Frame.Width, frame.Frame.Height, (IDirect3DDevice9Ex*)d3dDevice))
            {
                frame.Frame.RenderTo(surface);
            }
        }
    }
}
