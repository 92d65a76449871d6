// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the Win32 RECT structure.
using System.Runtime.InteropServices;

namespace Lantedor.Interop.PInvoke
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public System.Drawing.Rectangle Rect => System.Drawing.Rectangle.FromLTRB(left, top, right, bottom);
    }
}
