// Stand-in for the vendored month calendar library (not available here): the extra mouse button that selects a whole week row.
namespace Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls
{
    public enum mcSelectButton
    {
        None
    }
}
