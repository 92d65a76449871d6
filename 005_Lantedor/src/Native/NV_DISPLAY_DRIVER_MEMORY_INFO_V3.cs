// Stand-in for NVAPI (no GPU or NVIDIA driver here): a GPU's memory, in kilobytes, with the evictions.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct NV_DISPLAY_DRIVER_MEMORY_INFO_V3
{
    public uint version;
    public uint dedicatedVideoMemory;
    public uint availableDedicatedVideoMemory;
    public uint systemVideoMemory;
    public uint sharedSystemMemory;
    public uint curAvailableDedicatedVideoMemory;
    public uint dedicatedVideoMemoryEvictionsSize;
    public uint dedicatedVideoMemoryEvictionCount;
}
