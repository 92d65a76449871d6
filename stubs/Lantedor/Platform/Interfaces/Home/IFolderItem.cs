// Stand-in for the platform's home page contract (the framework assembly is not here): a folder of saved tasks that
// the user made with the task editor.
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.Home
{
    public interface IFolderItem
    {
        Guid Guid { get; }

        string Name { get; }

        /// <summary>
        /// The folder that holds this one; Guid.Empty at the top.
        /// </summary>
        Guid Parent { get; }

        /// <summary>
        /// The tasks and folders in the folder.
        /// </summary>
        List<Guid> Children { get; }
    }
}
