// Stand-in for the Intel Media SDK entry points and the C++ runtime memory calls that Module1 imports (no Intel GPU or
// Media SDK here): sessions and an H.264/H.265/JPEG decoder over the VideoDecodeDevice stand-in, which reads the
// stream headers for real and decodes into NV12 what it can; the encoder calls close what was opened. It checks
// what the SDK checks (handles, initialization, surfaces, the stream's format) and answers with the SDK's statuses.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VideoDecodeDevice;

internal partial class Module1
{
    internal const int MFX_IMPL_AUTO = 0;
    internal const int MFX_IMPL_SOFTWARE = 1;
    internal const int MFX_IMPL_HARDWARE = 2;
    internal const int MFX_IMPL_AUTO_ANY = 3;
    internal const int MFX_IMPL_HARDWARE_ANY = 4;

    /// <summary>
    /// Guards s_sdkHandles, so that registering, looking up and removing handles from different
    /// threads all see one consistent map.
    /// </summary>
    private static readonly object s_sdk = new object();
    /// <summary>
    /// Holds every live handle address and its session or sync point; a freed or unknown address
    /// reads back as null, which each entry point turns into an error status.
    /// </summary>
    private static readonly Dictionary<IntPtr, object> s_sdkHandles = new Dictionary<IntPtr, object>();

    /// <summary>
    /// Per-session state; Sequence stays null until DecodeHeader or MFXVideoDECODE_Init sets it,
    /// and MFXClose refuses a session whose Children list is not empty.
    /// </summary>
    private sealed class StandInSession
    {
        public int Implementation;
        public DeviceCodec? DecoderCodec;
        public SequenceHeader Sequence;
        public bool DecoderInitialized;
        public bool EncoderInitialized;
        public IntPtr Parent;
        public readonly List<IntPtr> Children = new List<IntPtr>();
    }

    /// <summary>
    /// Records the creating session so that SyncOperation can reject a sync point presented with
    /// another session.
    /// </summary>
    private sealed class StandInSyncPoint
    {
        public IntPtr Session;
    }

    /// <summary>
    /// The 8-byte block is never read or written; only its address matters, as a unique key that
    /// stays taken until FreeSdkHandle releases it.
    /// </summary>
    private static IntPtr NewSdkHandle(object value)
    {
        IntPtr handle = Marshal.AllocHGlobal(8);
        lock (s_sdk)
        {
            s_sdkHandles.Add(handle, value);
        }
        return handle;
    }

    /// <summary>
    /// Yields null for a null pointer, for an unknown address, or for a handle of the other type
    /// (the as cast), so a sync point passed as a session fails the lookup.
    /// </summary>
    private static unsafe T GetSdkHandle<T>(void* handle) where T : class
    {
        lock (s_sdk)
        {
            object value;
            return handle != null && s_sdkHandles.TryGetValue((IntPtr)handle, out value) ? value as T : null;
        }
    }

    /// <summary>
    /// The entry is removed before the block is freed, because once freed the allocator may hand
    /// the same address to NewSdkHandle, whose Add would otherwise throw on the stale key.
    /// </summary>
    private static unsafe void FreeSdkHandle(void* handle)
    {
        lock (s_sdk)
        {
            s_sdkHandles.Remove((IntPtr)handle);
        }
        Marshal.FreeHGlobal((IntPtr)handle);
    }

    #region C++ runtime

    /// <summary>
    /// The size goes through long to IntPtr for AllocHGlobal; delete below frees the block with
    /// FreeHGlobal and ignores its size argument.
    /// </summary>
    internal static unsafe void* @new(ulong size)
    {
        return Marshal.AllocHGlobal((IntPtr)(long)size).ToPointer();
    }

    internal static unsafe void delete(void* pointer, ulong size)
    {
        if (pointer != null)
        {
            Marshal.FreeHGlobal((IntPtr)pointer);
        }
    }

    #endregion

    #region Sessions

