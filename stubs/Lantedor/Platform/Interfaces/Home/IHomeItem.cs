// Stand-in for the platform's home page contract (the framework assembly is not here): an item the home page shows (a
// task, a saved task, a folder), which the user runs, renames, moves or deletes.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Interfaces.Home
{
    public interface IHomeItem
    {
        string Name { get; }

        /// <summary>
        /// The texts the home page shows and searches for the item, its name first.
        /// </summary>
        List<string> Fields { get; }

        Guid HomeId { get; }

        HomeItemType HomeItemType { get; set; }

        /// <summary>
        /// The group (section) of the home page the item shows in.
        /// </summary>
        string HomeGroup { get; set; }

        string HomeHierarchy { get; }

        ImageSource HomeIcon { get; }

        List<IHomeSubItem> HomeSubItems { get; }

        TechnologyType HomeTechnology { get; }

        bool IsAvailable { get; set; }

        bool IsFavorite { get; set; }

        bool IsValid { get; }

        /// <summary>
        /// How well the item matches the text searched on the home page; the better, the higher.
        /// </summary>
        int SearchRelevance { get; set; }

        Guid Type { get; }

        bool Execute();

        bool Execute(IHomeSubItem subItem);

        bool Rename(string name);

        /// <summary>
        /// Moves the item from the folder <paramref name="currentTaskGroupLocation"/> into <paramref name="destinationId"/>.
        /// </summary>
        bool Move(Guid destinationId, Guid currentTaskGroupLocation);

        bool Delete();
    }
}
