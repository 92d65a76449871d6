// Stand-in for the Intel Media SDK (not here): how many frames of what kind a decoder needs.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct mfxFrameAllocRequest
{
    public mfxFrameInfo Info;
    public ushort Type;
    public ushort NumFrameMin;
    public ushort NumFrameSuggested;
}
