// Stand-in for the vendored month calendar library (not available here): the days that a click selected or deselected.
namespace Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls
{
    public class DaySelectedEventArgs : System.EventArgs
    {
        public DaySelectedEventArgs(string[] days)
        {
            Days = days;
        }

        /// <summary>
        /// The days, each as a short date string of the current culture.
        /// </summary>
        public string[] Days { get; }
    }
}
