namespace Lantedor.Synergis.Reporting.AutoVu.Helpers
{
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Linq;
    using Lantedor.Platform.Interfaces.Reporting;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Reporting.RDL;

    /// <summary>
    /// Generates the report definition (RDL) that prints the rows of an LPR report with their images in full size: the
    /// image columns the user chose are printed large, the other printed columns as a table under them.
    /// </summary>
    public static class EnhancedImageRdlGenerator
    {
        /// <summary>
        /// The format of the LPR images (as the cameras take them).
        /// </summary>
        internal static readonly RdlImageFormat s_defaultImageType = RdlImageFormat.Jpeg;

        internal static readonly string s_defaultFontFamily = "Arial";

        public static Font HeaderFont { get; } = new Font(s_defaultFontFamily, 10, FontStyle.Bold);

        public static Font DefaultFont { get; } = new Font(s_defaultFontFamily, 8);

        /// <summary>
        /// The smallest margins (hundredths of an inch) that printers print within.
        /// </summary>
        public static Margins SafestMinimalMargins { get; } = new Margins(25, 25, 25, 25);

        /// <summary>
        /// The size (in pixels) of a text printed in a font.
        /// </summary>
        public static SizeF MeasureStringSize(string text, Font font)
        {
            using (var image = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                return graphics.MeasureString(text ?? string.Empty, font);
            }
        }
    }
}
