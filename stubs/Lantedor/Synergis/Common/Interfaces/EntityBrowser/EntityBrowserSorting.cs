// Stand-in for the framework's entity browser contracts (the framework assembly is not here): how the browser sorts its items.
namespace Lantedor.Synergis.Common.Interfaces.EntityBrowser
{
    public enum EntityBrowserSorting
    {
        Name,
        Type
    }
}
