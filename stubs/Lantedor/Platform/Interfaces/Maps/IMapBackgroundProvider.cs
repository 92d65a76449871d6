// Stand-in for the map platform's contract (not available here): loads a map background file (an image or a
// document) and renders one of its pages to a bitmap. The providers come with the map configuration tools, which
// hand them to the tile cruncher.
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapBackgroundProvider
    {
        IAsyncResult BeginLoadFile(string filePath, AsyncCallback callback, object state);

        void EndLoadFile(IAsyncResult asyncResult);

        /// <summary>
        /// Renders a page at a resolution (0: the document's own), or only a region of it when one is given.
        /// </summary>
        IAsyncResult BeginGenerateImage(DocumentPage page, int dpi, Rect? region, AsyncCallback callback, object state);

        BitmapSource EndGenerateImage(IAsyncResult asyncResult);
    }
}
