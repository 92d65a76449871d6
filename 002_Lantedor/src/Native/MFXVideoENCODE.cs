// Stand-in for the Intel Media SDK's C++ wrapper (not here): an encoder bound to a session.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct MFXVideoENCODE
{
    public _mfxSession* m_session;
}
