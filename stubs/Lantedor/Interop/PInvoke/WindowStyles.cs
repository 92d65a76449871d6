// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the window styles (GWL_STYLE), with their Win32 values.
using System;

namespace Lantedor.Interop.PInvoke
{
    [Flags]
    public enum WindowStyles : uint
    {
        WS_SIZEBOX = 0x00040000
    }
}
