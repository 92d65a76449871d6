// Stand-in for the platform's plug-in contract (the framework assembly is not here): a plug-in that enrolls units (hardware) of a kind in the system; modules
// hold such plug-ins and their loader adds them to the workspace's services.
namespace Lantedor.Platform.Interfaces.Units
{
    public interface IUnitEnroller
    {
    }
}
