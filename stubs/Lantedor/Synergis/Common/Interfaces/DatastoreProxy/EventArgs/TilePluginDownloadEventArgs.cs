// Stand-in for the directory client's event data (the framework assembly is not here): the file cache is about to
// download a tile plug-in from the server; a listener may cancel it.
using System.ComponentModel;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class TilePluginDownloadEventArgs : CancelEventArgs
    {
        public TilePluginDownloadEventArgs(string fileName)
            : base(true)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }
}
