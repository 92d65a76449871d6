// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the extended window styles (GWL_EXSTYLE).
using System;

namespace Lantedor.Interop.PInvoke
{
    [Flags]
    public enum WindowExStyles : uint
    {
    }
}
