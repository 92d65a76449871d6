// Stand-in for the vendored month calendar library (not available here): the font and text colour of a calendar's header, footer, week-day or week-number row.
using System.Drawing;

namespace Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls
{
    public class CalendarPart
    {
        public Font Font { get; set; } = System.Windows.Forms.Control.DefaultFont;

        public Color TextColor { get; set; } = Color.Black;
    }
}
