// Stand-in for the UI framework's theme behaviors (the framework assembly is not here): whether a themed scroll viewer
// corrects its scrolling (smooth, whole-item steps); styles turn it off where a control scrolls by itself.
using System.Windows;

namespace Lantedor.Themes
{
    public static class ScrollViewerBehavior
    {
        public static readonly DependencyProperty FixScrollingProperty = DependencyProperty.RegisterAttached("FixScrolling", typeof(bool), typeof(ScrollViewerBehavior),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));
    }
}