    /// <summary>
    /// Only an implementation value from 0 to 4 and a major version of at most 1 are accepted; a
    /// null version pointer skips the version check.
    /// </summary>
    internal static unsafe mfxStatus MFXInit(int implementation, mfxVersion* version, _mfxSession** session)
    {
        if (session == null)
        {
            return mfxStatus.MFX_ERR_NULL_PTR;
        }
        if (implementation < MFX_IMPL_AUTO || implementation > MFX_IMPL_HARDWARE_ANY)
        {
            return mfxStatus.MFX_ERR_UNSUPPORTED;
        }
        if (version != null && version->Major > 1)
        {
            return mfxStatus.MFX_ERR_UNSUPPORTED;
        }
        *session = (_mfxSession*)NewSdkHandle(new StandInSession { Implementation = implementation });
        return mfxStatus.MFX_ERR_NONE;
    }

    /// <summary>
    /// A session that still lists joined children fails with MFX_ERR_UNDEFINED_BEHAVIOR, so they
    /// must be disjoined first; after success the handle is gone and later calls with it get
    /// MFX_ERR_INVALID_HANDLE.
    /// </summary>
    internal static unsafe mfxStatus MFXClose(_mfxSession* session)
    {
        StandInSession state = GetSdkHandle<StandInSession>(session);
        if (state == null)
        {
            return mfxStatus.MFX_ERR_INVALID_HANDLE;
        }
        if (state.Children.Count > 0)
        {
            return mfxStatus.MFX_ERR_UNDEFINED_BEHAVIOR;
        }
        FreeSdkHandle(session);
        return mfxStatus.MFX_ERR_NONE;
    }

    /// <summary>
    /// Only a joined child can disjoin; the ?. lets it detach even when its parent handle has
    /// already been freed.
    /// </summary>
    internal static unsafe mfxStatus MFXDisjoinSession(_mfxSession* session)
    {
        StandInSession child = GetSdkHandle<StandInSession>(session);
        if (child == null)
        {
            return mfxStatus.MFX_ERR_INVALID_HANDLE;
        }
        if (child.Parent == IntPtr.Zero)
        {
            return mfxStatus.MFX_ERR_UNDEFINED_BEHAVIOR;
        }
        GetSdkHandle<StandInSession>((void*)child.Parent)?.Children.Remove((IntPtr)session);
        child.Parent = IntPtr.Zero;
        return mfxStatus.MFX_ERR_NONE;
    }

    /// <summary>
    /// The session is checked first (MFX_ERR_INVALID_HANDLE); an unknown or foreign sync point
    /// gives MFX_ERR_NULL_PTR. The wait argument is not used, and since success frees the sync
    /// point, syncing it twice returns MFX_ERR_NULL_PTR.
    /// </summary>
    internal static unsafe mfxStatus MFXVideoCORE_SyncOperation(_mfxSession* session, _mfxSyncPoint* syncPoint, uint wait)
    {
        StandInSyncPoint operation = GetSdkHandle<StandInSyncPoint>(syncPoint);
        if (GetSdkHandle<StandInSession>(session) == null)
        {
            return mfxStatus.MFX_ERR_INVALID_HANDLE;
        }
        if (operation == null || operation.Session != (IntPtr)session)
        {
            return mfxStatus.MFX_ERR_NULL_PTR;
        }
        // The stand-in decodes as it is asked, so the operation is done.
        FreeSdkHandle(syncPoint);
        return mfxStatus.MFX_ERR_NONE;
    }

    #endregion

    #region Decoder

    /// <summary>
    /// Any codec id outside these three gives null, which both callers report as
    /// MFX_ERR_UNSUPPORTED.
    /// </summary>
    private static DeviceCodec? ToDeviceCodec(uint codecId)
    {
        switch (codecId)
        {
            case mfxVideoParam.MFX_CODEC_AVC: return DeviceCodec.H264;
            case mfxVideoParam.MFX_CODEC_HEVC: return DeviceCodec.Hevc;
            case mfxVideoParam.MFX_CODEC_JPEG: return DeviceCodec.Jpeg;
            default: return null;
        }
    }

