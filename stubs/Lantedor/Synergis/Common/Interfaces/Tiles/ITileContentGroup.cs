// Stand-in for the tile framework's content group (the framework assembly is not here): the contents a tile cycles
// through, and the one it shows now.
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public interface ITileContentGroup : Lantedor.Synergis.Common.Interfaces.Contents.IContent, Lantedor.Workspace.Commands.ICommandThunk
    {
        ITileContent Current { get; set; }

        /// <summary>
        /// Gets the content shown over the current one for a while (such as its playback), or null.
        /// </summary>
        ITileContent CurrentOverride { get; }

        IList<ITileContent> Contents { get; }

        /// <summary>
        /// Gets the id of this group (for an event, the event's).
        /// </summary>
        System.Guid UniqueId { get; }

        /// <summary>
        /// Gets the contents that the last preparation readied.
        /// </summary>
        IList<ITileContent> PreparedContents { get; }

        event System.EventHandler CurrentChanged;

        event System.EventHandler PrepareContentsDone;

        void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace);

        bool CanPrepare(IList<ITileContent> contents);

        /// <summary>
        /// Readies the given contents ahead of their display; PrepareContentsDone tells when they are.
        /// </summary>
        void Prepare(IList<ITileContent> contents);

        /// <summary>
        /// Adds a content to the group; a group's contents are added one by one.
        /// </summary>
        void Merge(Lantedor.Synergis.Common.Interfaces.Contents.IContent content);

        void Merge(IEnumerable<Lantedor.Synergis.Common.Interfaces.Contents.IContent> contents);
    }
}
