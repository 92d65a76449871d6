// Stand-in for the NVIDIA video decoder API (no GPU or NVIDIA driver here): how a video parser is made; its
// callbacks (native function pointers: PFNVIDSEQUENCECALLBACK, PFNVIDDECODECALLBACK, PFNVIDDISPLAYCALLBACK) get
// pUserData first.
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _CUVIDPARSERPARAMS
{
    public cudaVideoCodec_enum CodecType;
    public uint ulMaxNumDecodeSurfaces;
    public uint ulClockRate;
    public uint ulErrorThreshold;
    public uint ulMaxDisplayDelay;
    public void* pUserData;
    public IntPtr pfnSequenceCallback;
    public IntPtr pfnDecodePicture;
    public IntPtr pfnDisplayPicture;
}
