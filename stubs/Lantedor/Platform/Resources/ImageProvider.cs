// Stand-in for the client platform's image catalogue (the framework assembly is not here): the images of catalogue keys,
// as the framework's ImageProvider gives them.
using System;
using System.Windows.Media;

namespace Lantedor.Platform.Resources
{
    public static class ImageProvider
    {
        public static ImageSource GetImageSource(Enum image)
        {
            return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(image);
        }
    }
}
