// Stand-in for the CUDA driver API (no GPU or NVIDIA driver here): a module handle.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct CUmod_st
{
}
