// Stand-in for the CUDA driver API (no GPU or NVIDIA driver here): a copy of rows between host and device memory.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct CUDA_MEMCPY2D_st
{
    public ulong srcXInBytes;
    public ulong srcY;
    public CUmemorytype_enum srcMemoryType;
    public void* srcHost;
    public ulong srcDevice;
    public cudaArray* srcArray;
    public ulong srcPitch;
    public ulong dstXInBytes;
    public ulong dstY;
    public CUmemorytype_enum dstMemoryType;
    public void* dstHost;
    public ulong dstDevice;
    public cudaArray* dstArray;
    public ulong dstPitch;
    public ulong WidthInBytes;
    public ulong Height;
}
