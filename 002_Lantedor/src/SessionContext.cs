/*
 * The native side of a Media SDK session: the session handle the decoder works in.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct SessionContext
{
    public _mfxSession* Session;
}