    /// <summary>
    /// Example: a header with a coded size of 1920x1088, a display size of 1920x1080 and no crop
    /// offset gives Width 1920, Height 1088, CropW 1920, CropH 1080. The casts to ushort keep only
    /// the low 16 bits of larger values.
    /// </summary>
    private static mfxFrameInfo ToFrameInfo(SequenceHeader sequence)
    {
        return new mfxFrameInfo
        {
            FourCC = mfxFrameInfo.MFX_FOURCC_NV12,
            ChromaFormat = mfxFrameInfo.MFX_CHROMAFORMAT_YUV420,
            Width = (ushort)sequence.CodedWidth,
            Height = (ushort)sequence.CodedHeight,
            CropX = (ushort)sequence.CropLeft,
            CropY = (ushort)sequence.CropTop,
            CropW = (ushort)sequence.DisplayWidth,
            CropH = (ushort)sequence.DisplayHeight,
            AspectRatioW = 1,
            AspectRatioH = 1,
        };
    }

    /// <summary>
    /// Copies DataLength bytes starting at Data + DataOffset and parses them as one access unit;
    /// the offset is left unchanged for callers to advance, and a FormatException from Parse is
    /// caught by both callers.
    /// </summary>
    private static unsafe AccessUnit ReadAccessUnit(DeviceCodec codec, mfxBitstream* bitstream)
    {
        var data = new byte[bitstream->DataLength];
        Marshal.Copy((IntPtr)(bitstream->Data + bitstream->DataOffset), data, 0, data.Length);
        return AccessUnit.Parse(codec, data, 0, data.Length);
    }

    /// <summary>
    /// Reads the stream's header from the bitstream; data before it is used up. Without a header: MFX_ERR_MORE_DATA.
    /// </summary>
    internal static unsafe mfxStatus MFXVideoDECODE_DecodeHeader(_mfxSession* session, mfxBitstream* bitstream, mfxVideoParam* parameters)
    {
        StandInSession state = GetSdkHandle<StandInSession>(session);
        if (state == null)
        {
            return mfxStatus.MFX_ERR_INVALID_HANDLE;
        }
        if (bitstream == null || parameters == null)
        {
            return mfxStatus.MFX_ERR_NULL_PTR;
        }
        // The caller must set CodecId before the call; the header is parsed with that codec.
        DeviceCodec? codec = ToDeviceCodec(parameters->CodecId);
        if (codec == null)
        {
            return mfxStatus.MFX_ERR_UNSUPPORTED;
        }
        AccessUnit unit;
        try
        {
            unit = ReadAccessUnit(codec.Value, bitstream);
        }
        catch (FormatException)
        {
            return mfxStatus.MFX_ERR_UNDEFINED_BEHAVIOR;
        }
        // Without a header the whole buffer is consumed, so the caller appends more data; on
        // success the offset is not advanced, which leaves the same bytes for DecodeFrameAsync.
        if (unit.Sequence == null)
        {
            bitstream->DataOffset += bitstream->DataLength;
            bitstream->DataLength = 0;
            return mfxStatus.MFX_ERR_MORE_DATA;
        }
        parameters->FrameInfo = ToFrameInfo(unit.Sequence);
        // Kept so that QueryIOSurf and MFXVideoDECODE_Init can use the stream's reference frame
        // count.
        state.Sequence = unit.Sequence;
        return mfxStatus.MFX_ERR_NONE;
    }

