// Stand-in for the client's printing contract (the host is not here): how a report with images is laid out on the page
// when printed: the page and its margins (hundredths of an inch), the room left for the content (inches), the rows per
// page, the widths and heights of the columns and rows, and how each image column is shown.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using Lantedor.Synergis.Reporting.RDL;

namespace Lantedor.Platform.Interfaces.Reporting
{
    public class ReportRenderingOptions
    {
        public IDictionary<string, ImageDisplayOption> UserDisplayOptions { get; } = new Dictionary<string, ImageDisplayOption>();

        /// <summary>
        /// Whether the rows are laid out as a list (several per page) rather than one by one with their images.
        /// </summary>
        public bool UseListRdlControl { get; set; }

        public Size SheetSize { get; set; } = new Size(850, 1100);

        public Margins DocumentMargins { get; set; } = new Margins(50, 50, 50, 50);

        public double AvailableWidth => (SheetSize.Width - DocumentMargins.Left - DocumentMargins.Right) / 100.0;

        public double AvailableHeight => (SheetSize.Height - DocumentMargins.Top - DocumentMargins.Bottom) / 100.0;

        public int NumberOfRowPerPage { get; set; } = 1;

        public int PixelPerInch { get; set; } = 96;

        /// <summary>
        /// The height of the images of a row, in inches.
        /// </summary>
        public double ImageContainerHeight { get; set; } = 3;

        /// <summary>
        /// The widths of the text columns, in inches.
        /// </summary>
        public IDictionary<RdlField, double> ColumnWidths { get; } = new Dictionary<RdlField, double>();

        /// <summary>
        /// The heights of the rows by their index, in hundredths of an inch.
        /// </summary>
        public IDictionary<int, double> RowHeights { get; } = new Dictionary<int, double>();

        public bool HideDuplicates { get; set; }

        public bool DisplayGrid { get; set; }
    }
}
