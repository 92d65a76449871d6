// Stand-in for the Intel Media SDK (not here): the size, crop and pixel format of frames.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct mfxFrameInfo
{
    public const uint MFX_FOURCC_NV12 = 0x3231564E;
    public const ushort MFX_CHROMAFORMAT_YUV420 = 1;

    public uint FourCC;
    public ushort Width;
    public ushort Height;
    public ushort CropX;
    public ushort CropY;
    public ushort CropW;
    public ushort CropH;
    public ushort AspectRatioW;
    public ushort AspectRatioH;
    public ushort ChromaFormat;
}
