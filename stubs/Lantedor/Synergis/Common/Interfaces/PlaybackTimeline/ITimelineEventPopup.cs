// Stand-in for the playback timeline contract (the framework assembly is not here; the timeline providers are
// plug-ins that the workspace hands in): an event whose popup the timeline can show and hide.
namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public interface ITimelineEventPopup : ITimelineEvent
    {
        void ShowPopup();

        void HidePopup();
    }
}
