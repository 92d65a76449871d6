// Stand-in for the directory client's monitor entity (the framework assembly is not here): the applications a monitor
// belongs to.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public class MonitorOwners
    {
        public MonitorOwners(Guid masterApplication)
        {
            MasterApplication = masterApplication;
        }

        /// <summary>
        /// The application (workstation) that shows the monitor.
        /// </summary>
        public Guid MasterApplication { get; }
    }
}
