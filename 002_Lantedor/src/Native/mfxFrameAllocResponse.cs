// Stand-in for the Intel Media SDK (not here): the frames an allocator made (32 bytes).
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 32)]
public unsafe struct mfxFrameAllocResponse
{
    public IntPtr* mids;
    public ushort NumFrameActual;
}
