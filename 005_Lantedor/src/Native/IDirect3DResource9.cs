// Stand-in for the Direct3D 9 COM interfaces (no GPU or NVIDIA driver here): a resource pointer.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct IDirect3DResource9
{
}
