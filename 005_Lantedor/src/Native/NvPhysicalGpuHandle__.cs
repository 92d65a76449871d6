// Stand-in for the NVAPI (no GPU or NVIDIA driver here): a physical GPU handle.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct NvPhysicalGpuHandle__
{
}
