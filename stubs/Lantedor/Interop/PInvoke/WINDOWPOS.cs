// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the Win32 WINDOWPOS structure of WM_WINDOWPOSCHANGING and WM_WINDOWPOSCHANGED.
using System;
using System.Runtime.InteropServices;

namespace Lantedor.Interop.PInvoke
{
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPOS
    {
        public IntPtr hwnd;
        public IntPtr hwndInsertAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public uint flags;
    }
}
