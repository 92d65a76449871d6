// Stand-in for the CUDA runtime API (no GPU or NVIDIA driver here): the first fields of a device's properties.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct cudaDeviceProp
{
    public fixed sbyte name[256];
    public ulong totalGlobalMem;
    public int major;
    public int minor;
    public int multiProcessorCount;
}
