// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the relations that GetWindow follows, with their Win32 values.
namespace Lantedor.Interop.PInvoke
{
    public enum GetWindowCmd : uint
    {
        GW_HWNDPREV = 3
    }
}
