// Stand-in for the directory client's event data (the framework assembly is not here): the proxy has logged off from the directory.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class LoggedOffEventArgs : System.EventArgs
    {
    }
}
