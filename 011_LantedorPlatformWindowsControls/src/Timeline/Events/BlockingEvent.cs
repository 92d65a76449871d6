/*
 * Holds a fixed span built from a begin and an end time, and draws it by filling the whole
 * rectangle the timeline passes in with one shared, frozen, half-transparent grey brush. All the
 * other event members give fixed answers or do nothing: the highlight stays off, the priority is
 * 20, popup subscriptions are dropped and merging is refused. Equality compares the camera, start,
 * length and block level, but not the source.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    /// <summary>
    /// Timeline span during which a camera's video is blocked for users below a level, drawn as a dark band over the area
    /// the timeline gives it. It has no popup, cannot be highlighted and merges with no other event.
    /// </summary>
    public sealed class BlockingEvent : ITimelineEvent
    {
        /// <summary>
        /// Built once for all instances and frozen in CreateBrush, so one brush is shared by every
        /// band and can be used from any thread.
        /// </summary>
        private static readonly Brush s_brush = CreateBrush();

        public BlockingEvent(Guid source, Guid camera, DateTime beginTime, DateTime endTime, int blockLevel)
        {
            Source = source;
            Camera = camera;
            EventTime = beginTime;
            // Stored as a length, not an end; for example, a begin of 10:00 and an end of 10:15
            // give 15 minutes.
            Duration = endTime - beginTime;
            BlockLevel = blockLevel;
        }

        public Guid Source { get; }

        public Guid Camera { get; }

        public DateTime EventTime { get; }

        public TimeSpan Duration { get; }

        /// <summary>
        /// The user level below which the video is blocked.
        /// </summary>
        public int BlockLevel { get; }

        public bool IsHighlighted
        {
            get { return false; }
            // The setter ignores the value, so the getter keeps returning false.
            set { }
        }

        public int Priority
        {
            get { return 20; }
        }

        public event EventHandler<PopupEventArgs> Popup
        {
            // Handlers are thrown away, so subscribers are never called.
            add { }
            remove { }
        }

        public UIElement GetPopupContent(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            return null;
        }

        public VisualInfo GetVisual(Rect constraint, double msPerPixel)
        {
            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                // There is no pen, so only the fill is drawn, and it covers the full constraint
                // the timeline computed for the span.
                context.DrawRectangle(s_brush, null, constraint);
            }
            // The visual takes the constraint's size and is anchored top-left, so the band starts
            // exactly where the constraint starts.
            return new VisualInfo(visual, constraint.Size, AlignmentX.Left, AlignmentY.Top);
        }

        public bool CanMerge(ITimelineEvent eventToMerge)
        {
            return false;
        }

        public void Merge(ITimelineEvent eventToMerge)
        {
            // CanMerge always returns false, so callers that check it first never reach this
            // throw.
            throw new InvalidOperationException("A blocking range merges with no other event.");
        }

        public void Reset()
        {
        }

        public void Dispose()
        {
        }

        public bool Equals(ITimelineEvent other)
        {
            var blocking = other as BlockingEvent;
            // Source is left out of the comparison, so the same block from two sources counts as
            // one event.
            return blocking != null && blocking.Camera == Camera && blocking.EventTime == EventTime && blocking.Duration == Duration && blocking.BlockLevel == BlockLevel;
        }

        private static Brush CreateBrush()
        {
            // An alpha of 128 out of 255 makes the band about half opaque, so what lies under it
            // stays visible.
            var brush = new SolidColorBrush(Color.FromArgb(128, 64, 64, 64));
            brush.Freeze();
            return brush;
        }
    }
}
