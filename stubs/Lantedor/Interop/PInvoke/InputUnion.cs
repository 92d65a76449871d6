// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the input of an INPUT
// structure (the keyboard one; the union is as large as the mouse one).
using System.Runtime.InteropServices;

namespace Lantedor.Interop.PInvoke
{
    [StructLayout(LayoutKind.Explicit, Size = 32)]
    public struct InputUnion
    {
        [FieldOffset(0)]
        public KEYBDINPUT Keyboard;
    }
}
