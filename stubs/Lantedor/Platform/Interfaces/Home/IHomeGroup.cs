// Stand-in for the platform's home page contract (the framework assembly is not here): a group (section) of the home
// page's items, seen through a view that the search filters.
using System.ComponentModel;

namespace Lantedor.Platform.Interfaces.Home
{
    public interface IHomeGroup
    {
        string Name { get; }

        /// <summary>
        /// The items of the group that match the text searched.
        /// </summary>
        ICollectionView View { get; }
    }
}
