// Stand-in for the Intel Media SDK (not here): a session handle.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct _mfxSession
{
}
