// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the SetWindowPos flags, with their Win32 values.
using System;

namespace Lantedor.Interop.PInvoke
{
    [Flags]
    public enum SetWindowPosFlags : uint
    {
        SWP_NOSIZE = 0x0001,
        SWP_NOMOVE = 0x0002,
        SWP_NOACTIVATE = 0x0010,
        SWP_FRAMECHANGED = 0x0020
    }
}
