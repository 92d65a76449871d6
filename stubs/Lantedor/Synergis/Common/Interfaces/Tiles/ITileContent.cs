// Stand-in for the tile framework's content contract (the framework assembly is not here): what one tile shows.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public interface ITileContent : Lantedor.Synergis.Common.Interfaces.Contents.IContent, Lantedor.Workspace.Commands.ICommandThunk
    {
        TimeSpan DwellTime { get; set; }

        /// <summary>
        /// Gets whether a sequence skips this content when it moves to the next or previous one.
        /// </summary>
        bool IsIgnoredWhenCycling { get; }

        /// <summary>
        /// Readies the content for being shown in a running sequence.
        /// </summary>
        void SetupSequencing();
    }
}
