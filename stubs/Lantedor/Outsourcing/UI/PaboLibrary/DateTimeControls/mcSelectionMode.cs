// Stand-in for the vendored month calendar library (not available here): how the mouse selects days.
namespace Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls
{
    public enum mcSelectionMode
    {
        /// <summary>A click toggles one day; a drag toggles the range of days it covers.</summary>
        DateRange
    }
}
