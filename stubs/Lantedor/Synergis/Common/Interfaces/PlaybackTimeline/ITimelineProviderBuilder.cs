// Stand-in for the playback timeline contract (the framework assembly is not here; the timeline providers are
// plug-ins that the workspace hands in): the component, registered in the workspace, that creates a timeline provider.
namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public interface ITimelineProviderBuilder
    {
        ITimelineProvider CreateProvider();
    }
}
