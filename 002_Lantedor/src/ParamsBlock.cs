/*
 * The decoder's parameters as the stream header gave them, and its surface request.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct ParamsBlock
{
    public mfxVideoParam Param;
    public mfxFrameAllocRequest Request;
}
