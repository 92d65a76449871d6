// Stand-in for the platform's plug-in contract (the framework assembly is not here): a plug-in that a component the modules of a workspace share; modules
// hold such plug-ins and their loader adds them to the workspace's services.
namespace Lantedor.Epsilon.Common.Interfaces.SharedComponents
{
    public interface ISharedComponent
    {
        /// <summary>
        /// True while the component serves the workspace (or the page that shows it).
        /// </summary>
        bool IsInUse { get; }

        event System.EventHandler IsInUseChanged;
    }
}
