// Stand-in for the directory client's entity contract (the framework assembly is not here): a tile plugin, a map file or
// a web application that a tile shows.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOTilePlugin : IBOEntity
    {
        TilePluginDisplayMode DisplayMode { get; }

        /// <summary>
        /// The file (in the directory's file cache) of a map plugin, or Guid.Empty.
        /// </summary>
        Guid File { get; }

        /// <summary>
        /// The address of an external application plugin.
        /// </summary>
        string Url { get; }
    }
}
