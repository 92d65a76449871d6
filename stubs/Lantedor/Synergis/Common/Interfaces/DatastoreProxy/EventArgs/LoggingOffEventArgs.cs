// Stand-in for the directory client's event data (the framework assembly is not here): the proxy is about to log off
// from the directory (on purpose; a lost connection logs off without it).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class LoggingOffEventArgs : System.EventArgs
    {
        /// <summary>
        /// Set by a handler to keep the proxy logged on (the user did not confirm).
        /// </summary>
        public bool Cancel { get; set; }
    }
}
