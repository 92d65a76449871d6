// Stand-in for the Intel Media SDK (not here): the parameters of a decoder or encoder.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct mfxVideoParam
{
    public const uint MFX_CODEC_AVC = 0x20435641;
    public const uint MFX_CODEC_HEVC = 0x43564548;
    public const uint MFX_CODEC_JPEG = 0x4745504A;
    public const ushort MFX_IOPATTERN_OUT_SYSTEM_MEMORY = 0x20;

    public ushort AsyncDepth;
    public ushort IOPattern;
    public uint CodecId;
    public mfxFrameInfo FrameInfo;
}
