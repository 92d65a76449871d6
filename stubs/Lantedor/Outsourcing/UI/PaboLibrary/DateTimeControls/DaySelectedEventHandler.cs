// Stand-in for the vendored month calendar library (not available here): handler of DaySelected and DayDeselected.
namespace Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls
{
    public delegate void DaySelectedEventHandler(object sender, DaySelectedEventArgs e);
}
