// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the Win32 MINMAXINFO
// structure of WM_GETMINMAXINFO.
using System.Runtime.InteropServices;

namespace Lantedor.Interop.PInvoke
{
    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO
    {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    }
}
