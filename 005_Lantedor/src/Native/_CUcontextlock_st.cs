// Stand-in for the NVIDIA video decoder API (NVCUVID) (no GPU or NVIDIA driver here): a context lock handle.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct _CUcontextlock_st
{
}
