// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the Win32 INPUT
// structure that SendInput takes (a keyboard input here).
using System.Runtime.InteropServices;

namespace Lantedor.Interop.PInvoke
{
    [StructLayout(LayoutKind.Sequential)]
    public struct INPUT
    {
        public INPUT_Flags Type;
        public InputUnion Data;
    }
}
