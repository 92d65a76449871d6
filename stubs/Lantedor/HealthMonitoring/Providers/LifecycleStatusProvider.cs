// Stand-in for the health monitoring client (the server it reports to is not here): reports the start and the end of an
// application's run.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.HealthMonitoring.Providers
{
    public class LifecycleStatusProvider : IHealthStatusProvider
    {
        public LifecycleStatusProvider(Guid applicationGuid, ApplicationType applicationType)
        {
            ApplicationGuid = applicationGuid;
            ApplicationType = applicationType;
            StartTime = DateTime.UtcNow;
        }

        public Guid ApplicationGuid { get; }

        public ApplicationType ApplicationType { get; }

        public DateTime StartTime { get; }

        public DateTime? EndTime { get; private set; }

        public string Name => ApplicationType + " " + ApplicationGuid;

        /// <summary>
        /// Reports that the application ends.
        /// </summary>
        public void InvokeEnd()
        {
            EndTime = DateTime.UtcNow;
            HealthMonitoringSession.SingleInstance.Report(this, "Application stopped after " + (EndTime.Value - StartTime));
        }
    }
}
