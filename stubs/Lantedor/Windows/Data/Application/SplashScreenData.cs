// Stand-in for the UI framework's splash screen (the framework assembly is not here): what the splash screen shows.
using System.Windows.Media;

namespace Lantedor.Windows.Data.Application
{
    public abstract class SplashScreenData
    {
        public abstract string CancelButtonTooltip { get; }

        public abstract string MinimizeButtonTooltip { get; }

        public abstract ImageSource SplashScreenBackgroundImage { get; }

        /// <summary>
        /// The image at a URI, or null when it cannot be loaded.
        /// </summary>
        protected static ImageSource LoadImageSourceSafe(System.Uri uri)
        {
            try
            {
                var image = new System.Windows.Media.Imaging.BitmapImage(uri);
                image.Freeze();
                return image;
            }
            catch (System.Exception ex) when (ex is System.IO.IOException || ex is System.NotSupportedException || ex is System.UriFormatException)
            {
                return null;
            }
        }
    }
}
