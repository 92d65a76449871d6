// Stand-in for the playback timeline contract (the framework assembly is not here; the timeline providers are
// plug-ins that the workspace hands in): an event as drawn, with its size and how it is aligned on its time.
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public class VisualInfo
    {
        public VisualInfo(Visual visual, Size size, AlignmentX alignmentX, AlignmentY alignmentY)
        {
            Visual = visual;
            Size = size;
            IsSpecificSize = true;
            AlignmentX = alignmentX;
            AlignmentY = alignmentY;
        }

        /// <summary>
        /// An event drawn by an element that gives its own width and height.
        /// </summary>
        public VisualInfo(Visual visual, AlignmentX alignmentX, AlignmentY alignmentY)
        {
            Visual = visual;
            Size = Size.Empty;
            AlignmentX = alignmentX;
            AlignmentY = alignmentY;
        }

        /// <summary>
        /// Whether <see cref="Size"/> gives the size drawn; otherwise the element's own width and height do.
        /// </summary>
        public bool IsSpecificSize { get; }

        public Visual Visual { get; }

        public Size Size { get; }

        public AlignmentX AlignmentX { get; }

        public AlignmentY AlignmentY { get; }
    }
}
