// The native holder of a video parser's GCHandle: the first 8 bytes are the handle.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct ParserHandle
{
    private long m_handle;
}