    /// <summary>
    /// The decoder keeps the stream's reference frames and one more, plus one a step of asynchronous depth.
    /// </summary>
    internal static unsafe mfxStatus MFXVideoDECODE_QueryIOSurf(_mfxSession* session, mfxVideoParam* parameters, mfxFrameAllocRequest* request)
    {
        StandInSession state = GetSdkHandle<StandInSession>(session);
        if (state == null)
        {
            return mfxStatus.MFX_ERR_INVALID_HANDLE;
        }
        if (parameters == null || request == null)
        {
            return mfxStatus.MFX_ERR_NULL_PTR;
        }
        if (parameters->FrameInfo.Width == 0 || parameters->FrameInfo.Height == 0)
        {
            return mfxStatus.MFX_ERR_INVALID_VIDEO_PARAM;
        }
        // Example: 4 reference frames and AsyncDepth 0 give NumFrameMin 5 and NumFrameSuggested 4
        // + 1 + 1 = 6; with no header yet, the count of 1 gives 2 and 3.
        int references = state.Sequence?.ReferenceFrames ?? 1;
        request->Info = parameters->FrameInfo;
        request->NumFrameMin = (ushort)(references + 1);
        request->NumFrameSuggested = (ushort)(references + 1 + Math.Max((int)parameters->AsyncDepth, 1));
        return mfxStatus.MFX_ERR_NONE;
    }

    internal static unsafe mfxStatus MFXVideoDECODE_Init(_mfxSession* session, mfxVideoParam* parameters)
    {
        StandInSession state = GetSdkHandle<StandInSession>(session);
        if (state == null)
        {
            return mfxStatus.MFX_ERR_INVALID_HANDLE;
        }
        if (state.DecoderInitialized)
        {
            return mfxStatus.MFX_ERR_UNDEFINED_BEHAVIOR;
        }
        // The parameters pointer is not null-checked here, unlike in the other decoder calls.
        DeviceCodec? codec = ToDeviceCodec(parameters->CodecId);
        if (codec == null)
        {
            return mfxStatus.MFX_ERR_UNSUPPORTED;
        }
        mfxFrameInfo info = parameters->FrameInfo;
        // The crop rectangle must lie inside the coded frame: CropX 0 with CropW 1920 passes for
        // Width 1920, while CropX 8 with CropW 1920 fails.
        if (info.FourCC != mfxFrameInfo.MFX_FOURCC_NV12 || info.Width == 0 || info.Height == 0 || info.CropX + info.CropW > info.Width || info.CropY + info.CropH > info.Height)
        {
            return mfxStatus.MFX_ERR_INVALID_VIDEO_PARAM;
        }
        state.DecoderCodec = codec;
        // The crop is passed as end coordinates (CropX + CropW, CropY + CropH). The reference
        // count comes from an earlier DecodeHeader, or is 1 without one.
        state.Sequence = new SequenceHeader(codec.Value, info.Width, info.Height, info.CropX, info.CropY, info.CropX + info.CropW, info.CropY + info.CropH, state.Sequence?.ReferenceFrames ?? 1);
        state.DecoderInitialized = true;
        return mfxStatus.MFX_ERR_NONE;
    }

    /// <summary>
    /// Only the flag is cleared; DecoderCodec and Sequence remain, so a later Init keeps the stored
    /// reference frame count.
    /// </summary>
    internal static unsafe mfxStatus MFXVideoDECODE_Close(_mfxSession* session)
    {
        StandInSession state = GetSdkHandle<StandInSession>(session);
        if (state == null)
        {
            return mfxStatus.MFX_ERR_INVALID_HANDLE;
        }
        if (!state.DecoderInitialized)
        {
            return mfxStatus.MFX_ERR_NOT_INITIALIZED;
        }
        state.DecoderInitialized = false;
        return mfxStatus.MFX_ERR_NONE;
    }

