// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the Win32 WINDOWPLACEMENT structure.
using System.Runtime.InteropServices;

namespace Lantedor.Interop.PInvoke
{
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public uint length;
        public uint flags;
        public uint showCmd;
        public POINT ptMinPosition;
        public POINT ptMaxPosition;
        public RECT rcNormalPosition;
    }
}
