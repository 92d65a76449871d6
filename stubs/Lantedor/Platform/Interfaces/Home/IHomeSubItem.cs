// Stand-in for the platform's home page contract (the framework assembly is not here): an item below a home page item.
using System.Windows.Media;

namespace Lantedor.Platform.Interfaces.Home
{
    public interface IHomeSubItem
    {
        string Name { get; }

        ImageSource Icon { get; }
    }
}
