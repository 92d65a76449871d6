// Stand-in for the playback timeline contract (the framework assembly is not here; the timeline providers are
// plug-ins that the workspace hands in): whether an event's popup must show.
using System;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public class PopupEventArgs : EventArgs
    {
        public PopupEventArgs(bool isVisible)
        {
            IsVisible = isVisible;
        }

        public bool IsVisible { get; }
    }
}
