// Stand-in for the vendored month calendar library (not available here): the colours of the focused and selected days.
using System.Drawing;

namespace Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls
{
    public class MonthColors
    {
        public Color FocusDate { get; set; } = Color.Black;

        public Color FocusText { get; set; } = Color.Black;

        public Color SelectedDate { get; set; } = SystemColors.Highlight;

        public Color SelectedText { get; set; } = SystemColors.HighlightText;
    }
}
