/*
 * Visual of an imported symbol: its icon image when the import kept the image bytes, otherwise a
 * round pin, drawn around its anchor point.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Layers;

namespace Lantedor.Platform.Maps.Layers.Visual
{
    public sealed class SymbolVisual : MarkerVisual
    {
        /// <summary>
        /// This is the pin's diameter; it is drawn with a radius of 6.
        /// </summary>
        private const double PinSize = 12;

        public SymbolVisual(MapSymbol symbol, IMapObject mapObject)
            : base(symbol, mapObject)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The cast holds because the only constructor takes a MapSymbol.
            MapIcon icon = ((MapSymbol)Marker).IconUri;
            if (icon?.Image != null)
            {
                var image = new BitmapImage();
                image.BeginInit();
                // With OnLoad, EndInit reads the whole stream, so the image is decoded again from
                // the bytes on each render.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(icon.Image);
                image.EndInit();
                // For example, a 32-pixel image at scale 0.5 is drawn 16 pixels wide.
                double width = image.PixelWidth * icon.Scale;
                double height = image.PixelHeight * icon.Scale;
                // This gives the hot spot's distance from the left edge. For example, Percentage
                // 0.5 of a 16-pixel width gives 8.
                double x = icon.HotSpotXUnits == HotSpotUnits.Percentage ? icon.HotSpotX * width : icon.HotSpotXUnits == HotSpotUnits.FromBottom ? width - icon.HotSpotX : icon.HotSpotX;
                // This gives the hot spot's distance from the top edge. For example, Percentage
                // 0.25 of a 16-pixel height gives (1 - 0.25) × 16 = 12.
                double y = icon.HotSpotYUnits == HotSpotUnits.Percentage ? (1 - icon.HotSpotY) * height : icon.HotSpotYUnits == HotSpotUnits.FromBottom ? icon.HotSpotY : height - icon.HotSpotY;
                // The hot spot lands on the element's centre. For a single point, Reposition makes
                // the element 1×1, so the image is drawn around that spot, beyond the bounds.
                drawingContext.DrawImage(image, new Rect(ActualWidth / 2 - x, ActualHeight / 2 - y, width, height));
            }
            else
            {
                // Without image bytes, a red dot with a white ring is centred on the anchor.
                drawingContext.DrawEllipse(Brushes.Red, new Pen(Brushes.White, 2), new Point(ActualWidth / 2, ActualHeight / 2), PinSize / 2, PinSize / 2);
            }
        }
    }
}
