// Stand-in for the NVIDIA video decoder API (no GPU or NVIDIA driver here): how a decoder is made.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _CUVIDDECODECREATEINFO
{
    public uint ulWidth;
    public uint ulHeight;
    public uint ulNumDecodeSurfaces;
    public cudaVideoCodec_enum CodecType;
    public uint ulCreationFlags;
    public int display_left;
    public int display_top;
    public int display_right;
    public int display_bottom;
    public uint ulTargetWidth;
    public uint ulTargetHeight;
    public uint ulNumOutputSurfaces;
    public _CUcontextlock_st* vidLock;
}
