// Stand-in for the reporting framework's report definitions (the framework assembly is not here): the RDL names of the
// image formats and sizings, and the image printed where a row has none (a grey box crossed out).
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Lantedor.Synergis.Reporting.RDL
{
    public static class RdlHelper
    {
        public static readonly IDictionary<RdlImageFormat, string> RdlImageType = new Dictionary<RdlImageFormat, string>
        {
            { RdlImageFormat.Bmp, "image/bmp" },
            { RdlImageFormat.Jpeg, "image/jpeg" },
            { RdlImageFormat.Gif, "image/gif" },
            { RdlImageFormat.Png, "image/png" }
        };

        public static readonly IDictionary<ReportDefinitionLanguageImageSizing, string> RdlImageSizing = new Dictionary<ReportDefinitionLanguageImageSizing, string>
        {
            { ReportDefinitionLanguageImageSizing.AutoSize, "AutoSize" },
            { ReportDefinitionLanguageImageSizing.Fit, "Fit" },
            { ReportDefinitionLanguageImageSizing.FitProportional, "FitProportional" },
            { ReportDefinitionLanguageImageSizing.Clip, "Clip" }
        };

        /// <summary>
        /// A small JPEG image of a grey box crossed out, printed where a row has no image.
        /// </summary>
        public static byte[] GetNoImageData()
        {
            using (var image = new Bitmap(64, 48))
            using (Graphics graphics = Graphics.FromImage(image))
            using (var pen = new Pen(Color.DimGray, 2))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.Gainsboro);
                graphics.DrawRectangle(pen, 1, 1, image.Width - 3, image.Height - 3);
                graphics.DrawLine(pen, 1, 1, image.Width - 2, image.Height - 2);
                graphics.DrawLine(pen, image.Width - 2, 1, 1, image.Height - 2);
                image.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}
