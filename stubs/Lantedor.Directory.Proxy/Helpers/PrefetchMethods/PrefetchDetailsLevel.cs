// Stand-in for the directory client's helpers (not available here): how much of each entity a prefetch fetches.
namespace Lantedor.Platform.Directory.Proxy.Helpers.PrefetchMethods
{
    public enum PrefetchDetailsLevel
    {
        Basic,
        HealthInformation
    }
}
