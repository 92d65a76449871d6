/*
 * The native side of a Media SDK decoder: whether it was initialized on its session.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct DecoderContext
{
    public int Initialized;
}
