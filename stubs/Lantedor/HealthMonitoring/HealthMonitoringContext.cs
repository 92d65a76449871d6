// Stand-in for the health monitoring client (the server it reports to is not here): which applications report their
// health (the client applications that run with a directory connection).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.HealthMonitoring
{
    public static class HealthMonitoringContext
    {
        public static bool IsSupported(ApplicationType applicationType)
        {
            switch (applicationType)
            {
                case ApplicationType.Configuration:
                case ApplicationType.Administration:
                case ApplicationType.Monitoring:
                case ApplicationType.Desktop:
                    return true;
                default:
                    return false;
            }
        }
    }
}
