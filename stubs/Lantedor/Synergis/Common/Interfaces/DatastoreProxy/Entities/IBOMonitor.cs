// Stand-in for the directory client's monitor entity (the framework assembly is not here): a monitor of a workstation,
// which other workstations send commands to.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOMonitor : IBOEntity
    {
        /// <summary>
        /// The applications the monitor belongs to.
        /// </summary>
        MonitorOwners Owners { get; }
    }
}
