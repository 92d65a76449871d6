// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): what MonitorFromWindow
// gives for a window on no monitor.
namespace Lantedor.Interop.PInvoke
{
    public enum MonitorFromWindow : uint
    {
        MONITOR_DEFAULTTONULL = 0,
        MONITOR_DEFAULTTOPRIMARY = 1,
        MONITOR_DEFAULTTONEAREST = 2
    }
}
