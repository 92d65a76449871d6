// Stand-in for the directory client (the directory server is not rebuilt here): the file cache. The in-process
// directory serves no tile plug-ins, so the download callback is kept for when one would be downloaded.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.DirectoryServer
{
    public sealed class FileCacheManagerTarget
    {
        EventHandler<TilePluginDownloadEventArgs> m_tilePluginDownloadCallback;

        public void SetTilePluginDownloadCallback(EventHandler<TilePluginDownloadEventArgs> callback)
        {
            m_tilePluginDownloadCallback = callback;
        }

        /// <summary>
        /// Whether the callback lets a tile plug-in be downloaded (none set: it may not).
        /// </summary>
        public bool MayDownloadTilePlugin(string fileName)
        {
            var args = new TilePluginDownloadEventArgs(fileName);
            m_tilePluginDownloadCallback?.Invoke(this, args);
            return !args.Cancel;
        }
    }
}
