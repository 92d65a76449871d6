// Stand-in for the framework's Win32 interop declarations (the framework assembly is not here): the virtual key codes
// the code sends.
namespace Lantedor.Interop.PInvoke
{
    public enum VirtualKeyShort : ushort
    {
        LEFT = 0x25,
        RIGHT = 0x27,
        LWIN = 0x5B
    }
}
