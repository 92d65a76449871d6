// Stand-in for the SDK's joystick contract (the framework assembly is not here): a joystick a CCTV keyboard drives cameras with.
namespace Lantedor.Synergis.Common.Interfaces.Joystick
{
    public interface IJoystick
    {
    }
}
