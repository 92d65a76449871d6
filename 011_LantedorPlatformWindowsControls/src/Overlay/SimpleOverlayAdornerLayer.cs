using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Lantedor.Platform.Windows.Controls.Overlay
{
    /// <summary>
    /// The content of a <see cref="SimpleOverlayAdornerDecorator"/>'s overlay window: an adorner layer laid over
    /// the decorator's area, in which the overlay content (<see cref="OverlayAdornerContentPresenter"/>) is added.
    /// </summary>
    public class SimpleOverlayAdornerLayer : AdornerDecorator
    {
        public SimpleOverlayAdornerLayer(SimpleOverlayAdornerDecorator decorator, Window overlayWindow, Window parentWindow, Size? minimumSize)
        {
            Child = new Grid();
            if (minimumSize.HasValue)
            {
                MinWidth = minimumSize.Value.Width;
                MinHeight = minimumSize.Value.Height;
            }
            overlayWindow.Content = this;
        }
    }
}
