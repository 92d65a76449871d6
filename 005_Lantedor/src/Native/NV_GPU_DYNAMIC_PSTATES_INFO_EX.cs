// Stand-in for NVAPI (no GPU or NVIDIA driver here): the load of a GPU's domains (graphics, frame buffer, video
// engine, bus), in percent.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct NV_GPU_DYNAMIC_PSTATES_INFO_EX
{
    public uint version;
    public uint flags;
    /// <summary>Eight domains of two words each: present (bit 0) and percentage.</summary>
    public fixed uint utilization[16];
}
