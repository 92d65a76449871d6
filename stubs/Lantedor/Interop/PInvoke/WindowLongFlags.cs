// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the values
// GetWindowLong/SetWindowLong read and write.
namespace Lantedor.Interop.PInvoke
{
    public enum WindowLongFlags
    {
        GWL_HWNDPARENT = -8,
        GWL_STYLE = -16,
        GWL_EXSTYLE = -20
    }
}
