// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the show commands of a
// window (WINDOWPLACEMENT.showCmd).
namespace Lantedor.Interop.PInvoke
{
    public enum ShowWindowStyle : uint
    {
        SW_HIDE = 0,
        SW_SHOWNORMAL = 1,
        SW_SHOWMINIMIZED = 2,
        SW_SHOWMAXIMIZED = 3,
        SW_SHOWNA = 8
    }
}
