// Stand-in for the Intel Media SDK (not here): the handle of an asynchronous operation.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct _mfxSyncPoint
{
}
