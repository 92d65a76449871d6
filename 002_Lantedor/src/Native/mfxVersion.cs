// Stand-in for the Intel Media SDK (not here): an API version.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct mfxVersion
{
    public ushort Minor;
    public ushort Major;
}
