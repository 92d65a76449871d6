// Stand-in for the Intel Media SDK (not here): a frame surface.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct mfxFrameSurface1
{
    public mfxFrameInfo Info;
    public mfxFrameData Data;
}
