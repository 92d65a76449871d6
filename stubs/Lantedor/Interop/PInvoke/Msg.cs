// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the window messages that the code handles, with their Win32 values.
namespace Lantedor.Interop.PInvoke
{
    public enum Msg
    {
        WM_MOVE = 0x0003,
        WM_SIZE = 0x0005,
        WM_ACTIVATE = 0x0006,
        WM_MOUSEACTIVATE = 0x0021,
        WM_GETMINMAXINFO = 0x0024,
        WM_WINDOWPOSCHANGING = 0x0046,
        WM_WINDOWPOSCHANGED = 0x0047,
        WM_MOUSEMOVE = 0x0200,
        WM_MOVING = 0x0216,
        WM_ENTERSIZEMOVE = 0x0231,
        WM_EXITSIZEMOVE = 0x0232
    }
}
