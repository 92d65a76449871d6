// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the kinds of INPUT.
namespace Lantedor.Interop.PInvoke
{
    public enum INPUT_Flags : uint
    {
        INPUT_MOUSE = 0,
        INPUT_KEYBOARD = 1,
        INPUT_HARDWARE = 2
    }
}
