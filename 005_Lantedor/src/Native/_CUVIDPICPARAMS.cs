// Stand-in for the NVIDIA video decoder API (no GPU or NVIDIA driver here): one picture for the decoder.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _CUVIDPICPARAMS
{
    public int PicWidthInMbs;
    public int FrameHeightInMbs;
    public int CurrPicIdx;
    public int intra_pic_flag;
    public uint nBitstreamDataLen;
    public byte* pBitstreamData;
}