    /// <summary>
    /// Decodes the picture of the bitstream into the work surface, which is then the output: a JPEG for real, other
    /// pictures in the stream's size, grey. A null bitstream drains the decoder, which holds no pictures back. A
    /// header of another format asks for a new initialization (MFX_ERR_INCOMPATIBLE_VIDEO_PARAM).
    /// </summary>
    internal static unsafe mfxStatus MFXVideoDECODE_DecodeFrameAsync(_mfxSession* session, mfxBitstream* bitstream, mfxFrameSurface1* work, mfxFrameSurface1** output, _mfxSyncPoint** syncPoint)
    {
        StandInSession state = GetSdkHandle<StandInSession>(session);
        if (state == null)
        {
            return mfxStatus.MFX_ERR_INVALID_HANDLE;
        }
        if (!state.DecoderInitialized)
        {
            return mfxStatus.MFX_ERR_NOT_INITIALIZED;
        }
        if (work == null || output == null || syncPoint == null)
        {
            return mfxStatus.MFX_ERR_NULL_PTR;
        }
        // Pictures are never held back, so a null or empty bitstream (a drain) finishes at once
        // with MFX_ERR_MORE_DATA.
        if (bitstream == null || bitstream->DataLength == 0)
        {
            return mfxStatus.MFX_ERR_MORE_DATA;
        }
        // A surface the application still has locked cannot be written; MFX_ERR_MORE_SURFACE asks
        // for another one.
        if (work->Data.Locked != 0)
        {
            return mfxStatus.MFX_ERR_MORE_SURFACE;
        }
        // The surface needs both NV12 planes and at least the coded size recorded at Init, so the
        // write below stays inside them.
        if (work->Data.Y == null || work->Data.UV == null || work->Info.Width < state.Sequence.CodedWidth || work->Info.Height < state.Sequence.CodedHeight)
        {
            return mfxStatus.MFX_ERR_UNDEFINED_BEHAVIOR;
        }
        AccessUnit unit;
        try
        {
            unit = ReadAccessUnit(state.DecoderCodec.Value, bitstream);
        }
        catch (FormatException)
        {
            return mfxStatus.MFX_ERR_UNDEFINED_BEHAVIOR;
        }
        // Only a change of coded size counts as incompatible. The bitstream is not consumed here,
        // so after a new initialization the same buffer can be decoded again.
        if (unit.Sequence != null && (unit.Sequence.CodedWidth != state.Sequence.CodedWidth || unit.Sequence.CodedHeight != state.Sequence.CodedHeight))
        {
            return mfxStatus.MFX_ERR_INCOMPATIBLE_VIDEO_PARAM;
        }
        // The whole buffer is consumed even when it holds no picture, so a headers-only buffer
        // ends with MFX_ERR_MORE_DATA.
        bitstream->DataOffset += bitstream->DataLength;
        bitstream->DataLength = 0;
        if (unit.Pictures == 0)
        {
            return mfxStatus.MFX_ERR_MORE_DATA;
        }
        // A header inside this unit takes precedence for the write, but the crop written just
        // below always comes from the session's sequence.
        PictureWriter.WriteNv12(unit.Sequence ?? state.Sequence, unit.Jpeg, work->Data.Y, work->Data.UV, work->Data.Pitch);
        work->Info.CropX = (ushort)state.Sequence.CropLeft;
        work->Info.CropY = (ushort)state.Sequence.CropTop;
        work->Info.CropW = (ushort)state.Sequence.DisplayWidth;
        work->Info.CropH = (ushort)state.Sequence.DisplayHeight;
        work->Info.AspectRatioW = 1;
        work->Info.AspectRatioH = 1;
        // The output surface carries the bitstream's timestamp, since each buffer yields at most
        // one picture.
        work->Data.TimeStamp = bitstream->TimeStamp;
        *output = work;
        *syncPoint = (_mfxSyncPoint*)NewSdkHandle(new StandInSyncPoint { Session = (IntPtr)session });
        return mfxStatus.MFX_ERR_NONE;
    }

    #endregion

    #region Encoder

    /// <summary>
    /// Mirrors MFXVideoDECODE_Close: it returns MFX_ERR_NOT_INITIALIZED unless EncoderInitialized
    /// is set, and otherwise only clears the flag.
    /// </summary>
    internal static unsafe mfxStatus MFXVideoENCODE_Close(_mfxSession* session)
    {
        StandInSession state = GetSdkHandle<StandInSession>(session);
        if (state == null)
        {
            return mfxStatus.MFX_ERR_INVALID_HANDLE;
        }
        if (!state.EncoderInitialized)
        {
            return mfxStatus.MFX_ERR_NOT_INITIALIZED;
        }
        state.EncoderInitialized = false;
        return mfxStatus.MFX_ERR_NONE;
    }

    #endregion
}
