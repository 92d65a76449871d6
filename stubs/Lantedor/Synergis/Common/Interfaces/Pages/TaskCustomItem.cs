// Stand-in for the SDK's enumeration (the framework assembly is not here): the custom items of a configuration task
// (none is named by the code).
namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public enum TaskCustomItem
    {
        None
    }
}
