// Stand-in for the platform's home page contract (the framework assembly is not here): a node of the tree of the user's
// folders and saved tasks.
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Lantedor.Platform.Interfaces.Home
{
    public interface IUserHomeItem
    {
        Guid Id { get; set; }

        string Name { get; set; }

        Guid Parent { get; set; }

        HomeItemType HomeItemType { get; set; }

        ImageSource Icon { get; set; }

        bool IsExpanded { get; set; }

        bool IsSelected { get; set; }

        ObservableCollection<IUserHomeItem> Children { get; set; }
    }
}
