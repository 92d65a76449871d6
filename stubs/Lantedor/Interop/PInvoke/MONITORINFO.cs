// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the Win32 MONITORINFO
// structure (passed by reference as a class).
using System.Runtime.InteropServices;

namespace Lantedor.Interop.PInvoke
{
    [StructLayout(LayoutKind.Sequential)]
    public class MONITORINFO
    {
        public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

        public RECT rcMonitor;

        public RECT rcWork;

        public int dwFlags;
    }
}
