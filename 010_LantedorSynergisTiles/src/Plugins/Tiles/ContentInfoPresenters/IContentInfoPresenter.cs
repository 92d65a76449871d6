namespace Lantedor.Synergis.Tiles.Plugins.Tiles.ContentInfoPresenters
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Routables.Events;

    /// <summary>
    /// The tile content presenters display the title, the description and other information about the tile content.
    /// </summary>
    public interface IContentInfoPresenter
    {
        /// <summary>
        /// Gets the description of the group.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the string representation of the time.
        /// </summary>
        string Time { get; }

        /// <summary>
        /// Gets the controls for the context menu.
        /// </summary>
        IList<Control> ContextMenuItems { get; }

        /// <summary>
        /// Invalidates the information related to the contents. (Show the new tile plugin).
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="contentGroup">The content group.</param>
        /// <param name="eventDataList">The event data list containing all the information shown.</param>
        void Invalidate(IWorkspace workspace, ITileContentGroup contentGroup, IList<EventUpdateData> eventDataList);

        /// <summary>
        /// Indicates if this instance supports the specified entity.
        /// </summary>
        /// <param name="contentGroup">The content group.</param>
        bool IsSupported(ITileContentGroup contentGroup);

        /// <summary>
        /// Updates the information related to the tile content.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="contentGroup">The content group.</param>
        bool Update(IWorkspace workspace, ITileContentGroup contentGroup);
    }
}
