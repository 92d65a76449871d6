// Stand-in for the CUDA runtime API (no GPU or NVIDIA driver here): a registered graphics resource handle.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct cudaGraphicsResource
{
}
