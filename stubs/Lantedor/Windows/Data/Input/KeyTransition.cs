// Stand-in for the UI framework's input devices (the devices are not here): whether a key of a device went down or up.
namespace Lantedor.Windows.Data.Input
{
    public enum KeyTransition
    {
        Up,
        Down
    }
}
