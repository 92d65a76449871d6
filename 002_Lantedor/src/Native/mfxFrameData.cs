// Stand-in for the Intel Media SDK (not here): where a frame's pixels are (NV12: Y rows, then interleaved UV rows).
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct mfxFrameData
{
    public byte* Y;
    public byte* UV;
    public ushort Pitch;
    public ushort Locked;
    public ulong TimeStamp;
}
