// Stand-in for the SDK's actions (the framework assembly is not here): the orientation of a printed page.
namespace Lantedor.Synergis.Routables.Actions
{
    public enum LayoutOrientation
    {
        Portrait,
        Landscape
    }
}
