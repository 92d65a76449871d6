// Stand-in for the playback timeline contract (the framework assembly is not here; the timeline providers are
// plug-ins that the workspace hands in): an event that a timeline shows at its time, as a mark or a span.
using System;
using System.Windows;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public interface ITimelineEvent : IDisposable, IEquatable<ITimelineEvent>
    {
        /// <summary>
        /// The provider that found the event.
        /// </summary>
        Guid Source { get; }

        DateTime EventTime { get; }

        /// <summary>
        /// Zero for a mark; the length of a span.
        /// </summary>
        TimeSpan Duration { get; }

        bool IsHighlighted { get; set; }

        /// <summary>
        /// The order in which events are drawn, the lowest first.
        /// </summary>
        int Priority { get; }

        /// <summary>
        /// Raised when the event's popup must show or hide.
        /// </summary>
        event EventHandler<PopupEventArgs> Popup;

        UIElement GetPopupContent(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace);

        /// <summary>
        /// The event drawn in <paramref name="constraint"/>, at a scale of <paramref name="msPerPixel"/> milliseconds a pixel.
        /// </summary>
        VisualInfo GetVisual(Rect constraint, double msPerPixel);

        /// <summary>
        /// Whether the event may absorb another one shown at the same place.
        /// </summary>
        bool CanMerge(ITimelineEvent eventToMerge);

        void Merge(ITimelineEvent eventToMerge);

        /// <summary>
        /// Undoes the merges.
        /// </summary>
        void Reset();
    }
}
