// Stand-in for the CUDA driver API (no GPU or NVIDIA driver here): a texture reference handle.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct CUtexref_st
{
}
