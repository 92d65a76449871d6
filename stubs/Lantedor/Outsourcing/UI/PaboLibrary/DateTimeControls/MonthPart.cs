// Stand-in for the vendored month calendar library (not available here): the day grid's colours and fonts.
using System.Drawing;

namespace Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls
{
    public class MonthPart
    {
        public MonthColors Colors { get; } = new MonthColors();

        public Font DateFont { get; set; } = System.Windows.Forms.Control.DefaultFont;

        public Font TextFont { get; set; } = System.Windows.Forms.Control.DefaultFont;
    }
}
