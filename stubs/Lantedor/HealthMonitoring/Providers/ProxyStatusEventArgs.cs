// Stand-in for the health monitoring client (the server it reports to is not here): the application whose connection
// to the directory changed.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.HealthMonitoring.Providers
{
    public class ProxyStatusEventArgs : EventArgs
    {
        public ProxyStatusEventArgs(ApplicationType applicationType, Guid applicationGuid, string machineName)
        {
            ApplicationType = applicationType;
            ApplicationGuid = applicationGuid;
            MachineName = machineName;
        }

        public ApplicationType ApplicationType { get; }

        public Guid ApplicationGuid { get; }

        public string MachineName { get; }
    }
}
