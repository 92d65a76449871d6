// Stand-in for the client shell's monitor contract (the host framework is not here): an object a module adds, by name,
// to the context of a monitor window, so that its controls can bind to it.
namespace Lantedor.Epsilon.Common.Interfaces.Monitors
{
    public interface IMonitorContextExtension
    {
    }
}
