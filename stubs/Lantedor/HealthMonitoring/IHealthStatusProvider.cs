// Stand-in for the health monitoring client (the server it reports to is not here): a source of health events.
namespace Lantedor.HealthMonitoring
{
    public interface IHealthStatusProvider
    {
        string Name { get; }
    }
}
